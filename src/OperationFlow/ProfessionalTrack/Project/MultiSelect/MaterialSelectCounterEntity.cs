/*
 * Event payload: a material whose use on the timeline rose (IsAdd true) or fell.
 */
namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MultiSelect
{
    public class MaterialSelectCounterEntity
    {
        public object MaterialModel { get; set; }
        public bool IsAdd { get; set; }
    }
}
