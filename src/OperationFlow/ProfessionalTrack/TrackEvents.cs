using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    /// <summary>Events for the professional track's view (none without a listener).</summary>
    internal static class TrackEvents
    {
        public static Task Notify(this Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, ProfessionalTrackEventType type, object data) =>
            notifyTrackEvent?.Invoke(new ProfessionalTrackEventEntity { EventType = type, EventData = data }) ?? Task.CompletedTask;

        /// <summary>Shows the timeline and has the player read its new length, keeping the playhead where it is (SeekTime -1).</summary>
        public static void NotifyTimeline(this Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, ProTimeline timeline)
        {
            notifyTrackEvent.Notify(ProfessionalTrackEventType.TimelineChanged, timeline);
            notifyTrackEvent.Notify(ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent, new PreviewSeekEntity { SeekTime = -1 });
        }
    }
}
