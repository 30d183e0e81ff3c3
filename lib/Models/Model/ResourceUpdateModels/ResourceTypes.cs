namespace SelneTro.Models.Model.ResourceUpdateModels
{
    public enum ResourceTypes
    {
        None,
        Unknown,
        Material,
        EditImage,
        Video,
        clip,
        Music,
        PCM,
        Font,
        Animation,
        BubbleText,
        Motion,
        Filter,
        Transition,
        Element,
        Expression,
        Document,
        StickerAnimation,
        ResourceTypeInformationTextTitle,
        ResourceTypeInformationMovingTitle
    }
}
