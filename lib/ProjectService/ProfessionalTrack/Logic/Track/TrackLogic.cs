using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Track
{
    /// <summary>The tracks of a professional timeline (the one being edited, or the one given): adding, deleting, locking, finding.</summary>
    public class TrackLogic : IDisposable
    {
        public const string MainTrackID = "Track1";

        /// <summary>Media, text and effect tracks together: the main track and the engine project's nine attach tracks (PreviewController.ClearProject).</summary>
        public const int MaxMaterialTrackCount = 10;
        public const int MaxAudioTrackCount = 10;

        private static ProTimeline _timeline = new ProTimeline();

        /// <summary>The timeline being edited: the current project's (a loose one while no project is open).</summary>
        public static ProTimeline Timeline
        {
            get
            {
                ProjectManagementModel project = CurrentProject;
                if (project == null)
                    return _timeline;
                return project.ProfessionalTimeline ?? (project.ProfessionalTimeline = new ProTimeline());
            }
            set
            {
                ProjectManagementModel project = CurrentProject;
                if (project == null)
                    _timeline = value;
                else
                    project.ProfessionalTimeline = value;
            }
        }

        /// <summary>Whether the attached tracks' clips follow the main track's clips when these shift (切片粘连); a setting of the program, not of a project.</summary>
        public static bool SliceRelational { get; set; } = true;

        private static ProjectManagementModel CurrentProject => Host.Current?.GetService<IProjectManager>()?.CurrentProject;

        public TrackLogic() : this(Timeline)
        {
        }

        public TrackLogic(ProTimeline timeline)
        {
            Tracks = timeline.Tracks;
        }

        public List<ProTrack> Tracks { get; }

        public static int GetMaterialTrackMaxCount() => MaxMaterialTrackCount;

        public static int GetAudioTrackMaxCount() => MaxAudioTrackCount;

        public bool CanAddTrack(ProTrackType type) => type == ProTrackType.Audio
            ? Tracks.Count(t => t.Type == ProTrackType.Audio) < MaxAudioTrackCount
            : Tracks.Count(t => t.Type != ProTrackType.Audio) < MaxMaterialTrackCount;

        /// <summary>
        /// A new empty track: the first media track is the main track (first layer), any other is "Track" + the next number,
        /// above the others. Null when the type has all its tracks.
        /// </summary>
        public ProTrack AddTrack(ProTrackType type)
        {
            if (!CanAddTrack(type))
                return null;
            bool main = type == ProTrackType.Media && FindTrack(MainTrackID) == null;
            int number = Math.Max(1, Tracks.Select(t => TrackUtil.GetLevel(t.ID)).DefaultIfEmpty(0).Max()) + 1;
            var track = new ProTrack { ID = main ? MainTrackID : TrackUtil.GetTextTrackID(number), Type = type };
            Tracks.Insert(main ? 0 : Tracks.Count, track);
            return track;
        }

        public bool CanDeleteEmptyTrack() => Tracks.Any(t => t.Clips.Count == 0 && !t.IsLocked);

        /// <summary>Deletes those of the tracks that are empty and not locked (the main track too).</summary>
        public void DeleteEmptyTracks(IEnumerable<string> ids) => Tracks.RemoveAll(t => ids.Contains(t.ID) && t.Clips.Count == 0 && !t.IsLocked);

        /// <summary>Deletes a track that is not locked, with its clips.</summary>
        public void DeleteTrack(string id) => Tracks.RemoveAll(t => t.ID == id && !t.IsLocked);

        public void Lock(string id, bool locked)
        {
            ProTrack track = FindTrack(id);
            if (track != null)
                track.IsLocked = locked;
        }

        public ProTrack FindTrack(string id) => Tracks.Find(t => t.ID == id);

        public ProTrack FindTrackOfClip(string clipId) => Tracks.Find(t => t.Clips.Any(c => c.ID == clipId));

        public AddClipContent FindClip(string clipId) => Tracks.SelectMany(t => t.Clips).FirstOrDefault(c => c.ID == clipId);

        /// <summary>Length of the timeline: the end of its last clip; 0 when empty.</summary>
        public int GetMaxTime() => Tracks.SelectMany(t => t.Clips).Select(c => c.EndTime + 1).DefaultIfEmpty(0).Max();

        public void Dispose()
        {
        }
    }
}
