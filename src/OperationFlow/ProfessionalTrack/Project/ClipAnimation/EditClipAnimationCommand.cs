using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effects;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.ClipAnimation
{
    /// <summary>The clip's animation changes from the material src to dest (either may be none); a step even when nothing changes.</summary>
    internal class EditClipAnimationCommand : ClipPropertyCommand
    {
        public EditClipAnimationCommand(int currentFrameIndex, AddClipContent clipContent, MaterialModel srcProperties, MaterialModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
            : base(clipContent?.ID, t => new EffectsLogic(t).SetFilter(clipContent?.ID, srcProperties, destProperties), notifyTrackEvent, currentFrameIndex)
        {
        }
    }
}
