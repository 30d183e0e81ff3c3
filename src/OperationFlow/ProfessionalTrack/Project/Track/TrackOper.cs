/*
 * Track operations of the professional timeline (add media or audio track, delete empty or
 * selected tracks, lock) as TimelineCommands. Each one applies ProTrackLogic to the command's
 * timeline. Only LockTrack passes a frame to show again.
 */
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.DependencyInjection;
using SelneTro.OperationFlow.ProfessionalTrack.Project;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using System.Threading.Tasks;
using System;
using ProTrackLogic = SelneTro.ProjectService.ProfessionalTrack.Logic.Track.TrackLogic;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    /// <summary>
    /// 专业轨轨道的操作
    /// </summary>
    internal static class TrackOper
    {
        /// <summary>
        /// Media and audio tracks share AddTrack and differ only in the ProTrackType.
        /// </summary>
        public static IExecuteCommand AddMediaTrack(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => AddTrack(ProTrackType.Media, notifyTrackEvent);

        public static IExecuteCommand AddAudioTrack(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) => AddTrack(ProTrackType.Audio, notifyTrackEvent);

        private static IExecuteCommand AddTrack(ProTrackType type, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            new TimelineCommand(t => new ProTrackLogic(t).AddTrack(type), notifyTrackEvent).OrNull();

        /// <summary>
        /// The lambda calls DeleteEmptyTracks, so it is given the whole list of track ids at once.
        /// </summary>
        public static IExecuteCommand DeleteEmptyTrack(string[] trackIds, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            new TimelineCommand(t => new ProTrackLogic(t).DeleteEmptyTracks(trackIds), notifyTrackEvent).OrNull();

        /// <summary>
        /// Removes the one track named by trackId through ProTrackLogic.DeleteTrack.
        /// </summary>
        public static IExecuteCommand DeleteSelectedTrack(string trackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            new TimelineCommand(t => new ProTrackLogic(t).DeleteTrack(trackId), notifyTrackEvent).OrNull();

        /// <summary>
        /// Locking seeks to currentFrameIndex with a forced refresh, clamped to the timeline
        /// length.
        /// </summary>
        public static IExecuteCommand LockTrack(int currentFrameIndex, string trackId, bool isLocked, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            new TimelineCommand(t => new ProTrackLogic(t).Lock(trackId, isLocked), notifyTrackEvent, currentFrameIndex).OrNull();
    }
}
