using System.Collections.Generic;
using System.Linq;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Models.Track;

namespace SelneTro.GAService.Models
{
    /// <summary>Saved state of a project's timeline (one entry of ProjectManagementModel._OperationLogs).</summary>
    public class OperationLog
    {
        public TrackVideos _videos { get; set; } = new TrackVideos();
        public IList<AudioClipContent> _Audios { get; set; } = new List<AudioClipContent>();
        public IList<AddTransitionContent> _transitions { get; set; } = new List<AddTransitionContent>();
        public List<AddTrackContent> Tracks { get; set; } = new List<AddTrackContent>();

        /// <summary>Puts the audio clips in timeline order (by start).</summary>
        public void UpdateAudioSort() => _Audios = _Audios.OrderBy(a => a.ClipData.BeginTime).ToList();
    }
}
