using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.DependencyInjection;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effects;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    /// <summary>Trims and moves of the clips of the attached tracks (animation, motion, filter, effect: ClipLogic), and their effect edits (EffectsLogic); null when nothing changes.</summary>
    internal static class EffectOper
    {
        public static IExecuteCommand TrimTrackEffect(string id, string trackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            MainTrackOper.Edit(l => l.Trim(id, trackId, trimLeft, trimRight), notifyTrackEvent);

        public static IExecuteCommand MoveTrackEffect(string id, string trackId, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            MainTrackOper.Edit(l => l.Move(id, trackId, time, desTrackId), notifyTrackEvent);

        /// <summary>An effect edit of the clips.</summary>
        internal static IExecuteCommand Edit(Action<EffectsLogic> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            new TimelineCommand(t => change(new EffectsLogic(t)), notifyTrackEvent).OrNull();

        /// <summary>An effect edit of a clip's properties; the property panel then shows the clip again.</summary>
        internal static IExecuteCommand Property(string id, Action<EffectsLogic> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, int seekFrame) =>
            new ClipPropertyCommand(id, t => change(new EffectsLogic(t)), notifyTrackEvent, seekFrame).OrNull();
    }
}
