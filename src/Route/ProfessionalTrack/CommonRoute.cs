/*
 * Route path constants for the PTProject controller, each in Controller.Method form so that
 * Entry.CallApi splits it into exactly two parts.
 */
namespace SelneTro.Bridge.Route.ProfessionalTrack
{
    public class CommonRoute
    {
        public const string ProjectSetCustomAnimationKeyFrame = "PTProject.SetCustomAnimationKeyFrame";
        public const string PTProject_CanSpeed = "PTProject.CanSpeed";
        public const string PTProject_CanUndo = "PTProject.CanUndo";
        public const string PTProject_CanRedo = "PTProject.CanRedo";
        public const string PTProject_Undo = "PTProject.Undo";
        public const string PTProject_Redo = "PTProject.Redo";
    }
}
