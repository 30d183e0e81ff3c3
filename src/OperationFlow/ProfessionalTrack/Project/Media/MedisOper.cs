/*
 * Operations on media clips of the professional track, each one forwarded. Trim and move go to
 * EffectOper's track-effect commands, which keeps the clip's own track id. Speed and reverse go to
 * MainTrackOper. Crop, mute and audio go through MainTrackOper.Property, so the property panel
 * shows the clip again afterwards. A missing clip gives no command.
 */
using SelneTro.DependencyInjection;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using ProEdit = SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.MainTrackOper;
using ProNotify = System.Func<SelneTro.Bridge.Models.ProfessionalEntity.Track.ProfessionalTrackEventEntity, System.Threading.Tasks.Task>;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 专业轨媒体的操作
    /// </summary>
    internal static class MedisOper
    {
        /// <summary>
        /// Applies the changed position and size at currentFrameIndex; a null clipContent yields no
        /// command.
        /// </summary>
        public static IExecuteCommand SetMedisLocationScale(AddClipContent clipContent, ResizeEditPropertiesModel srcPropertiesModel, ResizeEditPropertiesModel changePropertiesModel, ProNotify notifyTrackEvent, int currentFrameIndex) =>
            ProEdit.LocationScale(clipContent, changePropertiesModel, notifyTrackEvent, currentFrameIndex);

        /// <summary>
        /// Uses EffectOper instead of MainTrackOper.TrimMainTrackMedia, so the trackId given here
        /// is the one used.
        /// </summary>
        public static IExecuteCommand MediaTrim(string id, string trackId, int trimLeft, int trimRight, ProNotify notifyTrackEvent) => EffectOper.TrimTrackEffect(id, trackId, trimLeft, trimRight, notifyTrackEvent);

        /// <summary>
        /// The ?. chain hands Property a null id when the entity or its clip is missing, and
        /// Property then returns no command. That keeps the lambda's plain
        /// cropEditEntity.ClipContent access from running on null. The crop's frame is shown again
        /// afterwards.
        /// </summary>
        public static IExecuteCommand MedisCropEdit(global::SelneTro.OperationFlow.ProfessionalTrack.PropertyEdit.PropertyEditCacheController.CropEditEntity cropEditEntity, int currentFrameIndex, ProNotify notifyTrackEvent) =>
            ProEdit.Property(cropEditEntity?.ClipContent?.ID, l => l.SetCrop(cropEditEntity.ClipContent.ID, cropEditEntity.DestProperties), notifyTrackEvent, currentFrameIndex);

        /// <summary>
        /// Same routing as MediaTrim: the move starts from trackId, not always from the main track.
        /// </summary>
        public static IExecuteCommand MediaMove(string id, string trackId, int time, string desTrackId, ProNotify notifyTrackEvent) => EffectOper.MoveTrackEffect(id, trackId, time, desTrackId, notifyTrackEvent);

        public static IExecuteCommand SetMediaSpeedReverse(string id, string trackId, double speed, bool reverse, ProNotify notifyTrackEvent) => ProEdit.SetMediaSpeedReverse(id, trackId, speed, reverse, notifyTrackEvent);

        public static IExecuteCommand SetMediaSpeed(string id, string trackId, double speed, ProNotify notifyTrackEvent) => ProEdit.SetMediaSpeed(id, trackId, speed, notifyTrackEvent);

        public static IExecuteCommand SetMediaReverse(string id, string trackId, ProNotify notifyTrackEvent) => ProEdit.SetMediaReverse(id, trackId, notifyTrackEvent);

        /// <summary>
        /// The same id both picks the clip to mute and names the clip the panel shows again.
        /// </summary>
        public static IExecuteCommand SetMediaMute(string id, string trackId, bool mute, ProNotify notifyTrackEvent) => ProEdit.Property(id, l => l.Mute(id, trackId, mute), notifyTrackEvent);

        /// <summary>
        /// A null clipContent gives a null id and so no command, which guards clipContent.ID inside
        /// the lambda.
        /// </summary>
        public static IExecuteCommand SetClipAudioProperties(AddClipContent clipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel, ProNotify notifyTrackEvent) =>
            ProEdit.Property(clipContent?.ID, l => l.SetAudio(clipContent.ID, changePropertiesModel), notifyTrackEvent);
    }
}
