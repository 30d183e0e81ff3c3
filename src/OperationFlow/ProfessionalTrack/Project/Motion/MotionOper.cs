using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion
{
    internal static class MotionOper
    {
        public static BaseCommand TrimTrackMotion(string id, string trackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand MoveTrackMotion(string id, string trackId, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }
}
