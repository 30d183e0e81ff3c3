using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Communication;

namespace SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste
{
    public class CopyPasteContent
    {
    }

    public class PreviewSeekEntity
    {
        public int SeekTime { get; set; }
        public bool ForcRefresh { get; set; }
        public object Tag { get; set; }
    }

    internal class CopyPasteCommand : BaseCommand
    {
        public CopyPasteCommand(int currentFrameIndex, List<CopyPasteContent> contents, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            throw new NotImplementedException();
        }

        public bool HasCommand => throw new NotImplementedException();

        public override void AfterExecuteCmd() => throw new NotImplementedException();

        public override void AfterCPPCmd(string msg) => throw new NotImplementedException();

        public override CommandModel Execute() => throw new NotImplementedException();

        public override CommandModel UnExecute() => throw new NotImplementedException();
    }
}
