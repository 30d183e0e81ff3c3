using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Clip
{
    /// <summary>
    /// Clips of a professional timeline: adding, splitting, deleting, pasting, and the checks before a move or speed change.
    /// Clips of locked tracks are left alone. A change of the main track lays its clips end to end again (Ripple).
    /// </summary>
    public partial class ClipLogic : TrackLogic
    {
        public ClipLogic()
        {
        }

        public ClipLogic(ProTimeline timeline) : base(timeline)
        {
        }

        public static ProTrackType TrackTypeOf(MaterialModel material)
        {
            switch (material._Type)
            {
                case MaterialType.Music: case MaterialType.PCM: return ProTrackType.Audio;
                case MaterialType.Text: case MaterialType.BubbleText: return ProTrackType.Text;
                case MaterialType.Animation: case MaterialType.Expression: case MaterialType.element: return ProTrackType.Animation;
                case MaterialType.Motion: return ProTrackType.Motion;
                case MaterialType.Filter: case MaterialType.VisualFilter: return ProTrackType.Filter;
                case MaterialType.VisualEffect: return ProTrackType.Effect;
                default: return ProTrackType.Media;
            }
        }

        /// <summary>A clip of the whole material at normal speed, not on a track yet.</summary>
        public static AddClipContent NewClip(MaterialModel material)
        {
            int length = material.FpsLength > 0 ? material.FpsLength : MediaLogic.PictureFrames;
            return new AddClipContent
            {
                ID = Guid.NewGuid().ToString("N"), Type = material.Category, RawModel = material, Resource = material.SourceFileAddress ?? material.FileName,
                MltService = "avformat", In = "0", Out = (length - 1).ToString(), Duration = length, SourceDuration = length, EffectIds = new List<AddFilterContent>()
            };
        }

        public static int Length(AddClipContent clip) => int.Parse(clip.Out) - int.Parse(clip.In) + 1;

        /// <summary>Adds the materials one after another from the time: on the track given (if it takes them), else media on the main track and the others where they fit.</summary>
        public void Add(IEnumerable<MaterialModel> materials, string trackId, int time)
        {
            foreach (MaterialModel material in materials)
            {
                AddClipContent clip = NewClip(material);
                ProTrack track = Target(FindTrack(trackId), TrackTypeOf(material), time, Length(clip));
                if (track != null && Place(track, clip, time))
                    time = clip.EndTime + 1;
            }
        }

        /// <summary>Copies of the clips with their spacing, the first at the time, each on its own track if it has room there, else on another of its type.</summary>
        public void Paste(IEnumerable<AddClipContent> clips, int time)
        {
            List<AddClipContent> copies = clips.Where(c => c != null).OrderBy(c => c.BeginTime).ToList();
            int first = copies.Select(c => c.BeginTime).DefaultIfEmpty(0).First();
            foreach (AddClipContent clip in copies)
            {
                AddClipContent copy = Clone(clip);
                copy.ID = Guid.NewGuid().ToString("N");
                int at = time + clip.BeginTime - first;
                ProTrack own = FindTrack(clip.TrackID);
                ProTrack track = Target(own, own?.Type ?? (clip.RawModel == null ? ProTrackType.Media : TrackTypeOf(clip.RawModel)), at, Length(copy));
                if (track != null)
                    Place(track, copy, at);
            }
        }

        /// <summary>
        /// Splits at the time the clips (all clips of unlocked tracks when none are named) that it falls in after their first frame:
        /// the clip keeps the part before, a new clip the rest.
        /// </summary>
        public void Split(IEnumerable<string> ids, int time)
        {
            List<AddClipContent> clips = ids?.Any() == true ? ids.Select(FindClip).Where(c => c != null).ToList() : Tracks.SelectMany(t => t.Clips).ToList();
            foreach (AddClipContent clip in clips.Where(c => c.BeginTime < time && time <= c.EndTime))
            {
                ProTrack track = FindTrackOfClip(clip.ID);
                if (track.IsLocked)
                    continue;
                AddClipContent rest = Clone(clip);
                rest.ID = Guid.NewGuid().ToString("N");
                int cut = int.Parse(clip.In) + time - clip.BeginTime;
                SetRange(clip, int.Parse(clip.In), cut - 1);
                SetRange(rest, cut, int.Parse(rest.Out));
                rest.BeginTime = time;
                track.Clips.Insert(track.Clips.IndexOf(clip) + 1, rest);
                Layout(track);
            }
        }

        /// <summary>Deletes the clips of unlocked tracks; the main track closes up.</summary>
        public void Delete(IEnumerable<string> ids)
        {
            foreach (string id in ids)
            {
                ProTrack track = FindTrackOfClip(id);
                if (track == null || track.IsLocked)
                    continue;
                if (track.IsMain)
                    Ripple(track, () => track.Clips.RemoveAll(c => c.ID == id));
                else
                    track.Clips.RemoveAll(c => c.ID == id);
                Layout(track);
            }
        }

        /// <summary>The split button is for a track (by number, "Track" + number) that is not locked and has clips.</summary>
        public bool CanSplit(int trackNumber)
        {
            ProTrack track = FindTrack(TrackOper.TrackUtil.GetTextTrackID(trackNumber));
            return track != null && !track.IsLocked && track.Clips.Count > 0;
        }

        /// <summary>
        /// A video or audio clip of an unlocked track can take a new speed that leaves it a frame (the simple track's rule,
        /// MediaLogic.CheckCanSetSpeed); off the main track its new length must also fit before the next clip.
        /// </summary>
        public bool CanSpeed(string id, string trackId, double speed)
        {
            ProTrack track = FindTrack(trackId);
            AddClipContent clip = track?.Clips.Find(c => c.ID == id);
            if (clip?.RawModel == null || track.IsLocked || (track.Type != ProTrackType.Media && track.Type != ProTrackType.Audio))
                return false;
            var media = new MediaLogic();
            int srcLength = ClipHelper.GetSpeedPropertyLength(clip, 0), destLength = ClipHelper.GetSpeedPropertyLength(clip, speed);
            bool reverse = clip.Resource.GetIsReverse();
            if (!media.CheckCanSetSpeed(clip, speed, srcLength, destLength, reverse))
                return false;
            Tuple<int, int, int, int, string, string> range = media.CalcMediaSpeedAndReverse(clip, speed, srcLength, destLength, reverse);
            return track.IsMain || IsFree(track, clip.BeginTime, clip.BeginTime + range.Item2 - range.Item1, clip.ID);
        }

        /// <summary>
        /// A clip of the (unlocked) main track may go to an attached media track that is not locked and free where it would lie,
        /// or to a new track (no such track yet) while media tracks can be added.
        /// </summary>
        public bool CanMoveMainClipToTrack(string id, int time, string desTrackId)
        {
            ProTrack main = FindTrack(MainTrackID);
            AddClipContent clip = main?.Clips.Find(c => c.ID == id);
            if (clip == null || main.IsLocked || time < 0)
                return false;
            ProTrack dest = FindTrack(desTrackId);
            if (dest == null)
                return CanAddTrack(ProTrackType.Media);
            return !dest.IsMain && !dest.IsLocked && dest.Type == ProTrackType.Media && IsFree(dest, time, time + Length(clip) - 1, id);
        }

        public static bool IsFree(ProTrack track, int begin, int end, string exceptId) =>
            !track.Clips.Any(c => c.ID != exceptId && c.BeginTime <= end && begin <= c.EndTime);

        /// <summary>The track a clip of the type goes to at the time: the one given if unlocked and of the type, the main track for media, else an attached track of the type with room there, else a new one.</summary>
        private ProTrack Target(ProTrack given, ProTrackType type, int time, int length)
        {
            if (given != null && !given.IsLocked && given.Type == type && (given.IsMain || IsFree(given, time, time + length - 1, null)))
                return given;
            ProTrack main = FindTrack(MainTrackID);
            if (type == ProTrackType.Media && (main == null || !main.IsLocked) && (given == null || given.IsMain))
                return main ?? AddTrack(ProTrackType.Media);
            return Tracks.Find(t => !t.IsMain && !t.IsLocked && t.Type == type && IsFree(t, time, time + length - 1, null)) ?? AddTrack(type);
        }

        /// <summary>Puts the clip on the track: on the main track after the clip the time falls in, elsewhere at the time if the track is free there.</summary>
        private bool Place(ProTrack track, AddClipContent clip, int time)
        {
            time = Math.Max(0, time);
            if (track.IsMain)
            {
                Ripple(track, () => track.Clips.Insert(track.Clips.Count(c => c.BeginTime < time), clip));
            }
            else
            {
                if (!IsFree(track, time, time + Length(clip) - 1, null))
                    return false;
                clip.BeginTime = time;
                track.Clips.Add(clip);
            }
            Layout(track);
            return true;
        }

        /// <summary>
        /// Changes the main track and lays it out again. With SliceRelational the unlocked attached tracks' clips from the first
        /// frame that changed shift as the main track's length did (not before that frame, and pushed right past a clip they would
        /// overlap); a clip just moved off the main track stays where it was put.
        /// </summary>
        private void Ripple(ProTrack main, Action change)
        {
            var old = main.Clips.Select(c => new { c.ID, c.BeginTime, c.EndTime }).ToList();
            int oldEnd = old.Select(c => c.EndTime + 1).DefaultIfEmpty(0).Last();
            change();
            Layout(main);
            int i = 0;
            while (i < old.Count && i < main.Clips.Count && old[i].ID == main.Clips[i].ID && old[i].EndTime == main.Clips[i].EndTime)
                i++;
            int from = i < old.Count ? old[i].BeginTime : oldEnd;
            int delta = main.Clips.Select(c => c.EndTime + 1).DefaultIfEmpty(0).Last() - oldEnd;
            if (!SliceRelational || delta == 0)
                return;
            foreach (ProTrack track in Tracks.Where(t => !t.IsMain && !t.IsLocked))
            {
                int end = -1;
                foreach (AddClipContent clip in track.Clips.OrderBy(c => c.BeginTime))
                {
                    if (old.All(o => o.ID != clip.ID))
                    {
                        clip.BeginTime = Math.Max(end + 1, clip.BeginTime >= from ? Math.Max(from, clip.BeginTime + delta) : clip.BeginTime);
                        clip.EndTime = clip.BeginTime + Length(clip) - 1;
                    }
                    end = clip.EndTime;
                }
                Layout(track);
            }
        }

        /// <summary>Puts the clips in time order: Index, TrackID, Duration and EndTime follow; the main track's lie end to end from frame 0.</summary>
        private static void Layout(ProTrack track)
        {
            if (!track.IsMain)
                track.Clips.Sort((a, b) => a.BeginTime.CompareTo(b.BeginTime));
            int time = 0;
            for (int i = 0; i < track.Clips.Count; i++)
            {
                AddClipContent clip = track.Clips[i];
                clip.Index = i;
                clip.TrackID = track.ID;
                clip.Duration = Length(clip);
                clip.BeginTime = track.IsMain ? time : clip.BeginTime;
                clip.EndTime = clip.BeginTime + clip.Duration - 1;
                time = clip.EndTime + 1;
            }
        }

        internal static void SetRange(AddClipContent clip, int inFrame, int outFrame)
        {
            clip.In = inFrame.ToString();
            clip.Out = outFrame.ToString();
            MediaLogic.SetSource(clip, clip.Resource.GetSpeed());
        }

        private static AddClipContent Clone(AddClipContent clip) => JsonConvert.DeserializeObject<AddClipContent>(JsonConvert.SerializeObject(clip));
    }
}
