using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Crop;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Clip
{
    /// <summary>
    /// Edits of a clip: trim, move, speed and reverse, sound, position and size, flip, colour, crop and text, with the simple
    /// track's arithmetic (MediaLogic, AudioLogic). A clip that isn't on the timeline (or on the track named), or lies on a
    /// locked track, is left as it is.
    /// </summary>
    public partial class ClipLogic
    {
        private const string TextFilter = "Text";

        /// <summary>
        /// Moves the clip's left edge by left and its right edge by right frames: a video or audio clip within its source, a still
        /// (picture, text, ...) to any length; off the main track not over its neighbours. The fades fit the new length.
        /// </summary>
        public void Trim(string id, string trackId, int left, int right)
        {
            ProTrack track = Editable(id, trackId);
            AddClipContent clip = track?.Clips.Find(c => c.ID == id);
            if (clip == null)
                return;
            if (!track.IsMain)
            {
                left = Math.Max(left, track.Clips.Where(c => c.EndTime < clip.BeginTime).Select(c => c.EndTime + 1).DefaultIfEmpty(0).Max() - clip.BeginTime);
                right = Math.Min(right, track.Clips.Where(c => c.BeginTime > clip.EndTime).Select(c => c.BeginTime - 1).DefaultIfEmpty(int.MaxValue).Min() - clip.EndTime);
            }
            bool source = HasSource(track, clip);
            if (source ? !new MediaLogic().CanTrim(clip, left, right, out left, out right) : left == 0 && right == 0 || Length(clip) - left + right < TimeConverter.GetMinFPS())
                return;
            int inFrame = int.Parse(clip.In) + (source ? left : 0), outFrame = int.Parse(clip.Out) + right - (source ? 0 : left), begin = clip.BeginTime + left;
            Change(track, () =>
            {
                SetRange(clip, inFrame, outFrame);
                clip.BeginTime = begin;
                FitFades(clip);
            });
        }

        /// <summary>
        /// Moves the clip to the time on the track named, or on a new track of its type when there is no such track: onto the main
        /// track it goes after the clip the time falls in, onto another track only where that is free. A locked track, or one of
        /// another type, is refused.
        /// </summary>
        public void Move(string id, string trackId, int time, string destTrackId) => Try(() =>
        {
            ProTrack from = Editable(id, trackId);
            AddClipContent clip = from?.Clips.Find(c => c.ID == id);
            ProTrack to = clip == null ? null : FindTrack(destTrackId) ?? AddTrack(from.Type);
            if (to == null || to.IsLocked || to.Type != from.Type)
                return false;
            time = Math.Max(0, time);
            if (from.IsMain && to.IsMain)
            {
                Ripple(to, () =>
                {
                    to.Clips.Remove(clip);
                    to.Clips.Insert(to.Clips.Count(c => c.BeginTime < time), clip);
                });
                return true;
            }
            // A clip leaving the main track is placed before the main track closes up, on the layout CanMoveMainClipToTrack judged.
            if (from.IsMain && !Place(to, clip, time))
                return false;
            Change(from, () => from.Clips.Remove(clip));
            return from.IsMain || Place(to, clip, time);
        });

        /// <summary>
        /// Plays a video or audio clip at the speed (0 keeps its speed), reversed or not (null keeps the direction), by the simple
        /// track's rules: the kept range scales with the speed and is mirrored when the direction changes. An audio clip's speed
        /// stays within AudioLogic's bounds; off the main track the new length must fit before the next clip.
        /// </summary>
        public void SetSpeed(string id, string trackId, double speed, bool? reverse)
        {
            ProTrack track = Editable(id, trackId);
            AddClipContent clip = track?.Clips.Find(c => c.ID == id);
            if (clip == null || !HasSource(track, clip))
                return;
            speed = speed > 0 ? speed : clip.Resource.GetSpeed();
            bool back = reverse ?? clip.Resource.GetIsReverse();
            var media = new MediaLogic();
            int srcLength = ClipHelper.GetSpeedPropertyLength(clip, 0), destLength = ClipHelper.GetSpeedPropertyLength(clip, speed);
            if (track.Type == ProTrackType.Audio && !new AudioLogic().CheckUseSpeed(null, speed) || !media.CheckCanSetSpeed(clip, speed, srcLength, destLength, back))
                return;
            Tuple<int, int, int, int, string, string> range = media.CalcMediaSpeedAndReverse(clip, speed, srcLength, destLength, back);
            if (!track.IsMain && !IsFree(track, clip.BeginTime, clip.BeginTime + range.Item2 - range.Item1, id))
                return;
            Change(track, () =>
            {
                clip.Resource = range.Item6;
                clip.MltService = range.Item5;
                SetRange(clip, range.Item1, range.Item2);
                FitFades(clip);
            });
        }

        /// <summary>Turns the clip's playing direction round (SetSpeed at its own speed).</summary>
        public void Reverse(string id, string trackId) => SetSpeed(id, trackId, 0, !(FindClip(id)?.Resource.GetIsReverse() ?? false));

        /// <summary>Volume (VolumeGain, 1 as recorded) and fades of a clip with sound; each fade lasts at most half the clip.</summary>
        public void SetAudio(string id, AudioEditPropertiesModel audio)
        {
            AddClipContent clip = Sounding(id, null);
            if (clip == null || audio == null)
                return;
            double gain = double.TryParse(audio.VolumeGain, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? Math.Max(value, 0) : 1;
            new MediaLogic().ChangeAudioProperties(clip, gain, Math.Max(audio.FadeIn, 0), Math.Max(audio.FadeOut, 0));
            FitFades(clip);
        }

        /// <summary>Mutes a clip with sound (volume 0), or gives a muted one its volume back (1); the fades stay.</summary>
        public void Mute(string id, string trackId, bool mute)
        {
            AddClipContent clip = Sounding(id, trackId);
            if (clip == null)
                return;
            ClipHelper.GetAudio(clip.EffectIds, out double gain, out int fadeIn, out int fadeOut);
            if (mute != (gain == 0))
                new MediaLogic().ChangeAudioProperties(clip, mute ? 0 : 1, fadeIn, fadeOut);
        }

        /// <summary>Position and size of the clip in the picture.</summary>
        public void SetResize(string id, ResizeEditPropertiesModel resize)
        {
            foreach (AddClipContent clip in Targets(id, false))
                clip.Resize = Copy(resize);
        }

        /// <summary>A copy of the position and size (none of none).</summary>
        protected static ResizeEditPropertiesModel Copy(ResizeEditPropertiesModel r) =>
            r == null ? null : new ResizeEditPropertiesModel { Transform_X = r.Transform_X, Transform_Y = r.Transform_Y, Scale_X = r.Scale_X, Scale_Y = r.Scale_Y };

        /// <summary>Flip and rotation of the clip (IsApplyAll: of every clip of its category on its track); a picture also takes the length Frames.</summary>
        public void SetBasic(string id, MedisBasicEditPropertiesModel basic)
        {
            foreach (AddClipContent clip in basic == null ? new List<AddClipContent>() : Targets(id, basic.IsApplyAll))
            {
                new MediaLogic().ChangeFlipRotation(Attributes(clip), basic.FlipH, basic.FlipV, basic.MediaRotation);
                if (clip.RawModel?.Category == MediaType.Pictures && basic.Frames >= 1)
                    Trim(clip.ID, null, 0, (int)basic.Frames - Length(clip));
            }
        }

        /// <summary>Brightness, contrast, saturation and (when given) the LUT of the clip (IsApplyAll: of every clip of its category on its track).</summary>
        public void SetColour(string id, MedisRotationEditPropertiesModel colour)
        {
            var media = new MediaLogic();
            foreach (AddClipContent clip in colour == null ? new List<AddClipContent>() : Targets(id, colour.IsApplyAll))
            {
                media.ChangeEffect(Attributes(clip), colour.Brightness, colour.Saturation, colour.Contrast);
                if (colour.LUTItem != null)
                    media.ChangeLutEffect(clip, colour.LUTItem.Label, colour.LUTItem.Value);
            }
        }

        /// <summary>The clip's crop (none: the crop is taken off).</summary>
        public void SetCrop(string id, CropEditModel crop)
        {
            var media = new MediaLogic();
            foreach (AddClipContent clip in Targets(id, false))
                if (crop == null)
                    media.DeleteCrop(clip);
                else
                    media.ChangeCrop(clip, crop.RatioMode, crop.Left, crop.Top, crop.Right, crop.Bottom, crop.CropMaxInfo);
        }

        /// <summary>The text (HTML) a text clip shows, kept in its "Text" filter; reset also puts it back to its own position and size.</summary>
        public void SetText(string id, TextEditPropertiesModel text, bool reset)
        {
            foreach (AddClipContent clip in text == null ? new List<AddClipContent>() : Targets(id, false))
            {
                var filter = new AddFilterContent
                {
                    Title = "text", FilterType = TextFilter, RawModel = new MaterialModel { _Type = MaterialType.Text },
                    Property = new Dictionary<string, string> { ["HtmlContent"] = text.HtmlContent, ["FullScreenHtmlContent"] = text.FullScreenHtmlContent }
                };
                int index = clip.EffectIds.FindIndex(f => f.FilterType == TextFilter);
                if (index < 0)
                    clip.EffectIds.Add(filter);
                else
                    clip.EffectIds[index] = filter;
                if (reset)
                    clip.Resize = null;
            }
        }

        /// <summary>The unlocked track of the clip (which must be the one named, if one is); null when the clip isn't on the timeline.</summary>
        protected ProTrack Editable(string id, string trackId)
        {
            ProTrack track = FindTrackOfClip(id);
            return track == null || track.IsLocked || !string.IsNullOrEmpty(trackId) && trackId != track.ID ? null : track;
        }

        private AddClipContent Sounding(string id, string trackId)
        {
            ProTrack track = Editable(id, trackId);
            AddClipContent clip = track?.Clips.Find(c => c.ID == id);
            return clip != null && HasSource(track, clip) ? Prepared(clip) : null;
        }

        /// <summary>The clip, or with all every clip of its category on its track; none when it can't be edited.</summary>
        private List<AddClipContent> Targets(string id, bool all)
        {
            ProTrack track = Editable(id, null);
            AddClipContent clip = track?.Clips.Find(c => c.ID == id);
            if (clip == null)
                return new List<AddClipContent>();
            return (all ? track.Clips.Where(c => c.RawModel?.Category == clip.RawModel?.Category) : new[] { clip }).Select(Prepared).ToList();
        }

        private static AddClipContent Prepared(AddClipContent clip)
        {
            clip.EffectIds = clip.EffectIds ?? new List<AddFilterContent>();
            return clip;
        }

        private static AddClipContent Attributes(AddClipContent clip)
        {
            clip.AttributeInfo = clip.AttributeInfo ?? new EffectAttributeModel();
            return clip;
        }

        /// <summary>A video or audio clip plays a stretch of its source; pictures, texts and the rest have no length of their own.</summary>
        private static bool HasSource(ProTrack track, AddClipContent clip) => (track.Type == ProTrackType.Media || track.Type == ProTrackType.Audio)
            && clip.RawModel != null && clip.RawModel.FpsLength > 0 && clip.RawModel.Category != MediaType.Pictures;

        /// <summary>Fits the clip's fades into its length (MediaLogic: each lasts at most half of it).</summary>
        private static void FitFades(AddClipContent clip)
        {
            var media = new MediaLogic();
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> fades = media.CalcAudioFadeInOutBySetTrim(Prepared(clip), int.Parse(clip.In), int.Parse(clip.Out), true);
            if (fades != null)
                media.ChangeAudioProperties(clip, double.Parse(fades.Item2.VolumeGain, CultureInfo.InvariantCulture), fades.Item2.FadeIn, fades.Item2.FadeOut);
        }

        /// <summary>Changes a track's clips: the main track ripples, any track is laid out again.</summary>
        private void Change(ProTrack track, Action change)
        {
            if (track.IsMain)
                Ripple(track, change);
            else
                change();
            Layout(track);
        }

        /// <summary>Runs the change; when it answers false the tracks are put back as they were.</summary>
        private void Try(Func<bool> change)
        {
            string before = JsonConvert.SerializeObject(Tracks);
            if (change())
                return;
            Tracks.Clear();
            Tracks.AddRange(JsonConvert.DeserializeObject<List<ProTrack>>(before));
        }
    }
}
