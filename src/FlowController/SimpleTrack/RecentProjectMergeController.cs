/*
 * Serves the LoadRecentProject route by returning a response marked Succeed that carries the
 * recent-project data read from a RecentlyProjectController.
 */
using SelneTro.Common.ErrorEn;

namespace SelneTro.Bridge.FlowController.SimpleTrack
{
    /// <summary>
    /// 加载最新的项目
    /// </summary>
    [Route(Name = "RecentProject")]
    class RecentProjectMergeController : BaseController
    {
        /// <summary>
        /// 加载最近工程
        /// </summary>
        [Route(Name = "LoadRecentProject")]
        private ResponseEntity LoadRecentProject(RequestEntity requestEntity)
        {
            var responseEntity = new ResponseEntity();
            // Success is set before the data is fetched, and nothing here catches errors, so a
            // failing read throws instead of returning another code.
            responseEntity.Code = (int)ErrorCode.Succeed;
            // The using block disposes the controller as soon as GetRecentlyData has returned.
            using (SingleFlow.ProjectManage.RecentlyProjectController recently = new SingleFlow.ProjectManage.RecentlyProjectController())
            {
                responseEntity.Data = recently.GetRecentlyData();
            }
            return responseEntity;
        }
    }
}
