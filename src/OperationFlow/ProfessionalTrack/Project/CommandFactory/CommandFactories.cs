/*
 * Builds timeline commands for keyframes, effects, transitions and clip properties. Each builder
 * wraps a change in a command: effects pass through EffectOper.Edit to EffectsLogic.ApplyFilter,
 * transitions go through TransOper.Edit, and video and picture properties go through
 * MainTrackOper.Property. Picture builders reuse the video ones. The lambdas capture the entity
 * and clip content and read them only when the command applies its change, not when it is built.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Filter;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.Models.ProfessionalEntity.Transition;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.DependencyInjection;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effects;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory
{
    internal static class CommonCommandFactory
    {
        /// <summary>The keyframe at the playhead takes destProperties (none: it is taken off); always a command, as the controller pushes it unchecked.</summary>
        public static IExecuteCommand CreateEditClipCustomAnimationKeyFrameCommand(int currentFrameIndex, AddClipContent clipContent, ResizeEditPropertiesModel srcProperties, ResizeEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            new ClipPropertyCommand(clipContent?.ID, t => new EffectsLogic(t).SetKeyFrame(clipContent?.ID, currentFrameIndex, destProperties), notifyTrackEvent, currentFrameIndex);
    }

    internal static class EffectCommandFactory
    {
        /// <summary>
        /// Passing null as the clip list is what separates apply-to-all from apply-to-selected
        /// below. The command may be null, because EffectOper.Edit ends in OrNull when nothing
        /// changes.
        /// </summary>
        public static IExecuteCommand BuildEffectApplyToAllCmd(FilterApplyToAllEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            EffectOper.Edit(l => l.ApplyFilter(entity?.Material, null), notifyTrackEvent);

        /// <summary>
        /// Missing Ids become an empty list, never null, so a selected-apply that names no clips is
        /// never taken for the apply-to-all case.
        /// </summary>
        public static IExecuteCommand BuildEffectApplyToSelectedCmd(FilterApplyToSelectedEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            EffectOper.Edit(l => l.ApplyFilter(entity?.Material, entity?.Ids ?? new List<string>()), notifyTrackEvent);
    }

    internal static class TransitionCommandFactory
    {
        /// <summary>
        /// As with effects, a null clip list means every pair of neighbouring clips on the main
        /// track.
        /// </summary>
        public static IExecuteCommand BuildTransitionApplyToAllCmd(TransitionApplyToAllEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            TransOper.Edit(l => l.Apply(entity?.Material, null), notifyTrackEvent);

        /// <summary>
        /// Missing Ids become an empty list, so an empty selection is not read as apply-to-all.
        /// </summary>
        public static IExecuteCommand BuildTransitionApplyToSelectedCmd(TransitionApplyToSelectedEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            TransOper.Edit(l => l.Apply(entity?.Material, entity?.Ids ?? new List<string>()), notifyTrackEvent);
    }

    internal static class VideoCommandFactory
    {
        /// <summary>
        /// Only destProperties is applied. clipContent must be non-null by the time the change
        /// runs, because the lambda reads clipContent.ID directly, while the first argument is
        /// null-checked.
        /// </summary>
        public static IExecuteCommand BuildEditVideoBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisBasicEditPropertiesModel srcProperties, MedisBasicEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            MainTrackOper.Property(clipContent?.ID, l => l.SetBasic(clipContent.ID, destProperties), notifyTrackEvent, currentFrameIndex);

        /// <summary>
        /// Colour edits use the rotation property model, and SetColour receives only the
        /// destination.
        /// </summary>
        public static IExecuteCommand BuildEditVideoColorPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisRotationEditPropertiesModel srcProperties, MedisRotationEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            MainTrackOper.Property(clipContent?.ID, l => l.SetColour(clipContent.ID, destProperties), notifyTrackEvent, currentFrameIndex);
    }

    /// <summary>A picture's flip, rotation and length (Frames: on the main track what follows moves up, on an attached track up to the next clip) and colour.</summary>
    internal static class ImageCommandFactory
    {
        /// <summary>
        /// Main-track and attached-track pictures share the video builder, so the different Frames
        /// behaviour in the class comment is decided further down, not here.
        /// </summary>
        public static IExecuteCommand BuildEditMainTrackImageBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisBasicEditPropertiesModel srcProperties, MedisBasicEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            VideoCommandFactory.BuildEditVideoBasicPropertiesCmd(currentFrameIndex, clipContent, srcProperties, destProperties, notifyTrackEvent);

        public static IExecuteCommand BuildEditAttachTrackImageBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisBasicEditPropertiesModel srcProperties, MedisBasicEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            VideoCommandFactory.BuildEditVideoBasicPropertiesCmd(currentFrameIndex, clipContent, srcProperties, destProperties, notifyTrackEvent);

        /// <summary>
        /// Picture colour goes through the same SetColour path as video.
        /// </summary>
        public static IExecuteCommand BuildEditImageColorPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisRotationEditPropertiesModel srcProperties, MedisRotationEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            VideoCommandFactory.BuildEditVideoColorPropertiesCmd(currentFrameIndex, clipContent, srcProperties, destProperties, notifyTrackEvent);
    }
}
