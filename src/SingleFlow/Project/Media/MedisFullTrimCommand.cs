/*
 * Declares a class whose only member is an empty parameterless constructor; it holds no state.
 */
namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    using SelneTro.Bridge.Models;
    using SelneTro.Models.JsonModels;
    using SelneTro.ProjectService.TrackOper.Logic.Media;
 

    class MedisFullTrimCommand
    {
       
        public MedisFullTrimCommand()
        {
            
        }
    }
}
