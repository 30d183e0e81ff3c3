namespace SelneTro.Models.Model.EnumType
{
    public enum PlayStatus
    {
        None,
        Play,
        Stop,
        Playing = Play // the simple track reads Playing, the professional track Play: one state
    }

    public enum TimeLineItemType
    {
        Video,
        Audio,
        Title,
        Subtitle
    }

    public enum TransitionType
    {
        None,
        In,
        Out,
        Out_And_In,
        Start,
        End,
        HEAD,
        CENTER,
        TAIL,
        Cross,
        Overlap,
        Time,
        TT_Double,
        TT_OneContact
    }
}
