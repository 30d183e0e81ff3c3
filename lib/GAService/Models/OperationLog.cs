using System.Collections.Generic;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Models.Track;

namespace SelneTro.GAService.Models
{
    /// <summary>Saved state of a project's timeline (one entry of ProjectManagementModel._OperationLogs).</summary>
    public class OperationLog
    {
        public TrackVideos _videos { get; set; }
        public IList<AudioClipContent> _Audios { get; set; }
        public IList<AddTransitionContent> _transitions { get; set; }
        public List<AddTrackContent> Tracks { get; set; }

        public void UpdateAudioSort() => throw new System.NotImplementedException();
    }
}
