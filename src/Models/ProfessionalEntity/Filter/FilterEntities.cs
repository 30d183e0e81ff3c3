namespace SelneTro.Bridge.Models.ProfessionalEntity.Filter
{
    public class FilterApplyToAllEntity
    {
    }

    public class FilterApplyToSelectedEntity
    {
    }
}
