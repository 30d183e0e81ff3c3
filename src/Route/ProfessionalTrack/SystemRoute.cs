/*
 * Route path constants, one under AppStart and two under PTProject, in Controller.Method form.
 */
namespace SelneTro.Bridge.Route.ProfessionalTrack
{
    public class SystemRoute
    {
        public const string CheckOpenGLVersion = "AppStart.CheckOpenGLVersion";
        public const string PTProject_GetSliceRelational = "PTProject.GetSliceRelational";
        public const string PTProject_SetSliceRelational = "PTProject.SetSliceRelational";
    }
}
