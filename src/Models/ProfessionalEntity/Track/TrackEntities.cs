/*
 * Carries timeline notifications and their registration. An event pairs a
 * ProfessionalTrackEventType with untyped EventData whose type depends on the kind, and the
 * registration holds the async handler that commands call.
 */
using System;
using System.Threading.Tasks;
using SelneTro.OperationFlow.ProfessionalTrack;

namespace SelneTro.Bridge.Models.ProfessionalEntity.Track
{
    public class ProfessionalTrackEventEntity
    {
        public ProfessionalTrackEventType EventType { get; set; }
        public object EventData { get; set; }
    }

    public class RegisterProfessionalTrackEventEntity
    {
        public Func<ProfessionalTrackEventEntity, Task> OnTrackEvent { get; set; }
    }

    public class LockTrackEntity
    {
        public string TrackId { get; set; }
        public bool IsLocked { get; set; }
    }
}
