/*
 * Serves the CheckTemplateProject route: it takes a file string in Data and returns
 * ProjectManageController's check result as Data.
 */
using SelneTro.Bridge.SingleFlow.ProjectManage;

namespace SelneTro.Bridge.FlowController.SimpleTrack
{
    [RouteAttribute(Name = "ProjectManage")]
    class ProjectManageMergeController : BaseController
    {
        [RouteAttribute(Name = "CheckTemplateProject")]
        private ResponseEntity CheckTemplateProject(RequestEntity requestEntity)
        {
            var responseEntity = new ResponseEntity();
            var file = requestEntity?.Data as string;
            var projectManage = new ProjectManageController();
            // A null request, non-string Data or an empty string leaves Code 0 and Data null.
            if (!string.IsNullOrEmpty(file))
            {
                responseEntity.Code = 1;
                responseEntity.Data = projectManage.CheckTemplateProject(file);
            }
            return responseEntity;
        }
    }
}
