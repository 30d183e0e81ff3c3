/*
 * Operations on text clips of the professional track, forwarded to MainTrackOper and EffectOper.
 * Edit and reset both call ClipLogic.SetText through Property and differ only in the flag (true to
 * reset, false to edit). Both show currentFrameIndex again so the new text is drawn. Text on other
 * tracks trims and moves through EffectOper, while text on the main track moves through MoveMedia.
 */
using SelneTro.DependencyInjection;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using ProEdit = SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.MainTrackOper;
using ProNotify = System.Func<SelneTro.Bridge.Models.ProfessionalEntity.Track.ProfessionalTrackEventEntity, System.Threading.Tasks.Task>;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    /// <summary>
    /// 专业轨文字的操作
    /// </summary>
    internal static class TextOper
    {
        /// <summary>
        /// The reset flag is true; a null clipContent yields no command.
        /// </summary>
        public static IExecuteCommand ResetText(int currentFrameIndex, AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties, ProNotify notifyTrackEvent) =>
            ProEdit.Property(clipContent?.ID, l => l.SetText(clipContent.ID, desEditProperties, true), notifyTrackEvent, currentFrameIndex);

        /// <summary>
        /// Same location and scale edit as media: the changed values are applied at
        /// currentFrameIndex.
        /// </summary>
        public static IExecuteCommand SetTextLocationScale(AddClipContent clipContent, ResizeEditPropertiesModel srcPropertiesModel, ResizeEditPropertiesModel changePropertiesModel, ProNotify notifyTrackEvent, int currentFrameIndex) =>
            ProEdit.LocationScale(clipContent, changePropertiesModel, notifyTrackEvent, currentFrameIndex);

        /// <summary>
        /// Trims text on an attached track; the clip's own trackId is kept.
        /// </summary>
        public static IExecuteCommand TextTrim(string id, string trackId, int trimLeft, int trimRight, ProNotify notifyTrackEvent) => EffectOper.TrimTrackEffect(id, trackId, trimLeft, trimRight, notifyTrackEvent);

        /// <summary>
        /// Moves text that starts on an attached track.
        /// </summary>
        public static IExecuteCommand TextMove(string id, string trackId, int time, string desTrackId, ProNotify notifyTrackEvent) => EffectOper.MoveTrackEffect(id, trackId, time, desTrackId, notifyTrackEvent);

        /// <summary>
        /// MoveMedia always takes the main track as the source, so trackId is not passed on.
        /// </summary>
        public static IExecuteCommand MainTrackTextMove(string id, string trackId, int time, string desTrackId, ProNotify notifyTrackEvent) => ProEdit.MoveMedia(id, time, desTrackId, notifyTrackEvent);

        /// <summary>
        /// The reset flag is false; the srcEditProperties parameter is not passed to SetText.
        /// </summary>
        public static IExecuteCommand TextEdit(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties, ProNotify notifyTrackEvent, int currentFrameIndex) =>
            ProEdit.Property(clipContent?.ID, l => l.SetText(clipContent.ID, desEditProperties, false), notifyTrackEvent, currentFrameIndex);
    }
}
