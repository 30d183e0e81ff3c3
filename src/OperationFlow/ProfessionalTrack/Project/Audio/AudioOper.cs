/*
 * Maps professional-track audio operations onto shared ones. Property edits go to
 * MedisOper.SetClipAudioProperties, trims and moves go to EffectOper, and speed and reverse go to
 * MainTrackOper, so audio clips follow the same rules as other media clips.
 */
using SelneTro.DependencyInjection;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using ProEdit = SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.MainTrackOper;
using ProNotify = System.Func<SelneTro.Bridge.Models.ProfessionalEntity.Track.ProfessionalTrackEventEntity, System.Threading.Tasks.Task>;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    /// 专业轨音频的操作
    /// </summary>
    internal static class AudioOper
    {
        /// <summary>
        /// Unlike the animation location-scale route, this passes on both the source model and the
        /// changed model.
        /// </summary>
        public static IExecuteCommand AudioEdit(AddClipContent clipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel, ProNotify notifyTrackEvent) =>
            MedisOper.SetClipAudioProperties(clipContent, srcPropertiesModel, changePropertiesModel, notifyTrackEvent);

        /// <summary>
        /// EffectOper documents a null command when the trim changes nothing.
        /// </summary>
        public static IExecuteCommand AudioTrim(string id, string trackId, int trimLeft, int trimRight, ProNotify notifyTrackEvent) => EffectOper.TrimTrackEffect(id, trackId, trimLeft, trimRight, notifyTrackEvent);

        public static IExecuteCommand AudioMove(string id, string trackId, int time, string desTrackId, ProNotify notifyTrackEvent) => EffectOper.MoveTrackEffect(id, trackId, time, desTrackId, notifyTrackEvent);

        /// <summary>
        /// Speed and direction are set in one MainTrackOper call, so a single command covers both.
        /// </summary>
        public static IExecuteCommand SetAudioSpeedReverse(string id, string trackId, double speed, bool reverse, ProNotify notifyTrackEvent) => ProEdit.SetMediaSpeedReverse(id, trackId, speed, reverse, notifyTrackEvent);

        /// <summary>
        /// Changes only the speed and leaves the direction as it is.
        /// </summary>
        public static IExecuteCommand SetAudioSpeed(string id, string trackId, double speed, ProNotify notifyTrackEvent) => ProEdit.SetMediaSpeed(id, trackId, speed, notifyTrackEvent);

        /// <summary>
        /// Takes no flag; MainTrackOper.SetMediaReverse decides the new direction from the clip.
        /// </summary>
        public static IExecuteCommand SetAudioReverse(string id, string trackId, ProNotify notifyTrackEvent) => ProEdit.SetMediaReverse(id, trackId, notifyTrackEvent);
    }
}
