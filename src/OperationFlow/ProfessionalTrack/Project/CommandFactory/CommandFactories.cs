using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Filter;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.Models.ProfessionalEntity.Transition;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory
{
    internal static class CommonCommandFactory
    {
        public static BaseCommand CreateEditClipCustomAnimationKeyFrameCommand(int currentFrameIndex, AddClipContent clipContent, ResizeEditPropertiesModel srcProperties, ResizeEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }

    internal static class EffectCommandFactory
    {
        public static BaseCommand BuildEffectApplyToAllCmd(FilterApplyToAllEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand BuildEffectApplyToSelectedCmd(FilterApplyToSelectedEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }

    internal static class TransitionCommandFactory
    {
        public static BaseCommand BuildTransitionApplyToAllCmd(TransitionApplyToAllEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand BuildTransitionApplyToSelectedCmd(TransitionApplyToSelectedEntity entity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }

    internal static class VideoCommandFactory
    {
        public static BaseCommand BuildEditVideoBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisBasicEditPropertiesModel srcProperties, MedisBasicEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand BuildEditVideoColorPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisRotationEditPropertiesModel srcProperties, MedisRotationEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }

    internal static class ImageCommandFactory
    {
        public static BaseCommand BuildEditMainTrackImageBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisBasicEditPropertiesModel srcProperties, MedisBasicEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand BuildEditAttachTrackImageBasicPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisBasicEditPropertiesModel srcProperties, MedisBasicEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand BuildEditImageColorPropertiesCmd(int currentFrameIndex, AddClipContent clipContent, MedisRotationEditPropertiesModel srcProperties, MedisRotationEditPropertiesModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }
}
