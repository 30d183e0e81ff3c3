using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Text;

namespace SelneTro.ProjectService.TrackOper.Logic.Track
{
    /// <summary>What a change elsewhere does to a text animation: it takes the entity's BeginTime/EndTime, or it is deleted.
    /// The callers name each of the two in several spellings.</summary>
    public enum TextAnimationAction
    {
        Update,
        Delete,
        UpdateTime = Update,
        UpdateBeginEndTime = Update,
        Modify = Update,
        Trim = Update,
        trim = Update,
        TrimClip = Update,
        ToUpdate = Update,
        delete = Delete,
        DeleteClip = Delete,
        Remove = Delete,
        ToDelete = Delete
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

        /// <summary>The last frame of the media clips (the placeholder aside), -1 when there are none: a clip appended to the main track begins one frame later.</summary>
        public int GetMaxTimeWhitoutPlaceholder() => Media().Select(c => c.EndTime).DefaultIfEmpty(-1).Max();
        public bool CanAddTrack() => Tracks.Count < MaxTrackCount;

        /// <summary>True when a track without clips is there to delete.</summary>
        public bool CanDeleteTrack() => Tracks.Any(t => t.Segments == null || t.Segments.Count == 0);

        /// <summary>A text or animation fits at startTime when no clip of the track lies there; it is shortened to end before the next one.</summary>
        public bool CanAddTextAnimation(int startTime, int duration, int trackLevel, out int changeDuration)
        {
            List<AddClipContent> clips = Segments(TrackUtil.GetTextTrackID(trackLevel)).ToList();
            int next = clips.Where(c => c.BeginTime > startTime).Select(c => c.BeginTime).DefaultIfEmpty(int.MaxValue).Min();
            changeDuration = (int)Math.Min(duration, (long)next - startTime);
            return startTime >= 0 && changeDuration >= TimeConverter.GetMinFPS() && !clips.Any(c => c.BeginTime <= startTime && startTime <= c.EndTime);
        }

        /// <summary>Clamps a trim of a media clip to its source of length frames at its speed (a picture has no end) and to the shortest clip; false when nothing is left to change.</summary>
        public bool CanTrim(AddClipContent clip, int length, int leftChange, int rightChange, out int leftOffset, out int rightOffset)
        {
            int inPoint = int.Parse(clip.In), outPoint = int.Parse(clip.Out);
            int newIn = Math.Max(0, inPoint + leftChange), newOut = outPoint + rightChange;
            if (clip.RawModel.Category != MediaType.Pictures)
                newOut = Math.Min(length - 1, newOut);
            leftOffset = newIn - inPoint;
            rightOffset = newOut - outPoint;
            if (newOut - newIn + 1 < TimeConverter.GetMinFPS())
                leftOffset = rightOffset = 0;
            return leftOffset != 0 || rightOffset != 0;
        }

        public bool CanTrimOfTextAndElement(AddClipContent clip, int leftChange, int rightChange, out int newLeftChange, out int newRightChange) =>
            TextAnimationLogic.CanTrim(clip, leftChange, rightChange, GetMaxTime(), out newLeftChange, out newRightChange);

        /// <summary>Transitions name their clips by ID; Index_A/Index_B follow those clips' indexes.</summary>
        public void UpdateTransitionRelationIndex()
        {
            OperationLog timeline = TrackUtil.Timeline;
            foreach (AddTransitionContent t in timeline._transitions)
            {
                AddClipContent a = timeline._videos.Find(c => c.ID == t.ClipAID), b = timeline._videos.Find(c => c.ID == t.ClipBID);
                t.Index_A = a?.Index ?? t.Index_A;
                t.Index_B = b?.Index ?? t.Index_B;
            }
        }

        /// <summary>The clips of the track that lie within duration frames from startTime.</summary>
        public List<AddClipContent> FindTextAnimations(int startTime, int duration, string trackId) =>
            Segments(trackId).Where(c => c.BeginTime < startTime + duration && c.EndTime >= startTime).ToList();

        public List<TextAnimationEntity> FindTrimAndDeleteClipByAdd(int startTime, int duration, string trackId, bool isTextAttribute) =>
            TextAnimationLogic.FindCovered(startTime, startTime + duration - 1, trackId);

        public List<TextAnimationEntity> FindTrimAndDeleteClipByMove(AddClipContent clip, int destTime, string destTrackId) =>
            TextAnimationLogic.FindTrimAndDeleteByMove(clip, destTime, destTrackId);

