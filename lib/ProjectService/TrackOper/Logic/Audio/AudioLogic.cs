using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.ProjectService.TrackOper.Logic.Audio
{
    /// <summary>What a change to one audio clip does to another one it overlaps: In and Out are the commands'
    /// other names for the start (TrimLeft) and end (TrimRight) cut.</summary>
    public enum AudioOperAction
    {
        Delete,
        TrimLeft,
        TrimRight,
        In = TrimLeft,
        Out = TrimRight
    }

    public class AudioOperEntity
    {
        public AudioOperAction Action { get; set; }
        public int Change { get; set; }
        public AudioClipContent ClipContent { get; set; }
    }

    /// <summary>
    /// Audio clips of the simple track: one lane (TrackUtil.Timeline._Audios) of clips that don't overlap.
    /// A clip plays its source (at the speed of its Resource) from In to Out, both included, on the
    /// timeline from BeginTime to EndTime = BeginTime + Out - In. Every change returns the engine command
    /// that makes the same change.
    /// </summary>
    public class AudioLogic : IDisposable
    {
        public const string TrackID = "Audio";
        public const double MinSpeed = 0.1, MaxSpeed = 10;

        private static IList<AudioClipContent> Audios => TrackUtil.Timeline._Audios;

        public Tuple<AudioClipContent, CommandModel> AddAudio(int startTime, MaterialModel material, int inPoint, int duration, double speed, bool reverse)
        {
            var audio = new AudioClipContent
            {
                ClipData = new AddClipContent
                {
                    ID = Guid.NewGuid().ToString("N"),
                    TrackID = TrackID,
                    RawModel = material,
                    Resource = ClipHelper.BuildResource(material.SourceFileAddress, speed > 0 ? speed : 1, reverse),
                    BeginTime = startTime,
                    In = inPoint.ToString(),
                    Out = (inPoint + TimeConverter.GetOut(duration)).ToString()
                },
                Effects = new List<AddFilterContent>()
            };
            return Tuple.Create(audio, AddAudio(audio));
        }

        public CommandModel AddAudio(AudioClipContent audio)
        {
            if (!Audios.Any(a => a.ClipData.ID == audio.ClipData.ID))
                Audios.Add(audio);
            return Command("CM_AUDIO_ADD", audio);
        }

        public CommandModel DeleteAudio(AudioClipContent audio)
        {
            foreach (AudioClipContent same in Audios.Where(a => a.ClipData.ID == audio.ClipData.ID).ToList())
                Audios.Remove(same);
            return Command("CM_AUDIO_DELETE", audio);
        }

        /// <summary>Gives the clip the effects; the second part of a split starts without fade-in.</summary>
        public CommandModel AddAudioEffects(AudioClipContent audio, IEnumerable<AddFilterContent> effects, bool isSplit = false)
        {
            audio.Effects = new List<AddFilterContent>(effects ?? new AddFilterContent[0]);
            GetAudioEffect(audio.Effects, out int fadeIn, out int fadeOut, out double volume);
            return UpdateAudioEffects(audio, isSplit ? 0 : fadeIn, fadeOut, volume);
        }

        /// <summary>Takes the effects off the engine's clip; the clip keeps them for its undo.</summary>
        public CommandModel DeleteAudioEffects(AudioClipContent audio) => Command("CM_AUDIO_EFFECTS_DELETE", audio);

        /// <summary>Fits the fades into the clip's (new) length; the first part of a split ends without fade-out.</summary>
        public CommandModel UpdateAudioEffects(AudioClipContent audio, bool isSplit)
        {
            GetAudioEffect(audio.Effects, out int fadeIn, out int fadeOut, out double volume);
            return ChangeAudioProperties(audio, volume, fadeIn, isSplit ? 0 : fadeOut);
        }

        public CommandModel UpdateAudioEffects(AudioClipContent audio, int fadeIn, int fadeOut, double volume)
        {
            if (audio.Effects == null)
                audio.Effects = new List<AddFilterContent>();
            ClipHelper.SetAudio(audio.Effects, volume, fadeIn, fadeOut);
            return Command("CM_AUDIO_EFFECTS", audio);
        }

        public void GetAudioEffect(IEnumerable<AddFilterContent> effects, out int fadeIn, out int fadeOut, out double volume) =>
            ClipHelper.GetAudio(effects?.ToList(), out volume, out fadeIn, out fadeOut);

        /// <summary>Volume and fades (in frames); the fades together take at most the clip's length.</summary>
        public CommandModel ChangeAudioProperties(AudioClipContent audio, double gain, int fadeIn, int fadeOut)
        {
            int length = Length(audio.ClipData);
            fadeIn = Math.Min(Math.Max(fadeIn, 0), length);
            fadeOut = Math.Min(Math.Max(fadeOut, 0), length - fadeIn);
            return UpdateAudioEffects(audio, fadeIn, fadeOut, Math.Max(gain, 0));
        }

        public CommandModel MoveClip(AudioClipContent audio, int beginTime, int endTime)
        {
            audio.ClipData.BeginTime = beginTime;
            return Command("CM_AUDIO_ALTER", audio);
        }

        public CommandModel MoveClip(AudioClipContent audio, int beginTime, int inPoint, int outPoint)
        {
            audio.ClipData.In = inPoint.ToString();
            audio.ClipData.Out = outPoint.ToString();
            return MoveClip(audio, beginTime, beginTime + outPoint - inPoint);
        }

        /// <summary>Moves the left edge (and In) by left, the right edge (and Out) by right.</summary>
        public CommandModel TrimAudio(AudioClipContent audio, int left, int right)
        {
            AddClipContent clip = audio.ClipData;
            return MoveClip(audio, clip.BeginTime + left, int.Parse(clip.In) + left, int.Parse(clip.Out) + right);
        }

        /// <summary>
        /// Plays the whole source at the speed (0 keeps the clip's speed), forwards or reversed:
        /// speedLength frames from In 0.
        /// </summary>
        public CommandModel SpeedAudio(AudioClipContent audio, int speedLength, double speed, double realSpeed, bool reverse)
        {
            AddClipContent clip = audio.ClipData;
            clip.Resource = ClipHelper.BuildResource(clip.Resource.GetFile(), speed > 0 ? speed : clip.Resource.GetSpeed(), reverse);
            return MoveClip(audio, clip.BeginTime, 0, TimeConverter.GetOut(speedLength));
        }

        public bool AudioCanMove(AudioClipContent audio, int destTime, out int beginTime, out int endTime)
        {
            beginTime = Math.Max(0, destTime);
            endTime = beginTime + audio.ClipData.EndTime - audio.ClipData.BeginTime;
            return beginTime != audio.ClipData.BeginTime;
        }

        /// <summary>A clip may start anywhere from 0 (a clip it lands in is cut there); it is shortened to end before the next clip.</summary>
        public bool CanAdd(int beginTime, ref int duration)
        {
            int next = Audios.Where(a => a.ClipData.BeginTime > beginTime).Select(a => a.ClipData.BeginTime).DefaultIfEmpty(int.MaxValue).Min();
            duration = (int)Math.Min(duration, (long)next - beginTime);
            return beginTime >= 0 && duration >= TimeConverter.GetMinFPS();
        }

        /// <summary>
        /// Clamps a trim: In stays within the source (played at the clip's speed), the clip within the
        /// timeline and at least the minimum length. Clips it grows over are trimmed or deleted (FindTrimDeleteClipByTrim).
        /// </summary>
        public bool CanTrim(AddClipContent clip, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            int inPoint = int.Parse(clip.In), outPoint = int.Parse(clip.Out), length = Length(clip), min = TimeConverter.GetMinFPS();
            newLeftChanged = Math.Max(leftChanged, Math.Max(-inPoint, -clip.BeginTime));
            newRightChanged = Math.Min(rightChanged, TimeConverter.GetOut(ClipHelper.GetSpeedPropertyLength(clip, 0, true)) - outPoint);
            if (length - newLeftChanged + newRightChanged < min)
            {
                if (newLeftChanged > 0)
                    newLeftChanged = length + newRightChanged - min;
                else
                    newRightChanged = min - length + newLeftChanged;
            }
            return true;
        }

        public bool CheckUseSpeed(AudioClipContent audio, double speed) => speed >= MinSpeed && speed <= MaxSpeed;

        public List<AudioClipContent> GetAllAudios() => Audios.OrderBy(a => a.ClipData.BeginTime).ToList();

        /// <summary>The first free frame from beginTime on.</summary>
        public int GetAudioAddStartTime(int beginTime)
        {
            AudioClipContent under;
            while ((under = Audios.FirstOrDefault(a => a.ClipData.BeginTime <= beginTime && a.ClipData.EndTime >= beginTime)) != null)
                beginTime = under.ClipData.EndTime + 1;
            return beginTime;
        }

        public int GetIndexByStartTime(int startTime) => Audios.Count(a => a.ClipData.BeginTime < startTime);

        public bool GetIsReverse(string resource) => resource.GetIsReverse();

        public double GetSpeedValue(string resource) => resource.GetSpeed();

        /// <summary>A clip added at startTime cuts the clip it lands in there (Out), or replaces one starting there (Delete).</summary>
        public List<AudioOperEntity> FindTrimDeleteAudioByAddAudio(int startTime) =>
            Audios.Where(a => a.ClipData.BeginTime <= startTime && a.ClipData.EndTime >= startTime).Select(a => new AudioOperEntity
            {
                Action = a.ClipData.BeginTime == startTime ? AudioOperAction.Delete : AudioOperAction.Out,
                Change = startTime - 1 - a.ClipData.EndTime,
                ClipContent = a
            }).ToList();

        public List<AudioOperEntity> FindTrimDeleteClipByMove(AudioClipContent audio, List<AudioClipContent> audios) =>
            FindCovered(audio, audio.ClipData.BeginTime, audio.ClipData.EndTime, audios, AudioOperAction.TrimLeft, AudioOperAction.TrimRight);

        public List<AudioOperEntity> FindTrimDeleteClipByMove(AudioClipContent audio, int beginTime, int endTime) =>
            FindCovered(audio, beginTime, endTime, Audios, AudioOperAction.In, AudioOperAction.Out);

        public List<AudioOperEntity> FindTrimDeleteClipByTrim(AudioClipContent audio, int leftChanged, int rightChanged) =>
            FindCovered(audio, audio.ClipData.BeginTime + leftChanged, audio.ClipData.EndTime + rightChanged, Audios, AudioOperAction.TrimLeft, AudioOperAction.TrimRight);

        /// <summary>
        /// The other clips that the range begin..end covers: wholly covered ones are deleted, one it
        /// covers the end of loses that end (a negative right change), one it covers the start of
        /// loses that start (a positive left change).
        /// </summary>
        private static List<AudioOperEntity> FindCovered(AudioClipContent audio, int begin, int end, IEnumerable<AudioClipContent> audios, AudioOperAction left, AudioOperAction right) =>
            audios.Where(a => a.ClipData.ID != audio.ClipData.ID && a.ClipData.BeginTime <= end && a.ClipData.EndTime >= begin).Select(a =>
            {
                AddClipContent c = a.ClipData;
                if (c.BeginTime >= begin && c.EndTime <= end)
                    return new AudioOperEntity { Action = AudioOperAction.Delete, ClipContent = a };
                return c.BeginTime < begin
                    ? new AudioOperEntity { Action = right, Change = begin - 1 - c.EndTime, ClipContent = a }
                    : new AudioOperEntity { Action = left, Change = end + 1 - c.BeginTime, ClipContent = a };
            }).ToList();

        /// <summary>
        /// The texts and animations to cut or delete when the audio clip is to end at newEndTime: the
        /// timeline then ends with the last of the media (placeholder aside) and the audio clips.
        /// </summary>
        public static List<TextAnimationEntity> FindTextAnimationsPast(AudioClipContent audio, int newEndTime) =>
            TextAnimationLogic.FitInto(TrackUtil.Timeline._videos.Where(c => !c.PlaceholderMedia).Select(c => c.EndTime)
                .Concat(Audios.Where(a => a.ClipData.ID != audio.ClipData.ID).Select(a => a.ClipData.EndTime))
                .Concat(new[] { newEndTime }).Max() + 1);

        private static int Length(AddClipContent clip) => TimeConverter.GetFPSLength(int.Parse(clip.Out) - int.Parse(clip.In));

        /// <summary>Brings the clip's derived fields up to date and tells the engine of it.</summary>
        private static CommandModel Command(string name, AudioClipContent audio)
        {
            AddClipContent clip = audio.ClipData;
            clip.EndTime = clip.BeginTime + int.Parse(clip.Out) - int.Parse(clip.In);
            clip.BlankLength = clip.BeginTime.ToString();
            clip.Duration = Length(clip);
            clip.MltService = clip.Resource.GetSpeed() == 1 && !clip.Resource.GetIsReverse() ? "avformat" : "timewarp";
            List<AudioClipContent> sorted = Audios.OrderBy(a => a.ClipData.BeginTime).ToList();
            sorted.ForEach(a => a.ClipData.Index = sorted.IndexOf(a));
            return ClipHelper.Command(name, new { Clip = ClipHelper.Describe(clip), audio.Effects });
        }

        public void Dispose()
        {
        }
    }
}
