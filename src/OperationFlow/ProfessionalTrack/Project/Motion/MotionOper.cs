/*
 * Trims and moves motion clips on a track by forwarding them unchanged to EffectOper's
 * track-effect commands. Motion clips therefore get the same undoable trim and move as the other
 * effects.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.DependencyInjection;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion
{
    internal static class MotionOper
    {
        public static IExecuteCommand TrimTrackMotion(string id, string trackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            EffectOper.TrimTrackEffect(id, trackId, trimLeft, trimRight, notifyTrackEvent);

        public static IExecuteCommand MoveTrackMotion(string id, string trackId, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            EffectOper.MoveTrackEffect(id, trackId, time, desTrackId, notifyTrackEvent);
    }
}
