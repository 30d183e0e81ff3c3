using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.PropertyEdit.PropertyEditCacheController
{
    public class NotifyPropertyEditEntity
    {
    }

    public class CropEditEntity
    {
    }

    public class PtUpdatePreviewEditEntity
    {
        public int CurrentFrameIndex { get; set; }
        public string SingleSelectedId { get; set; }
        public string Screenshot { get; set; }
        public bool ShowEditView { get; set; }
    }

    internal class PropertyEditController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _notifyTrackEvent;

        public PropertyEditController(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            _notifyTrackEvent = notifyTrackEvent;
        }

        public void UpdatePropertyEdit(List<NotifyPropertyEditEntity> propertyEdits) => throw new NotImplementedException();
    }

    internal static class PreviewEditController
    {
        public static Task SwitchPreviewEditView(bool showEditView, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static void UpdatePreviewEdit(int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, string singleSelectedId, string screenshot) => throw new NotImplementedException();

        public static Task UpdateSwitchPreviewEditView(int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, string singleSelectedId, string screenshot, bool update, bool showEditView) => throw new NotImplementedException();
    }
}
