using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.Models.ProfessionalEntity.Transition;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    internal static class TransOper
    {
        public static BaseCommand TransitionMove(MoveTransitionEntity moveEntity, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();

        public static BaseCommand TransitionEdit(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel destEditProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => throw new NotImplementedException();
    }
}