        /// <summary>The media clip takes the length its speed change gives (MediaLogic.CalcMediaSpeedAndReverse); texts over it stretch or shrink with it.</summary>
        public List<TextAnimationEntity> FindTrimAndDeleteClipByMediaSpeed(AddClipContent clip, double speed, int srcLength, int destLength, bool reverse)
        {
            Tuple<int, int, int, int, string, string> dest;
            using (var media = new MediaLogic())
                dest = media.CalcMediaSpeedAndReverse(clip, speed, srcLength, destLength, reverse);
            return Follow(c => c.ID == clip.ID ? dest.Item2 - dest.Item1 + 1 : Length(c), Scale);
        }

        public List<TextAnimationEntity> FindTextAnimationByAudioSpeed(AudioClipContent audio, double speed, int speedLength) =>
            AudioLogic.FindTextAnimationsPast(audio, audio.ClipData.BeginTime + speedLength - 1);

        /// <summary>Texts over deleted media lose those frames (deleted when none are left), the rest close up with the main track;
        /// with audio deleted too, texts past what is left of media and audio are cut there.</summary>
        public List<TextAnimationEntity> FindTextAnimationByDeleteMediaAudio(List<AddClipContent> medias, List<AudioClipContent> audios)
        {
            var gone = new HashSet<string>((medias ?? new List<AddClipContent>()).Select(m => m.ID));
            var goneAudio = new HashSet<string>((audios ?? new List<AudioClipContent>()).Select(a => a.ClipData.ID));
            return Follow(c => gone.Contains(c.ID) ? 0 : Length(c), (c, x, length) => gone.Contains(c.ID) ? 0 : x, goneAudio.Count == 0 ? null : goneAudio);
        }

        /// <summary>Media inserted at mediaBeginTime pushes the texts that begin there or later back by its duration; added audio moves nothing.</summary>
        public List<TextAnimationEntity> FindTextAnimationByMediaAudioAdd(int? mediaBeginTime, int? mediaDuration, int? audioBeginTime, int? audioEndTime) =>
            Segments().Where(s => mediaBeginTime.HasValue && mediaDuration > 0 && s.BeginTime >= mediaBeginTime)
                .Select(s => Change(s, s.BeginTime + mediaDuration.Value, s.EndTime + mediaDuration.Value)).ToList();

        public List<TextAnimationEntity> FindTextAnimationByMoveAudio(AudioClipContent audio, int beginTime, int endTime) =>
            AudioLogic.FindTextAnimationsPast(audio, endTime);

        /// <summary>Only a right edge moved in (influence = right - left change) can bring the timeline's end in.</summary>
        public List<TextAnimationEntity> FindTextAnimationByTrimAudio(AudioClipContent audio, int influence) =>
            AudioLogic.FindTextAnimationsPast(audio, audio.ClipData.EndTime + influence);

        /// <summary>
        /// The pictures (all, or the one of clipId) are to show duration frames besides the transitions overlapping them
        /// (PicBscEffectCommand.Duration); texts over them stretch or shrink with them and texts after them follow.
        /// </summary>
        public List<TextAnimationEntity> FindTextAnimationChangeByMediaApplyAll(string clipId, int duration, out int totalChangeDuration)
        {
            var lengths = new Dictionary<string, int>();
            using (var media = new MediaLogic())
            {
                foreach (AddClipContent p in media.FindAllPicClip().Where(c => clipId == null || c.ID == clipId))
                {
                    int front = 0, back = 0;
                    media.GetUpNextTransitionInOut(p, ref front, ref back);
                    lengths[p.ID] = Math.Max(TimeConverter.GetMinFPS(), duration + front + back);
                }
            }
            totalChangeDuration = Media().Where(c => lengths.ContainsKey(c.ID)).Sum(c => lengths[c.ID] - Length(c));
            return Follow(c => lengths.TryGetValue(c.ID, out int length) ? length : Length(c), Scale);
        }

