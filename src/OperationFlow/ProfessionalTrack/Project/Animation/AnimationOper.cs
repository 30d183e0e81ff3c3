/*
 * Routes professional-track animation edits to shared operations. Location and scale go to
 * MainTrackOper.LocationScale, while trims and moves go to EffectOper, the same path that clips on
 * every other track use.
 */
using SelneTro.DependencyInjection;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using ProEdit = SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.MainTrackOper;
using ProNotify = System.Func<SelneTro.Bridge.Models.ProfessionalEntity.Track.ProfessionalTrackEventEntity, System.Threading.Tasks.Task>;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    /// <summary>
    /// 专业轨动画的操作
    /// </summary>
    internal static class AnimationOper
    {
        /// <summary>
        /// Only the changed model and the playhead frame reach MainTrackOper.LocationScale.
        /// </summary>
        public static IExecuteCommand SetAnimationLocationScale(AddClipContent clipContent, ResizeEditPropertiesModel srcPropertiesModel, ResizeEditPropertiesModel changePropertiesModel, ProNotify notifyTrackEvent, int currentFrameIndex) =>
            ProEdit.LocationScale(clipContent, changePropertiesModel, notifyTrackEvent, currentFrameIndex);

        /// <summary>
        /// Trims go through EffectOper.TrimTrackEffect, whose class documents a null result when
        /// nothing changes, so callers must allow for a null command.
        /// </summary>
        public static IExecuteCommand AnimationTrim(string id, string trackId, int trimLeft, int trimRight, ProNotify notifyTrackEvent) => EffectOper.TrimTrackEffect(id, trackId, trimLeft, trimRight, notifyTrackEvent);

        /// <summary>
        /// Moves may cross tracks: the clip leaves trackId and lands at time on desTrackId.
        /// </summary>
        public static IExecuteCommand AnimationMove(string id, string trackId, int time, string desTrackId, ProNotify notifyTrackEvent) => EffectOper.MoveTrackEffect(id, trackId, time, desTrackId, notifyTrackEvent);
    }
}
