using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Models.JsonModels;
using SelneTro.OperationFlow.ProfessionalTrack.Project;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Clip;

namespace SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste
{
    /// <summary>A copied clip (its TrackID is the track it was copied from).</summary>
    public class CopyPasteContent
    {
        public AddClipContent ClipContent { get; set; }
    }

    public class PreviewSeekEntity
    {
        public int SeekTime { get; set; }
        public bool ForcRefresh { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>Pastes copies of the clips at the frame, keeping their spacing (ClipLogic.Paste).</summary>
    internal class CopyPasteCommand : TimelineCommand
    {
        public CopyPasteCommand(int currentFrameIndex, List<CopyPasteContent> contents, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
            : base(t => new ClipLogic(t).Paste(contents.Select(c => c?.ClipContent), currentFrameIndex), notifyTrackEvent)
        {
            HasCommand = Changes();
        }

        /// <summary>True when a copy finds room on the timeline.</summary>
        public bool HasCommand { get; }
    }
}
