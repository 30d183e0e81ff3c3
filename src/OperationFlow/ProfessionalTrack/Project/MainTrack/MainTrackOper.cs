using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    internal static class MainTrackOper
    {
        public static BaseCommand TrimMainTrackMedia(string id, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand MoveMedia(string id, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand SetMediaSpeedReverse(string id, string trackId, double speed, bool reverse, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand SetMediaSpeed(string id, string trackId, double speed, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand SetMediaReverse(string id, string trackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }
}
