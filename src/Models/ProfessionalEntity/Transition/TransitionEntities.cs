namespace SelneTro.Bridge.Models.ProfessionalEntity.Transition
{
    public class MoveTransitionEntity
    {
    }

    public class TransitionApplyToAllEntity
    {
    }

    public class TransitionApplyToSelectedEntity
    {
    }
}
