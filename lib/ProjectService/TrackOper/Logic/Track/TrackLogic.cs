using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.TrackOper.Logic.Track
{
    /// <summary>What a change elsewhere does to a text animation (both spellings of Delete and Trim are used).</summary>
    public enum TextAnimationAction
    {
        Update,
        UpdateTime,
        UpdateBeginEndTime,
        Modify,
        Trim,
        trim,
        TrimClip,
        Delete,
        delete,
        DeleteClip,
        Remove,
        ToUpdate,
        ToDelete
    }

    public class TextAnimationEntity
    {
        public TextAnimationAction Action { get; set; }
        public AddClipContent ClipContent { get; set; }
        public int BeginTime { get; set; }
        public int EndTime { get; set; }
    }

    /// <summary>
    /// Tracks of the simple timeline (the text and animation tracks "Track1", "Track2", ... of TrackUtil.Timeline, by Level)
    /// and what edits do to the text animations on them.
    /// </summary>
    public class TrackLogic : IDisposable
    {
        /// <summary>The engine's project holds this many attach tracks (PreviewController.ClearProject's default), so no more can be added.</summary>
        public const int MaxTrackCount = 9;

        private static List<AddTrackContent> Tracks => TrackUtil.Timeline.Tracks;

        /// <summary>A new empty track above the others.</summary>
        public AddTrackContent Add()
        {
            var track = new AddTrackContent { Level = Tracks.Count + 1, Segments = new List<AddClipContent>() };
            Add(track);
            return track;
        }

        /// <summary>Puts a track (back) on the timeline at its level.</summary>
        public void Add(AddTrackContent track)
        {
            if (!Tracks.Contains(track))
                Tracks.Add(track);
            Tracks.Sort((a, b) => a.Level.CompareTo(b.Level));
        }

        public void Delete(AddTrackContent track) => Tracks.Remove(track);
        public List<AddTrackContent> GetAllTrack() => Tracks.ToList();
        public int GetTrackCount() => Tracks.Count;

        /// <summary>Length of the timeline: the end (EndTime + 1) of its last clip of any kind, the placeholder included; 0 when empty.</summary>
        public int GetMaxTime()
        {
            OperationLog timeline = TrackUtil.Timeline;
            return timeline._videos
                .Concat(timeline.Tracks.SelectMany(t => t.Segments ?? new List<AddClipContent>()))
                .Concat(timeline._Audios.Select(a => a.ClipData))
                .Select(c => c.EndTime + 1).DefaultIfEmpty(0).Max();
        }

        public int GetMaxTimeWhitoutPlaceholder() => throw new NotImplementedException();
        public bool CanAddTrack() => Tracks.Count < MaxTrackCount;

        /// <summary>True when a track without clips is there to delete.</summary>
        public bool CanDeleteTrack() => Tracks.Any(t => t.Segments == null || t.Segments.Count == 0);
        public bool CanAddTextAnimation(int startTime, int duration, int trackLevel, out int changeDuration) => throw new NotImplementedException();
        public bool CanTrim(AddClipContent clip, int leftChange, int rightChange, int length, out int leftOffset, out int rightOffset) => throw new NotImplementedException();
        public bool CanTrimOfTextAndElement(AddClipContent clip, int leftChange, int rightChange, out int newLeftChange, out int newRightChange) => throw new NotImplementedException();
        public void UpdateTransitionRelationIndex() => throw new NotImplementedException();
        public List<AddClipContent> FindTextAnimations(int startTime, int duration, string trackId) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTrimAndDeleteClipByAdd(int startTime, int duration, string trackId, bool isTextAttribute) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTrimAndDeleteClipByMove(AddClipContent clip, int destTime, string destTrackId) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTrimAndDeleteClipByMediaSpeed(AddClipContent clip, double speed, int srcLength, int destLength, bool reverse) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationByAudioSpeed(AudioClipContent audio, double speed, int speedLength) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationByDeleteMediaAudio(List<AddClipContent> medias, List<AudioClipContent> audios) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationByMediaAudioAdd(int? mediaBeginTime, int? mediaDuration, int? audioBeginTime, int? audioEndTime) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationByMoveAudio(AudioClipContent audio, int beginTime, int endTime) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationByTrimAudio(AudioClipContent audio, int influence) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationChangeByMediaApplyAll(string clipId, int duration, out int totalChangeDuration) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationChangeByMoveMedia(int srcIndex, int toIndex) => throw new NotImplementedException();
        public List<TextAnimationEntity> FindTextAnimationChangeByTrimMedia(AddClipContent clip, int trimLeft, int trimRight) => throw new NotImplementedException();
        public void Dispose()
        {
        }
    }
}
