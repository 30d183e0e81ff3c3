using System.Collections.Generic;
using Newtonsoft.Json;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.ProfessionalTrack.Models
{
    /// <summary>What a track of the professional timeline holds.</summary>
    public enum ProTrackType
    {
        Media,
        Audio,
        Text,
        Animation,
        Filter,
        Effect,
        Motion
    }

    /// <summary>
    /// The professional (multi-track) timeline of a project, saved in its project file (ProjectManagementModel.ProfessionalTimeline).
    /// Tracks are kept in layer order; the main track is the media track "Track1".
    /// </summary>
    public class ProTimeline
    {
        public List<ProTrack> Tracks { get; set; } = new List<ProTrack>();
    }

    /// <summary>
    /// A track: its clips lie in time order (Index), never overlapping. On the main track they follow each other from frame 0
    /// without gaps; on the attached tracks they keep their BeginTime. A locked track's clips are not edited.
    /// Clips are AddClipContent with the simple track's conventions: BeginTime/EndTime inclusive frames of the timeline,
    /// In/Out inclusive frames of the (speed-warped) source, Duration = Out - In + 1.
    /// </summary>
    public class ProTrack
    {
        public string ID { get; set; }
        public ProTrackType Type { get; set; }
        public bool IsLocked { get; set; }
        public List<AddClipContent> Clips { get; set; } = new List<AddClipContent>();
        /// <summary>Transitions between neighbouring clips of the track (TransitionsLogic).</summary>
        public List<AddTransitionContent> Transitions { get; set; } = new List<AddTransitionContent>();

        [JsonIgnore]
        public bool IsMain => ID == Logic.Track.TrackLogic.MainTrackID;
    }
}
