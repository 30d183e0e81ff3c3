/*
 * Answers "CheckTemplateProject" requests by running a new ProjectManageController's template
 * check on the path in Data.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.ProjectManage;
using SelneTro.Models.TemplateProject;

namespace SelneTro.Bridge.MergeFlow
{
    internal class ProjectManageMergeController: BaseMergeController
    {
        public override void InitApi()
        {
            _dicApi["CheckTemplateProject"] = CheckTemplateProject;
        }

        private ResponseEntity CheckTemplateProject(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            string path = requestEntity?.Data as string;
            var controller = new ProjectManageController();
            // A null request, non-string Data or empty path leaves Code at its default and Data
            // unset; otherwise Code is 1 and Data holds the check result.
            if (!string.IsNullOrEmpty(path))
            {
                response.Code = 1;
                response.Data = controller.CheckTemplateProject(path);
            }

            return response;
        }
    }
}
