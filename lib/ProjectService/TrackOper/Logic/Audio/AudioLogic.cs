using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.TrackOper.Logic.Audio
{
    /// <summary>What a change to one audio clip does to another one it overlaps.</summary>
    public enum AudioOperAction
    {
        Delete,
        TrimLeft,
        TrimRight,
        In,
        Out
    }

    public class AudioOperEntity
    {
        public AudioOperAction Action { get; set; }
        public int Change { get; set; }
        public AudioClipContent ClipContent { get; set; }
    }

    /// <summary>Audio clips of the simple track.</summary>
    public class AudioLogic : IDisposable
    {
        public Tuple<AudioClipContent, CommandModel> AddAudio(int startTime, MaterialModel material, int inPoint, int duration, double speed, bool reverse) => throw new NotImplementedException();
        public CommandModel AddAudio(AudioClipContent audio) => throw new NotImplementedException();
        public CommandModel DeleteAudio(AudioClipContent audio) => throw new NotImplementedException();
        public CommandModel AddAudioEffects(AudioClipContent audio, IEnumerable<AddFilterContent> effects, bool isSplit = false) => throw new NotImplementedException();
        public CommandModel DeleteAudioEffects(AudioClipContent audio) => throw new NotImplementedException();
        public CommandModel UpdateAudioEffects(AudioClipContent audio, bool isSplit) => throw new NotImplementedException();
        public CommandModel UpdateAudioEffects(AudioClipContent audio, int fadeIn, int fadeOut, double volume) => throw new NotImplementedException();
        public void GetAudioEffect(IEnumerable<AddFilterContent> effects, out int fadeIn, out int fadeOut, out double volume) => throw new NotImplementedException();
        public CommandModel ChangeAudioProperties(AudioClipContent audio, double gain, int fadeIn, int fadeOut) => throw new NotImplementedException();
        public CommandModel MoveClip(AudioClipContent audio, int beginTime, int endTime) => throw new NotImplementedException();
        public CommandModel MoveClip(AudioClipContent audio, int beginTime, int inPoint, int outPoint) => throw new NotImplementedException();
        public CommandModel TrimAudio(AudioClipContent audio, int left, int right) => throw new NotImplementedException();
        public CommandModel SpeedAudio(AudioClipContent audio, int speedLength, double speed, double realSpeed, bool reverse) => throw new NotImplementedException();
        public bool AudioCanMove(AudioClipContent audio, int destTime, out int beginTime, out int endTime) => throw new NotImplementedException();
        public bool CanAdd(int beginTime, ref int duration) => throw new NotImplementedException();
        public bool CanTrim(AddClipContent clip, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged) => throw new NotImplementedException();
        public bool CheckUseSpeed(AudioClipContent audio, double speed) => throw new NotImplementedException();
        public List<AudioClipContent> GetAllAudios() => throw new NotImplementedException();
        public int GetAudioAddStartTime(int beginTime) => throw new NotImplementedException();
        public int GetIndexByStartTime(int startTime) => throw new NotImplementedException();
        public bool GetIsReverse(string resource) => throw new NotImplementedException();
        public double GetSpeedValue(string resource) => throw new NotImplementedException();
        public List<AudioOperEntity> FindTrimDeleteAudioByAddAudio(int startTime) => throw new NotImplementedException();
        public List<AudioOperEntity> FindTrimDeleteClipByMove(AudioClipContent audio, List<AudioClipContent> audios) => throw new NotImplementedException();
        public List<AudioOperEntity> FindTrimDeleteClipByMove(AudioClipContent audio, int beginTime, int endTime) => throw new NotImplementedException();
        public List<AudioOperEntity> FindTrimDeleteClipByTrim(AudioClipContent audio, int leftChanged, int rightChanged) => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}
