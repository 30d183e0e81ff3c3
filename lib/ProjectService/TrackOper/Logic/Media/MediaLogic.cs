/*
 * Keeps the main track's media clips and the placeholder in the shared TrackUtil.Timeline._videos
 * list, laid end to end from frame 0, and returns for each edit the engine command that mirrors
 * it. An edit takes a sorted copy from Ordered, changes it and hands it to Relayout. Relayout
 * renumbers Index, recomputes Duration, BeginTime and EndTime from the string In/Out, and refills
 * the shared list. AddByMaterial, TrimClip and SetClipReverse also call SetSource, so SourceStart
 * and SourceDuration follow In/Out at the clip's speed. Speed changes are worked out by
 * CalcMediaSpeedAndReverse and applied by SetMediaSpeedAndReverse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.PropertyEffects;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Helpers;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.ProjectService.TrackOper.Logic.Media
{
    /// <summary>
    /// The name of its one member, as a string, tags the crop filter in a clip's EffectIds.
    /// ChangeCrop and DeleteCrop find crops by that string.
    /// </summary>
    public enum FilterType
    {
        Crop
    }

    /// <summary>What MediaLogic.AddByMaterial needs to put a material on the main track.</summary>
    public class AddMediaEntity
    {
        public MaterialModel Material { get; set; }
        public int Index { get; set; }
        /// <summary>
        /// A null In starts the clip at source frame 0. A null Out ends it at In + length - 1,
        /// where the length comes from ClipHelper.GetSpeedPropertyLength.
        /// </summary>
        public int? In { get; set; }
        public int? Out { get; set; }
        /// <summary>
        /// Zero or a negative value is read as speed 1.
        /// </summary>
        public double Speed { get; set; }
        public bool Reverse { get; set; }
        /// <summary>
        /// Null takes the material's Category.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// When not null, this wins over the LUT3D copied from AttributeInfo.
        /// </summary>
        public string LUT3D { get; set; }
        /// <summary>
        /// Brightness, Contrast and Saturation are copied onto the new clip's attributes whatever
        /// AttributeInfo holds, so a zero here gives zero there.
        /// </summary>
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public float Saturation { get; set; }
        public EffectAttributeModel AttributeInfo { get; set; }
        /// <summary>
        /// Copied into a new list for the clip, so later additions to the clip's list don't reach
        /// this one.
        /// </summary>
        public List<AddFilterContent> EffectIds { get; set; }
    }

    /// <summary>Media clips (and the placeholder) of the simple track's main track. Clips lie end to end from frame 0 in Index order;
    /// In/Out are inclusive frames of the clip's (speed-warped) source, so a clip lasts Out - In + 1 frames and EndTime is inclusive.</summary>
    public class MediaLogic : IDisposable
    {
        /// <summary>
        /// 125 frames, written into the FpsLength of a material whose FpsLength is 0 or less.
        /// </summary>
        internal const int PictureFrames = 5 * 25;
        /// <summary>
        /// Relayout clears and refills this one shared list, so every MediaLogic instance sees the
        /// same clips.
        /// </summary>
        private static List<AddClipContent> Videos => TrackUtil.Timeline._videos;

        /// <summary>
        /// Builds the clip, fixes In/Out and the source range, then inserts it at media.Index. The
        /// caller's material is changed too when its FpsLength was not positive.
        /// </summary>
        public Tuple<AddClipContent, CommandModel> AddByMaterial(AddMediaEntity media)
        {
            MaterialModel m = media.Material;
            if (m.FpsLength <= 0)
                m.FpsLength = PictureFrames; // a picture or title has no length of its own: 5 s
            // Speed 1 without reverse keeps the avformat service. Any other speed, or reverse,
            // gives timewarp, and BuildResource carries the speed and direction in the resource
            // string.
            double speed = media.Speed <= 0 ? 1 : media.Speed;
            var clip = new AddClipContent
            {
                ID = Guid.NewGuid().ToString("N"),
                TrackID = TrackUtil.MainTrackID,
                Type = media.Type ?? m.Category,
                RawModel = m,
                Resource = ClipHelper.BuildResource(m.SourceFileAddress ?? m.FileName, speed, media.Reverse),
                MltService = speed == 1 && !media.Reverse ? "avformat" : "timewarp",
                AttributeInfo = media.AttributeInfo == null ? new EffectAttributeModel() : new EffectAttributeModel
                {
                    FlipH = media.AttributeInfo.FlipH, FlipV = media.AttributeInfo.FlipV, LUT3D = media.AttributeInfo.LUT3D, FilterRotate = media.AttributeInfo.FilterRotate
                },
                EffectIds = media.EffectIds != null ? new List<AddFilterContent>(media.EffectIds) : new List<AddFilterContent>()
            };
            // The initializer copies only flips, LUT and rotation; the colour values come from the
            // entity itself.
            clip.AttributeInfo.Brightness = media.Brightness;
            clip.AttributeInfo.Saturation = media.Saturation;
            clip.AttributeInfo.Contrast = media.Contrast;
            clip.AttributeInfo.LUT3D = media.LUT3D ?? clip.AttributeInfo.LUT3D;
            // Length of the source at this speed. Example: In null and length 100 give In 0 and
            // Out 99; In 10 and length 50 give Out 59.
            int length = ClipHelper.GetSpeedPropertyLength(clip, speed);
            int inFrame = media.In ?? 0;
            clip.In = inFrame.ToString();
            clip.Out = (media.Out ?? inFrame + length - 1).ToString();
            // Runs before InsertClip so the source range is set when Describe builds the command.
            SetSource(clip, speed);
            return Tuple.Create(clip, InsertClip(clip, media.Index));
        }

        /// <summary>
        /// A real clip's index is clamped to 0..number of real clips; the placeholder always goes
        /// to the end of the copy. Because Ordered puts the placeholder last, a real clip inserted
        /// at the clamped index lands before it. Example: 3 clips, index 7 gives 3 (append) and
        /// index -2 gives 0.
        /// </summary>
        public CommandModel InsertClip(AddClipContent clip, int index)
        {
            List<AddClipContent> clips = Ordered();
            if (!clip.PlaceholderMedia)
                index = Math.Max(0, Math.Min(index, GetAllClip().Count));
            clips.Insert(clip.PlaceholderMedia ? clips.Count : index, clip);
            Relayout(clips);
            return ClipHelper.Command("CM_CLIP_ADD", ClipHelper.Describe(clip));
        }

        /// <summary>
        /// The clip is removed by reference, and every clip after it moves earlier by its Duration.
        /// Relayout doesn't touch the removed clip, so the command carries its old Index.
        /// </summary>
        public CommandModel DeleteClip(AddClipContent clip)
        {
            List<AddClipContent> clips = Ordered();
            clips.Remove(clip);
            Relayout(clips);
            return ClipHelper.Command("CM_CLIP_DELETE", new { clip.ID, clip.Index });
        }

        /// <summary>
        /// toIndex is clamped to 0..real count - 1, so the moved clip stays before the placeholder.
        /// Example: A,B,C moving 0 to 2: removing A leaves B,C, inserting at 2 gives B,C,A, and A's
        /// new Index 2 is reported as To.
        /// </summary>
        public CommandModel MoveClip(int srcIndex, int toIndex)
        {
            List<AddClipContent> clips = Ordered();
            AddClipContent clip = FindByIndex(srcIndex);
            clips.Remove(clip);
            clips.Insert(Math.Max(0, Math.Min(toIndex, GetAllClip().Count - 1)), clip);
            Relayout(clips);
            return ClipHelper.Command("CM_CLIP_MOVE", new { clip.ID, From = srcIndex, To = clip.Index });
        }

        /// <summary>Moves In by trimLeft and Out by trimRight frames; what follows the clip shifts by the length change.</summary>
        public CommandModel TrimClip(AddClipContent clip, int trimLeft, int trimRight, out int inFrame, out int outFrame)
        {
            // The changes are applied as given; CanTrim is what clamps them. Example: In 10, Out
            // 59, trimLeft 5, trimRight -4 give In 15, Out 55 and a Duration of 41 after Relayout.
            inFrame = int.Parse(clip.In) + trimLeft;
            outFrame = int.Parse(clip.Out) + trimRight;
            clip.In = inFrame.ToString();
            clip.Out = outFrame.ToString();
            // The speed is read back from the resource string, so the source range matches the new
            // In/Out.
            SetSource(clip, clip.Resource.GetSpeed());
            // Relayout in the current order recomputes Duration and moves every later clip by the
            // length change.
            Relayout(Ordered());
            return ClipHelper.Command("CM_CLIP_TRIM", ClipHelper.Describe(clip));
        }

        /// <summary>Clamps a trim to the source (In not below 0, Out not past the source's last frame; a picture has no end) and to the shortest length; false when nothing is left to change.</summary>
        public bool CanTrim(AddClipContent clip, int trimLeft, int trimRight, out int leftChange, out int rightChange)
        {
            int srcIn = int.Parse(clip.In), srcOut = int.Parse(clip.Out);
            // A picture's Out has no upper bound. Otherwise Out stops one below the length
            // ClipHelper.GetSpeedPropertyLength gives for this clip when called with 0 as speed.
            int maxOut = clip.RawModel.Category == MediaType.Pictures ? int.MaxValue : ClipHelper.GetSpeedPropertyLength(clip, 0) - 1;
            int newIn = Math.Max(0, srcIn + trimLeft);
            // The sum is done in long, so adding to an Out near int.MaxValue can't overflow before
            // the Min.
            int newOut = (int)Math.Min(maxOut, (long)srcOut + trimRight);
            leftChange = newIn - srcIn;
            rightChange = newOut - srcOut;
            // A result below the minimum frame count rejects the whole trim rather than clamping
            // it. Example: minimum 10, In 0, Out 20, trimRight -15 leave 6 frames, so both changes
            // become 0 and the result is false.
            if (newOut - newIn + 1 < TimeConverter.GetMinFPS())
            {
                leftChange = rightChange = 0;
                return false;
            }
            return leftChange != 0 || rightChange != 0;
        }

        /// <summary>Turns reverse on or off: the kept range is mirrored in the material's length, the clip's length stays.</summary>
        public CommandModel SetClipReverse(AddClipContent clip, int materialLength)
        {
            // Mirroring in length L: new In = L-1-Out and new Out = L-1-In. Example: L 100, In 10,
            // Out 39 give In 60, Out 89, still 30 frames. No Relayout is needed because the length
            // doesn't change.
            int srcIn = int.Parse(clip.In), srcOut = int.Parse(clip.Out);
            // The new direction is the opposite of the one in the current resource, so each call
            // toggles it.
            bool reverse = !clip.Resource.GetIsReverse();
            double speed = clip.Resource.GetSpeed();
            clip.In = (materialLength - 1 - srcOut).ToString();
            clip.Out = (materialLength - 1 - srcIn).ToString();
            clip.Resource = ClipHelper.BuildResource(clip.Resource.GetFile(), speed, reverse);
            clip.MltService = speed == 1 && !reverse ? "avformat" : "timewarp";
            SetSource(clip, speed);
            return ClipHelper.Command("CM_CLIP_REVERSE", ClipHelper.Describe(clip));
        }

        /// <summary>A video's speed can be set to a positive speed that leaves at least the shortest clip and changes speed or direction.</summary>
        public bool CheckCanSetSpeed(AddClipContent clip, double speed, int length, int destLength, bool reverse)
        {
            // Pictures, and speeds or lengths that are not positive, are refused.
            if (speed <= 0 || length <= 0 || clip.RawModel.Category == MediaType.Pictures)
                return false;
            int clipLength = int.Parse(clip.Out) - int.Parse(clip.In) + 1;
            // Projected length = current frames × destLength / length, rounded. Example: 100
            // frames with length 200 and destLength 50 gives 25, refused if the minimum is larger.
            if (Math.Round(clipLength * (double)destLength / length) < TimeConverter.GetMinFPS())
                return false;
            // Past the length check, true only when the speed or the direction differs from the
            // current resource.
            return speed != clip.Resource.GetSpeed() || reverse != clip.Resource.GetIsReverse();
        }

        /// <summary>New In, Out, SourceStart, SourceDuration, service and resource of the clip at the speed: the kept range scales by destLength / srcLength (mirrored first when the direction changes).</summary>
        public Tuple<int, int, int, int, string, string> CalcMediaSpeedAndReverse(AddClipContent clip, double speed, int srcLength, int destLength, bool reverse)
        {
            int srcIn = int.Parse(clip.In), srcOut = int.Parse(clip.Out);
            // When the direction changes, the range is mirrored in srcLength first, as in
            // SetClipReverse.
            if (reverse != clip.Resource.GetIsReverse())
            {
                int mirroredIn = srcLength - 1 - srcOut;
                srcOut = srcLength - 1 - srcIn;
                srcIn = mirroredIn;
            }
            // Example: srcLength 200, destLength 100, In 40, Out 99 give ratio 0.5, new In 20,
            // length 30 and new Out 49. Both ends are capped at destLength - 1, and the length is
            // at least 1.
            double ratio = (double)destLength / srcLength;
            int newIn = Math.Min(destLength - 1, (int)Math.Round(srcIn * ratio, MidpointRounding.AwayFromZero));
            int newLength = (int)Math.Max(1, Math.Round((srcOut - srcIn + 1) * ratio, MidpointRounding.AwayFromZero));
            int newOut = Math.Min(destLength - 1, newIn + newLength - 1);
            // Item3 and Item4 are the source start and frame count scaled by speed and rounded.
            // With speed 2 in the example above they are 40 and 60; the service follows the same
            // avformat/timewarp rule as AddByMaterial.
            return Tuple.Create(newIn, newOut, (int)Math.Round(newIn * speed), (int)Math.Round((newOut - newIn + 1) * speed),
                speed == 1 && !reverse ? "avformat" : "timewarp", ClipHelper.BuildResource(clip.Resource.GetFile(), speed, reverse));
        }

        /// <summary>
        /// Applies a CalcMediaSpeedAndReverse result: a goes into In, b into Out, c into
        /// SourceStart, e into MltService and f into Resource. SourceDuration is recomputed from
        /// the speed inside f. The ref values return the new In and Out, and Relayout shifts later
        /// clips by the length change.
        /// </summary>
        public CommandModel SetMediaSpeedAndReverse(AddClipContent clip, int a, int b, int c, string e, string f, bool reverse, ref int inFrame, ref int outFrame)
        {
            clip.In = a.ToString();
            clip.Out = b.ToString();
            clip.SourceStart = c;
            clip.SourceDuration = (int)Math.Round((b - a + 1) * f.GetSpeed());
            clip.MltService = e;
            clip.Resource = f;
            inFrame = a;
            outFrame = b;
            Relayout(Ordered());
            return ClipHelper.Command("CM_CLIP_SPEED", ClipHelper.Describe(clip));
        }

        /// <summary>The clip's audio (current, after the speed change), or null when it has no fades to keep in bounds.</summary>
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetSpeed(AddClipContent clip, double speed, int srcLength, int destLength, bool reverse)
        {
            // Only the length matters here: current frames scaled by destLength / srcLength, at
            // least 1; speed and reverse don't enter. Example: 100 frames, 200 to 50 gives 25.
            int length = (int)Math.Max(1, Math.Round((int.Parse(clip.Out) - int.Parse(clip.In) + 1) * (double)destLength / srcLength));
            return CalcFades(clip, length, true);
        }

        /// <summary>The clip's audio (current, for the range inFrame..outFrame), or null when it has no fades; fadeOut false drops the fade-out (a split hands it to the right part).</summary>
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetTrim(AddClipContent clip, int inFrame, int outFrame, bool fadeOut) => CalcFades(clip, outFrame - inFrame + 1, fadeOut);

        /// <summary>Fade-in and fade-out each last at most half the clip.</summary>
        private static Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcFades(AddClipContent clip, int length, bool fadeOut)
        {
            // Gain and fade frames are read from the clip's audio entry in EffectIds.
            ClipHelper.GetAudio(clip.EffectIds, out double gain, out int fadeIn, out int fadeOutFrames);
            if (fadeIn == 0 && fadeOutFrames == 0)
                return null;
            // Invariant culture keeps a decimal point, not a comma, in VolumeGain.
            string volume = gain.ToString(CultureInfo.InvariantCulture);
            // Item1 repeats the current values; Item2 caps each fade at length / 2 (integer
            // division). Example: length 25, fade-in 20 and fade-out 5 give 12 and 5, or 12 and 0
            // when fadeOut is false.
            return Tuple.Create(new AudioEditPropertiesModel { VolumeGain = volume, FadeIn = fadeIn, FadeOut = fadeOutFrames },
                new AudioEditPropertiesModel { VolumeGain = volume, FadeIn = Math.Min(fadeIn, length / 2), FadeOut = fadeOut ? Math.Min(fadeOutFrames, length / 2) : 0 });
        }

        public CommandModel ChangeAudioProperties(AddClipContent clip, double gain, int fadeIn, int fadeOut)
        {
            // The values are stored in the clip's audio entry before the command reports them.
            ClipHelper.SetAudio(clip.EffectIds, gain, fadeIn, fadeOut);
            return ClipHelper.Command("CM_CLIP_AUDIO", new { clip.ID, Gain = gain, FadeIn = fadeIn, FadeOut = fadeOut });
        }

        /// <summary>Puts a captured crop filter back (none: the crop is removed).</summary>
        public CommandModel ChangeCrop(AddClipContent clip, AddFilterContent crop)
        {
            if (crop == null)
                return DeleteCrop(clip);
            // Every crop entry is removed before the new one is added, so this call leaves exactly
            // one crop on the clip.
            clip.EffectIds.RemoveAll(t => t.FilterType == FilterType.Crop.ToString());
            clip.EffectIds.Add(crop);
            return ClipHelper.Command("CM_CLIP_CROP", new { clip.ID, crop.Property });
        }

        /// <summary>
        /// The six strings go into the crop's Property under fixed keys, and the filter is applied
        /// through the other overload.
        /// </summary>
        public CommandModel ChangeCrop(AddClipContent clip, string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo)
        {
            var crop = new AddFilterContent
            {
                Title = "crop",
                FilterType = FilterType.Crop.ToString(),
                RawModel = new MaterialModel { _Type = MaterialType.Filter },
                Property = new Dictionary<string, string> { ["RatioMode"] = ratioMode, ["Left"] = left, ["Top"] = top, ["Right"] = right, ["Bottom"] = bottom, ["CropMaxInfo"] = cropMaxInfo }
            };
            return ChangeCrop(clip, crop);
        }

        public CommandModel DeleteCrop(AddClipContent clip)
        {
            // Matching is by FilterType string, so crops from either ChangeCrop overload are
            // removed.
            clip.EffectIds.RemoveAll(t => t.FilterType == FilterType.Crop.ToString());
            return ClipHelper.Command("CM_CLIP_CROP_DELETE", new { clip.ID });
        }

        public CommandModel ChangeEffect(AddClipContent clip, float brightness, float saturation, float contrast)
        {
            clip.AttributeInfo.Brightness = brightness;
            clip.AttributeInfo.Saturation = saturation;
            clip.AttributeInfo.Contrast = contrast;
            return ClipHelper.Command("CM_CLIP_COLOR", new { clip.ID, Brightness = brightness, Saturation = saturation, Contrast = contrast });
        }

        public CommandModel ChangeFlipRotation(AddClipContent clip, bool flipH, bool flipV, int rotation)
        {
            clip.AttributeInfo.FlipH = flipH;
            clip.AttributeInfo.FlipV = flipV;
            // The rotation becomes the only property of a new FilterRotate model, replacing any
            // earlier rotation settings.
            clip.AttributeInfo.FilterRotate = new EffectFilterModel { Property = new Dictionary<string, object> { ["transition.fix_rotate_x"] = rotation } };
            return ClipHelper.Command("CM_CLIP_ROTATE", new { clip.ID, FlipH = flipH, FlipV = flipV, Rotation = rotation });
        }

        public CommandModel ChangeLutEffect(AddClipContent clip, string lutLabel, string lutSource)
        {
            // Only the label is kept on the clip; the source goes only into the command.
            clip.AttributeInfo.LUT3D = lutLabel;
            return ClipHelper.Command("CM_CLIP_LUT", new { clip.ID, Label = lutLabel, Source = lutSource });
        }

        /// <summary>Frames that the transitions into (front) and out of (back) the clip overlap it.</summary>
        public void GetUpNextTransitionInOut(AddClipContent clip, ref int frontLength, ref int backLength)
        {
            using (var logic = new TransitionLogic())
            {
                AddTransitionContent front = logic.FindTransition("", clip.ID), back = logic.FindTransition(clip.ID, "");
                // The front length is that transition's Out and the back length the other's In; 0
                // when none is found.
                frontLength = front == null ? 0 : int.Parse(front.Out);
                backLength = back == null ? 0 : int.Parse(back.In);
            }
        }

        /// <summary>
        /// The placeholder's material gets the duration as FpsLength, and int.MaxValue sends it to
        /// the end, where InsertClip puts a placeholder anyway.
        /// </summary>
        public CommandModel AddPlaceholder(int duration)
        {
            var clip = new AddClipContent
            {
                ID = Guid.NewGuid().ToString("N"),
                PlaceholderMedia = true,
                Type = "PlaceholderMedia",
                RawModel = new MaterialModel { FileName = "PlaceholderMedia", _Type = MaterialType.Video, FpsLength = duration },
                AttributeInfo = new EffectAttributeModel(),
                EffectIds = new List<AddFilterContent>()
            };
            SetPlaceholderLength(clip, duration);
            return InsertClip(clip, int.MaxValue);
        }

        /// <summary>
        /// Only In/Out change; since the placeholder is last in the order, no other clip moves.
        /// </summary>
        public CommandModel AlterPlaceholder(int duration)
        {
            AddClipContent clip = GetPlaceholder();
            SetPlaceholderLength(clip, duration);
            Relayout(Ordered());
            return ClipHelper.Command("CM_CLIP_TRIM", ClipHelper.Describe(clip));
        }

        public CommandModel DeletePlaceholder() => DeleteClip(GetPlaceholder());

        /// <summary>
        /// The first placeholder in list order is returned.
        /// </summary>
        public AddClipContent GetPlaceholder() => Videos.Find(t => t.PlaceholderMedia);

        /// <summary>Frames that text, animation or audio reach past the last media clip (0 when they end within it).</summary>
        public int CalcPlaceholderDuration()
        {
            OperationLog timeline = TrackUtil.Timeline;
            List<AddClipContent> clips = GetAllClip();
            // GetAllClip is ordered by Index, so its last clip ends the media; mediaEnd is the
            // frame after it.
            int mediaEnd = clips.Count == 0 ? 0 : clips[clips.Count - 1].EndTime + 1;
            int end = 0;
            // Tracks whose Segments is null count as empty.
            foreach (AddTrackContent track in timeline.Tracks)
                foreach (AddClipContent c in track.Segments ?? new List<AddClipContent>())
                    end = Math.Max(end, c.EndTime + 1);
            foreach (AudioClipContent a in timeline._Audios)
                end = Math.Max(end, a.ClipData.EndTime + 1);
            // Example: media with its last EndTime 299 gives mediaEnd 300, and a text with EndTime
            // 349 gives end 350, so the result is 50. Never negative.
            return Math.Max(0, end - mediaEnd);
        }

        public int Count() => GetAllClip().Count;
        public bool IsLastMedia(int index) => index == Count() - 1;
        /// <summary>
        /// Count itself, the append position, is a valid result.
        /// </summary>
        public int ValidMediaIndex(int index) => Math.Max(0, Math.Min(index, Count()));
        /// <summary>
        /// Skips the placeholder, while FindByClipID and FindByTimeContainPlaceholderMedia can
        /// return it.
        /// </summary>
        public AddClipContent FindByIndex(int index) => Videos.Find(t => t.Index == index && !t.PlaceholderMedia);
        public AddClipContent FindByClipID(string clipId) => Videos.Find(t => t.ID == clipId);
        /// <summary>
        /// Both bounds are inclusive; the first match in list order wins.
        /// </summary>
        public AddClipContent FindByTimeContainPlaceholderMedia(int time) => Videos.Find(t => t.BeginTime <= time && time <= t.EndTime);
        public Tuple<AddClipContent, AddClipContent> FindThisAndNextMedia(int index) => Tuple.Create(FindByIndex(index), FindByIndex(index + 1));
        public List<AddClipContent> GetAllClip() => Ordered().FindAll(t => !t.PlaceholderMedia);
        /// <summary>
        /// This one filters on the material's _Type, while the next two filter on Category.
        /// </summary>
        public List<AddClipContent> GetAllNotTextClip() => GetAllClip().FindAll(t => t.RawModel._Type != MaterialType.Title);
        public List<AddClipContent> FindAllMediaClip() => GetAllClip().FindAll(t => t.RawModel.Category == MediaType.Videos);
        public List<AddClipContent> FindAllPicClip() => GetAllClip().FindAll(t => t.RawModel.Category == MediaType.Pictures);
        public void Dispose() { }

        private static List<AddClipContent> Ordered()
        {
            // A new list, so callers can reorder it freely before Relayout commits it.
            var clips = new List<AddClipContent>(Videos);
            // Real clips come first, sorted by Index; placeholders sort after every real clip.
            clips.Sort((x, y) => x.PlaceholderMedia != y.PlaceholderMedia ? (x.PlaceholderMedia ? 1 : -1) : x.Index.CompareTo(y.Index));
            return clips;
        }

        /// <summary>Lays the clips end to end in the given order: Index, BeginTime, EndTime and Duration follow from In/Out.</summary>
        private static void Relayout(List<AddClipContent> clips)
        {
            // The shared list is rebuilt only from the argument, so a clip left out of it leaves
            // the timeline.
            Videos.Clear();
            int time = 0;
            for (int i = 0; i < clips.Count; i++)
            {
                AddClipContent c = clips[i];
                c.Index = i;
                // Every clip is put back on the main track.
                c.TrackID = TrackUtil.MainTrackID;
                // Example: In 10, Out 59 laid at time 100 give Duration 50, BeginTime 100 and
                // EndTime 149, and the next clip starts at 150.
                c.Duration = int.Parse(c.Out) - int.Parse(c.In) + 1;
                c.BeginTime = time;
                c.EndTime = time + c.Duration - 1;
                time += c.Duration;
                Videos.Add(c);
            }
        }

        /// <summary>The stretch of the source that In..Out plays at the speed.</summary>
        internal static void SetSource(AddClipContent clip, double speed)
        {
            // Example: In 20, Out 49 at speed 1.5 give SourceStart 30 and SourceDuration 45.
            clip.SourceStart = (int)Math.Round(int.Parse(clip.In) * speed);
            clip.SourceDuration = (int)Math.Round((int.Parse(clip.Out) - int.Parse(clip.In) + 1) * speed);
        }

        /// <summary>
        /// A duration d gives In 0 and Out d-1, so Relayout computes a Duration of d; the resource
        /// is a fixed marker string.
        /// </summary>
        private static void SetPlaceholderLength(AddClipContent clip, int duration)
        {
            clip.In = "0";
            clip.Out = (duration - 1).ToString();
            clip.Resource = "PlaceholderMedia";
        }
    }
}
