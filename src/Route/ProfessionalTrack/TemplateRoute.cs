/*
 * Route path constants for PTProject template operations. Each value has one dot, matching the
 * Controller.Method keys that Entry builds from RouteAttribute names. A constant resolves only if
 * a registered controller and handler use exactly these names; otherwise CallApi returns Code 404.
 */
namespace SelneTro.Bridge.Route.ProfessionalTrack
{
    public class TemplateRoute 
    {
        public const string PTProject_SetTemplateTrackEvent = "PTProject.SetTemplateTrackEvent";
        public const string PTProject_OpenTemplate = "PTProject.OpenTemplate";
        public const string PTProject_EnterTemplateModel = "PTProject.EnterTemplateModel";
        public const string PTProject_ExitTemplateModel = "PTProject.ExitTemplateModel";
        public const string PTProject_LoadTemplateMaterialCategory = "PTProject.LoadTemplateMaterialCategory";
        public const string PTProject_LoadTemplateMaterialCategoryItems = "PTProject.LoadTemplateMaterialCategoryItems";
        public const string PTProject_LoadTemplateMediaTextSegments = "PTProject.LoadTemplateMediaTextSegments";
        public const string PTProject_ReplaceTemplateMedia = "PTProject.ReplaceTemplateMedia";
        public const string PTProject_TrimTemplateMedia = "PTProject.TrimTemplateMedia";
    }
}
