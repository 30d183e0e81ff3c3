using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    internal static class FilterOper
    {
        public static BaseCommand TrimTrackFilter(string id, string trackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand MoveTrackFilter(string id, string trackId, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }
}
