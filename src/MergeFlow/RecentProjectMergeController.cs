/*
 * Answers LoadRecentProject with the recent-project data read from a RecentlyProjectController
 * that is created and disposed within the call; the request payload is ignored.
 */
using SelneTro.Bridge.ApiRoutes;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.ProjectManage;
using SelneTro.Models.Model.ProjectManageModel;

namespace SelneTro.Bridge.MergeFlow
{
    /// <summary>
    /// 最近打开项目控制器
    /// </summary>
    internal class RecentProjectMergeController : BaseMergeController
    {
        public override void InitApi()
        {
            _dicApi["LoadRecentProject"] = LoadRecentProject;
        }

        #region 加载最近打开的项目

        private ResponseEntity LoadRecentProject(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();
            res.Code = 1;
            // A new controller is made per request, and the using block disposes it even when the
            // read throws.
            using (var controller = new RecentlyProjectController())
            {
                res.Data = controller.GetRecentlyData();
            }

            return res;
        }
        #endregion
    }
}
