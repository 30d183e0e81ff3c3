using SelneTro.DependencyInjection;
using SelneTro.Models.Model.RatioModel;
using SelneTro.OperationFlow.ProfessionalTrack.Project;
using ProNotify = System.Func<SelneTro.Bridge.Models.ProfessionalEntity.Track.ProfessionalTrackEventEntity, System.Threading.Tasks.Task>;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.AspectRatio
{
    /// <summary>
    /// 专业轨宽高比的操作
    /// </summary>
    internal static class AspectRatioOper
    {
        /// <summary>
        ///     设置专业轨的宽高比; null when none is given or it is the project's already
        /// </summary>
        public static IExecuteCommand SetAspectRatio(AspectRatioModel aspectRatio, ProNotify notifyTrackEvent)
        {
            return SelneTro.Bridge.SingleFlow.Project.Unitity.IsRatioEquals(aspectRatio) ? null : new AspectRatioTimelineCommand(aspectRatio, notifyTrackEvent);
        }
    }
}
