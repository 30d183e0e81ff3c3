using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.DependencyInjection;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effects;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    /// <summary>Trims and moves of the clips of any track (media, audio, text, animation, motion, filter, effect: ClipLogic), and effect edits (EffectsLogic); null when nothing changes.</summary>
    internal static class EffectOper
    {
        public static IExecuteCommand TrimTrackEffect(string id, string trackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            MainTrackOper.Edit(l => l.Trim(id, trackId, trimLeft, trimRight), notifyTrackEvent);

        public static IExecuteCommand MoveTrackEffect(string id, string trackId, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            MainTrackOper.Edit(l => l.Move(id, trackId, time, desTrackId), notifyTrackEvent);

        /// <summary>An effect edit of the clips.</summary>
        internal static IExecuteCommand Edit(Action<EffectsLogic> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            new TimelineCommand(t => change(new EffectsLogic(t)), notifyTrackEvent).OrNull();
    }
}
