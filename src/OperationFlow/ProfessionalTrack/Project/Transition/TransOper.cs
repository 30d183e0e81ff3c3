using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.Models.ProfessionalEntity.Transition;
using SelneTro.DependencyInjection;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effects;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    /// <summary>Transitions of the professional timeline (TransitionsLogic) as undoable commands; null when nothing changes.</summary>
    internal static class TransOper
    {
        public static IExecuteCommand TransitionMove(MoveTransitionEntity moveEntity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            moveEntity?.TransitionContent == null ? null : Edit(l => l.Move(moveEntity.TransitionContent.ID, moveEntity.ToIndex), notifyTrackEvent);

        /// <summary>Duration and type of the transition (IsApplyAll: of all of its track); the player then shows the end of its clip A.</summary>
        public static IExecuteCommand TransitionEdit(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel destEditProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            clipContent == null || destEditProperties == null ? null : Edit(l => l.Edit(clipContent.ID, destEditProperties.TransitionDuration, destEditProperties.TransitionMode, destEditProperties.IsApplyAll),
                notifyTrackEvent, new TrackLogic().FindClip(clipContent.ClipAID)?.EndTime);

        internal static IExecuteCommand Edit(Action<TransitionsLogic> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, int? seekFrame = null) =>
            new TimelineCommand(t => change(new TransitionsLogic(t)), notifyTrackEvent, seekFrame).OrNull();
    }
}
