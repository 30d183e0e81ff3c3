using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    internal static class EffectOper
    {
        public static BaseCommand TrimTrackEffect(string id, string trackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand MoveTrackEffect(string id, string trackId, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }
}
