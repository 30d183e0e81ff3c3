using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.ClipAnimation
{
    internal class EditClipAnimationCommand : BaseCommand
    {
        public EditClipAnimationCommand(int currentFrameIndex, AddClipContent clipContent, MaterialModel srcProperties, MaterialModel destProperties, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            throw new NotImplementedException();
        }

        public override void AfterExecuteCmd() => throw new NotImplementedException();

        public override void AfterCPPCmd(string msg) => throw new NotImplementedException();

        public override CommandModel Execute() => throw new NotImplementedException();

        public override CommandModel UnExecute() => throw new NotImplementedException();
    }
}