        /// <summary>Texts starting over a media clip move with it to its new place; one that lands on a text of its track is deleted.</summary>
        public List<TextAnimationEntity> FindTextAnimationChangeByMoveMedia(int srcIndex, int toIndex)
        {
            List<AddClipContent> clips = Media(), order = Media();
            AddClipContent moved = clips.Find(c => c.Index == srcIndex);
            var stay = new List<TextAnimationEntity>();
            var moves = new List<TextAnimationEntity>();
            if (moved == null)
                return moves;
            order.Remove(moved);
            order.Insert(Math.Max(0, Math.Min(toIndex, order.Count)), moved);
            var shift = new Dictionary<AddClipContent, int>();
            int time = 0;
            order.ForEach(c => { shift[c] = time - c.BeginTime; time += Length(c); });
            foreach (AddClipContent s in Segments())
            {
                AddClipContent over = clips.Find(c => c.BeginTime <= s.BeginTime && s.BeginTime <= c.EndTime);
                int delta = over == null ? 0 : shift[over];
                (delta == 0 ? stay : moves).Add(Change(s, s.BeginTime + delta, s.EndTime + delta));
            }
            foreach (TextAnimationEntity e in moves.OrderBy(e => e.BeginTime))
            {
                if (stay.Any(k => k.ClipContent.TrackID == e.ClipContent.TrackID && k.BeginTime <= e.EndTime && e.BeginTime <= k.EndTime))
                    e.Action = TextAnimationAction.Delete;
                else
                    stay.Add(e);
            }
            return moves;
        }

        /// <summary>In moves by trimLeft and Out by trimRight: texts over the frames cut off lose them (deleted when none are left), the rest follow.</summary>
        public List<TextAnimationEntity> FindTextAnimationChangeByTrimMedia(AddClipContent clip, int trimLeft, int trimRight) =>
            Follow(c => c.ID == clip.ID ? Length(c) - trimLeft + trimRight : Length(c),
                (c, x, length) => c.ID == clip.ID ? Math.Min(Math.Max(x - trimLeft, 0), length) : x);

        private static List<AddClipContent> Media() => TrackUtil.Timeline._videos.Where(c => !c.PlaceholderMedia).OrderBy(c => c.Index).ToList();

        private static IEnumerable<AddClipContent> Segments(string trackId = null) =>
            Tracks.Where(t => trackId == null || TrackUtil.GetTextTrackID(t.Level) == trackId).SelectMany(t => t.Segments ?? new List<AddClipContent>());

        private static int Length(AddClipContent clip) => clip.EndTime - clip.BeginTime + 1;

        /// <summary>A place x (0..old length) in a clip scaled to its new length.</summary>
        private static int Scale(AddClipContent clip, int x, int length) => (int)((long)x * length / Length(clip));

        private static TextAnimationEntity Change(AddClipContent clip, int begin, int end) => new TextAnimationEntity
        {
            Action = end - begin + 1 < TimeConverter.GetMinFPS() ? TextAnimationAction.Delete : TextAnimationAction.Update,
            ClipContent = clip,
            BeginTime = begin,
            EndTime = end
        };

        /// <summary>
        /// What the main track's clips taking new lengths does to the texts and animations: each follows the frames it lies over.
        /// A place x frames into a media clip goes to map(clip, x, new length) frames into it (0..new length; a deleted clip has
        /// length 0); places past the media move with their end. Texts left without frames are deleted. Without the audios of
        /// audiosGone the timeline ends with the last media or audio clip left, and texts past it are cut there.
        /// </summary>
        private static List<TextAnimationEntity> Follow(Func<AddClipContent, int> newLength, Func<AddClipContent, int, int, int> map, HashSet<string> audiosGone = null)
        {
            List<AddClipContent> clips = Media();
            var begins = new Dictionary<AddClipContent, int>();
            int time = 0;
            clips.ForEach(c => { begins[c] = time; time += newLength(c); });
            int shift = time - clips.Select(c => c.EndTime + 1).DefaultIfEmpty(0).Max();
            Func<int, int> place = x =>
            {
                AddClipContent c = clips.Find(m => m.BeginTime <= x && x <= m.EndTime);
                return c == null ? x + shift : begins[c] + map(c, x - c.BeginTime, newLength(c));
            };
            int end = audiosGone == null ? int.MaxValue : TrackUtil.Timeline._Audios.Where(a => !audiosGone.Contains(a.ClipData.ID))
                .Select(a => a.ClipData.EndTime + 1).Concat(new[] { time }).Max();
            return Segments().Select(s => Change(s, place(s.BeginTime), Math.Min(place(s.EndTime + 1), end) - 1))
                .Where(e => e.Action == TextAnimationAction.Delete || e.BeginTime != e.ClipContent.BeginTime || e.EndTime != e.ClipContent.EndTime).ToList();
        }

        public void Dispose()
        {
        }
    }
}
