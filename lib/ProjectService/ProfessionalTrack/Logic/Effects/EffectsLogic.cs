using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Clip;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper.Logic.Filter;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Effects
{
    /// <summary>Keyframes, clip animations, filters and effects of the clips of a professional timeline; clips of locked tracks are left alone.</summary>
    public class EffectsLogic : ClipLogic
    {
        public EffectsLogic(ProTimeline timeline) : base(timeline)
        {
        }

        /// <summary>Position and size of a clip: with keyframes, the keyframe at the frame; else its own (Resize).</summary>
        public void SetLocationScale(string id, int frame, ResizeEditPropertiesModel value)
        {
            if (Editable(id)?.KeyFrames != null)
                SetKeyFrame(id, frame, value);
            else if (value != null)
                SetResize(id, value);
        }

        /// <summary>The keyframe of position and size at the timeline's frame, which must fall in the clip; none takes it off.</summary>
        public void SetKeyFrame(string id, int frame, ResizeEditPropertiesModel value)
        {
            AddClipContent clip = Editable(id);
            if (clip == null || frame < clip.BeginTime || frame > clip.EndTime)
                return;
            int key = int.Parse(clip.In) + frame - clip.BeginTime;
            SortedDictionary<int, ResizeEditPropertiesModel> frames = clip.KeyFrames ?? new SortedDictionary<int, ResizeEditPropertiesModel>();
            if (value == null)
                frames.Remove(key);
            else
                frames[key] = Copy(value);
            clip.KeyFrames = frames.Count > 0 ? frames : null;
        }

        /// <summary>Takes the filter of the material old off the clip and puts that of material on, one per material type (FilterLogic).</summary>
        public void SetFilter(string id, MaterialModel old, MaterialModel material)
        {
            AddClipContent clip = Editable(id);
            if (clip == null)
                return;
            clip.EffectIds = clip.EffectIds ?? new List<AddFilterContent>();
            using (var filters = new FilterLogic())
            {
                if (old != null)
                    filters.DeleteEffect(clip, old._Type);
                if (material != null)
                {
                    filters.DeleteEffect(clip, material._Type);
                    filters.AddByMaterial(clip, material);
                }
            }
        }

        /// <summary>A filter or effect material on the media clips named (none named: on every media clip).</summary>
        public void ApplyFilter(MaterialModel material, IEnumerable<string> ids)
        {
            ProTrackType? type = material == null ? (ProTrackType?)null : TrackTypeOf(material);
            if (type != ProTrackType.Filter && type != ProTrackType.Effect)
                return;
            foreach (string id in (ids ?? Tracks.SelectMany(t => t.Clips).Select(c => c.ID)).ToList())
                if (FindTrackOfClip(id)?.Type == ProTrackType.Media)
                    SetFilter(id, null, material);
        }

        private AddClipContent Editable(string id) => Editable(id, null)?.Clips.Find(c => c.ID == id);
    }

    /// <summary>
    /// Transitions between neighbouring clips of a track (ProTrack.Transitions), by the simple track's rules (TransitionLogic):
    /// one of Duration seconds overlaps In frames of clip A's tail and Out frames of clip B's head; it is made only where both
    /// clips are that long, and kept only while B follows A without a gap. Locked tracks are left alone.
    /// </summary>
    public class TransitionsLogic : TrackLogic
    {
        public TransitionsLogic(ProTimeline timeline) : base(timeline)
        {
        }

        /// <summary>The material as transition after each clip named (none named: between all clips of the main track): a pair with one takes the material, another gets an Overlap of 1 s.</summary>
        public void Apply(MaterialModel material, IEnumerable<string> clipIds)
        {
            if (material?._Type != MaterialType.Transition)
                return;
            foreach (string id in (clipIds ?? FindTrack(MainTrackID)?.Clips.Select(c => c.ID) ?? new string[0]).ToList())
            {
                ProTrack track = FindTrackOfClip(id);
                AddClipContent a = track?.Clips.Find(c => c.ID == id), b = Next(track, a);
                if (b == null || track.IsLocked || a.RawModel?.IsNotFound == true || b.RawModel?.IsNotFound == true)
                    continue;
                AddTransitionContent transition = track.Transitions.Find(t => t.ClipAID == id);
                if (transition != null)
                    transition.RawModel = material;
                else if (Place(transition = new AddTransitionContent { ID = Guid.NewGuid().ToString("N"), RawModel = material, TransitionType = TransitionType.Overlap, TrackType = TransitionCategory.Video }, a, b, 1))
                    track.Transitions.Add(transition);
            }
        }

        /// <summary>Moves the transition to the pair after its track's clip at the index, where that pair has none and is long enough for it.</summary>
        public void Move(string id, int toIndex)
        {
            ProTrack track = Tracks.Find(t => !t.IsLocked && t.Transitions.Any(x => x.ID == id));
            AddClipContent a = track?.Clips.ElementAtOrDefault(toIndex);
            AddTransitionContent transition = track?.Transitions.Find(t => t.ID == id);
            if (a != null && track.Transitions.All(t => t.ClipAID != a.ID))
                Place(transition, a, Next(track, a), transition.Duration);
        }

        /// <summary>Gives the transition (all: every transition of its track) the duration and type, where its clips are that long.</summary>
        public void Edit(string id, double duration, TransitionType type, bool all)
        {
            ProTrack track = Tracks.Find(t => !t.IsLocked && t.Transitions.Any(x => x.ID == id));
            foreach (AddTransitionContent transition in track?.Transitions.Where(t => all || t.ID == id) ?? new AddTransitionContent[0])
            {
                AddClipContent a = track.Clips.Find(c => c.ID == transition.ClipAID);
                if (Place(transition, a, Next(track, a), duration))
                    transition.TransitionType = type;
            }
        }

        /// <summary>After a change of the clips: a transition stays only while its clips are neighbours, with its indexes renewed and its overlap no longer than either clip (as TransitionLogic.UpdateAllVideoTransition).</summary>
        public static void Update(ProTimeline timeline)
        {
            foreach (ProTrack track in timeline.Tracks)
                track.Transitions?.RemoveAll(t =>
                {
                    AddClipContent a = track.Clips.Find(c => c.ID == t.ClipAID), b = Next(track, a);
                    if (b == null || b.ID != t.ClipBID || a.PlaceholderMedia || b.PlaceholderMedia)
                        return true;
                    Fit(t, a, b, Math.Min(TransitionLogic.Frames(t.Duration), Math.Min(a.Duration, b.Duration)));
                    return false;
                });
        }

        private static AddClipContent Next(ProTrack track, AddClipContent a) => a == null ? null : track.Clips.Find(c => c.BeginTime == a.EndTime + 1);

        private static bool Place(AddTransitionContent transition, AddClipContent a, AddClipContent b, double duration)
        {
            int frames = TransitionLogic.Frames(duration);
            if (b == null || frames <= 0 || a.Duration < frames || b.Duration < frames)
                return false;
            transition.Duration = duration;
            Fit(transition, a, b, frames);
            return true;
        }

        private static void Fit(AddTransitionContent transition, AddClipContent a, AddClipContent b, int frames)
        {
            transition.ClipAID = a.ID;
            transition.ClipBID = b.ID;
            transition.Index_A = a.Index;
            transition.Index_B = b.Index;
            transition.In = (frames / 2).ToString();
            transition.Out = (frames - frames / 2).ToString();
        }
    }
}
