using System.Collections.Generic;
using System.Linq;
using SelneTro.DependencyInjection;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Models.Track;

namespace SelneTro.ProjectService.TrackOper
{
    public static class TrackUtil
    {
        /// <summary>Main-track id; text and animation tracks are "Track" + level (1, 2, ...).</summary>
        public const string MainTrackID = "Track0";

        private static OperationLog _timeline = NewTimeline();

        /// <summary>
        /// The simple track's timeline being edited (the project's OperationLog); the TrackOper logics all work on it.
        /// It is the first operation log of the project manager's current project (a loose one while no project is open).
        /// </summary>
        public static OperationLog Timeline
        {
            get => CurrentProject?._OperationLogs.FirstOrDefault() ?? _timeline;
            set
            {
                ProjectManagementModel project = CurrentProject;
                if (project == null)
                {
                    _timeline = value;
                    return;
                }
                project._OperationLogs.Clear();
                project._OperationLogs.Add(value);
            }
        }

        private static ProjectManagementModel CurrentProject => Host.Current?.GetService<IProjectManager>()?.CurrentProject;

        public static OperationLog NewTimeline() => new OperationLog
        {
            _videos = new TrackVideos(),
            _Audios = new List<AudioClipContent>(),
            _transitions = new List<AddTransitionContent>(),
            Tracks = new List<AddTrackContent>()
        };

        public static int GetLevel(string trackId) => int.TryParse(trackId?.Replace("Track", ""), out int level) ? level : 0;
        public static string GetTextTrackID(int level) => "Track" + level;
    }
}
