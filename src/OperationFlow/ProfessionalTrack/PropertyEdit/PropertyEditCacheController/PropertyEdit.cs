using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.PropertyEdit.PropertyEditCacheController
{
    /// <summary>A clip whose properties are to be shown.</summary>
    public class NotifyPropertyEditEntity
    {
        public string ID { get; set; }
    }

    /// <summary>A crop of a clip: DestProperties is the crop it takes (none: the crop is taken off).</summary>
    public class CropEditEntity
    {
        public AddClipContent ClipContent { get; set; }
        public SelneTro.Models.Model.Crop.CropEditModel SrcProperties { get; set; }
        public SelneTro.Models.Model.Crop.CropEditModel DestProperties { get; set; }
    }

    public class PtUpdatePreviewEditEntity
    {
        public int CurrentFrameIndex { get; set; }
        public string SingleSelectedId { get; set; }
        public string Screenshot { get; set; }
        public bool ShowEditView { get; set; }
    }

    /// <summary>What the preview's edit view shows: the selected clip (null when none) at the frame.</summary>
    public class PreviewEditEntity
    {
        public int CurrentFrameIndex { get; set; }
        public AddClipContent Clip { get; set; }
        public string Screenshot { get; set; }
        /// <summary>True when the view is also opened (ShowEditView) or closed.</summary>
        public bool SwitchView { get; set; }
        public bool ShowEditView { get; set; }
    }

    internal class PropertyEditController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _notifyTrackEvent;

        public PropertyEditController(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            _notifyTrackEvent = notifyTrackEvent;
        }

        /// <summary>Shows the clips of the timeline named (those still there) in the property panel; none closes it.</summary>
        public void UpdatePropertyEdit(List<NotifyPropertyEditEntity> propertyEdits)
        {
            var logic = new TrackLogic();
            List<AddClipContent> clips = (propertyEdits ?? new List<NotifyPropertyEditEntity>()).Select(p => logic.FindClip(p.ID)).Where(c => c != null).ToList();
            _notifyTrackEvent.Notify(ProfessionalTrackEventType.UpdatePropertyEdit, clips);
        }
    }

    internal static class PreviewEditController
    {
        public static Task SwitchPreviewEditView(bool showEditView, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            notifyTrackEvent.Notify(ProfessionalTrackEventType.SwitchPreviewEditView, showEditView);

        public static void UpdatePreviewEdit(int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, string singleSelectedId, string screenshot) =>
            UpdateSwitchPreviewEditView(currentFrameIndex, notifyTrackEvent, singleSelectedId, screenshot, false, false);

        /// <summary>Shows the frame again and gives the edit view the selected clip at it; with update the view is also opened or closed.</summary>
        public static async Task UpdateSwitchPreviewEditView(int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, string singleSelectedId, string screenshot, bool update, bool showEditView)
        {
            if (notifyTrackEvent == null)
                return;
            await notifyTrackEvent.Notify(ProfessionalTrackEventType.UpdateSeekFrameEvent, new PreviewSeekEntity { SeekTime = currentFrameIndex, ForcRefresh = true });
            var edit = new PreviewEditEntity
            {
                CurrentFrameIndex = currentFrameIndex, Clip = singleSelectedId == null ? null : new TrackLogic().FindClip(singleSelectedId),
                Screenshot = screenshot, SwitchView = update, ShowEditView = showEditView
            };
            await notifyTrackEvent.Notify(ProfessionalTrackEventType.UpdatePreviewEdit, edit);
        }
    }
}
