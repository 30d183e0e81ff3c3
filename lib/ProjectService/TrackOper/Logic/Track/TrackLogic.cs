using System;
using System.Collections.Generic;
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

    /// <summary>Tracks of the simple timeline and what edits do to the text animations on them.</summary>
    public class TrackLogic : IDisposable
    {
        public AddTrackContent Add() => throw new NotImplementedException();
        public void Add(AddTrackContent track) => throw new NotImplementedException();
        public void Delete(AddTrackContent track) => throw new NotImplementedException();
        public List<AddTrackContent> GetAllTrack() => throw new NotImplementedException();
        public int GetTrackCount() => throw new NotImplementedException();
        public int GetMaxTime() => throw new NotImplementedException();
        public int GetMaxTimeWhitoutPlaceholder() => throw new NotImplementedException();
        public bool CanAddTrack() => throw new NotImplementedException();
        public bool CanDeleteTrack() => throw new NotImplementedException();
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
        public void Dispose() => throw new NotImplementedException();
    }
}
