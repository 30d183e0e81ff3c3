/*
 * Runs the simple track's media edits, transitions, effect filters and the text changes that
 * follow them, sending each change to a CPPContainer. MediaEngine creates one container for the
 * whole class through IClassFixture, while the constructor gives every test a new static
 * TrackUtil.Timeline. Add builds a video or picture material, has MediaLogic append it and sends
 * the resulting command. Send fails the test on a change with no commands, and Layout renders each
 * clip as "index:begin-end:in-out" for the assertions. Where a test needs a command object, it is
 * built from fields through EditStatusRecentTests.Without and its non-public members are reached
 * by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SelneTro.Bll.Services;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.Media.Filters;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.ElementsManager.Impl;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Effect;
using SelneTro.ProjectService.TrackOper.Logic.Filter;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// Holds the CPPContainer shared by every test of MediaEditTests; xUnit creates it once for the
    /// class and calls Dispose after its last test.
    /// </summary>
    public sealed class MediaEngine : IDisposable
    {
        public readonly CPPContainer Cpp;

        public MediaEngine()
        {
            // A folder of its own under the temp path, created before the container is given it as
            // its log folder and its other folder arguments.
            string folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Cpp = new CPPContainer(new Log4NetImpl(folder), folder, null, AppDomain.CurrentDomain.BaseDirectory, folder);
        }

        /// <summary>
        /// Stops the container once the class's tests are done.
        /// </summary>
        public void Dispose() => Cpp.StopAll();
    }

    /// <summary>The simple track's media edits beneath Application: the calls the Project.* commands make on the
    /// timeline logic, each change sent to the engine stand-in, then the calls their undo makes.</summary>
    [Collection("Host")]
    public class MediaEditTests : IClassFixture<MediaEngine>
    {
        private readonly MediaEngine _engine;
        private readonly MediaLogic _media = new MediaLogic();
        private readonly TransitionLogic _transitions = new TransitionLogic();

        public MediaEditTests(MediaEngine engine)
        {
            _engine = engine;
            // The timeline is static and read by every logic call, so each test starts from an
            // empty one while the container is reused across the class.
            TrackUtil.Timeline = TrackUtil.NewTimeline();
        }

        /// <summary>
        /// The name serves as ID and file name, and the source path is "/media/" plus the name,
        /// which the reverse tests see as "/media/v0"; frames is the source length, with 0 used for
        /// pictures.
        /// </summary>
        private static MaterialModel Video(string name, int frames, string category = MediaType.Videos) =>
            new MaterialModel { ID = name, FileName = name, SourceFileAddress = "/media/" + name, _Type = MaterialType.Video, Category = category, FpsLength = frames };

        /// <summary>
        /// Clips are named v0, v1 and so on after the current clip count, and Index int.MaxValue
        /// puts each one after the last; the add's command is sent before the clip is returned.
        /// </summary>
        private AddClipContent Add(int frames, string category = MediaType.Videos) =>
            Send(_media.AddByMaterial(new AddMediaEntity { Material = Video("v" + _media.Count(), frames, category), Index = int.MaxValue, Speed = 1 }));

        /// <summary>
        /// Sends the command half of a logic result and hands back the other half, the clip or
        /// transition it changed.
        /// </summary>
        private T Send<T>(Tuple<T, CommandModel> change)
        {
            Send(change.Item2);
            return change.Item1;
        }

        private void Send(CommandModel change)
        {
            // Every change sent must carry commands, so an edit that yields none fails here rather
            // than passing unnoticed.
            Assert.NotEmpty(change.Commands);
            _engine.Cpp.Send(EPort.Unknown, change, 10000);
        }

        /// <summary>
        /// One string per clip in timeline order, such as "1:100-224:0-124": the index, the begin
        /// and end frames on the timeline, then In and Out in the source.
        /// </summary>
        private List<string> Layout() => _media.GetAllClip().Select(c => $"{c.Index}:{c.BeginTime}-{c.EndTime}:{c.In}-{c.Out}").ToList();

        /// <summary>
        /// A one-second overlap transition of material "fade" after the clip at index, that is
        /// between it and the next, sent and returned.
        /// </summary>
        private AddTransitionContent Transition(int index, double seconds = 1) =>
            Send(_transitions.AddTransition(new MaterialModel { ID = "fade", _Type = MaterialType.Transition }, seconds, TransitionType.Overlap, index));

        [Fact]
        public void MaterialAddFromMaterial_lays_clips_end_to_end_and_keeps_only_videos_and_titles()
        {
            // The 100-frame video takes 0..99; a picture has no source length and is given 125
            // frames, 100..224. A music material alone yields no add at all.
            Add(100);
            Add(0, MediaType.Pictures);
            Assert.Equal(new[] { "0:0-99:0-99", "1:100-224:0-124" }, Layout());
            Assert.Null(MedisOper.MedisAddFromMaterial(new List<MaterialModel> { new MaterialModel { _Type = MaterialType.Music } }, 0, 0, null));
        }

        [Fact]
        public void Titles_pasted_at_the_end_each_begin_after_the_one_pasted_before_them()
        {
            Add(100);
            // Two 50-frame titles are added and deleted again, so they exist as clips off the
            // timeline, then given indexes 1 and 2, the places they are pasted back at after the
            // first clip.
            List<AddClipContent> titles = new[] { 1, 2 }.Select(i => { AddClipContent t = Add(50); Send(_media.DeleteClip(t)); t.Index = i; return t; }).ToList();
            // TitleCerditsPasteCommand with the steps its constructor builds, each set up before any runs (their base takes its services from WPF).
            List<TitleCerditsAddCommand> steps = titles.Select(t => EditStatusRecentTests.Without<TitleCerditsAddCommand>(("_index", t.Index),
                ("_medisAddCommand", EditStatusRecentTests.Without<MedisAddCommand>(("_addClipContent", t), ("_stAddMedia", new AddMediaEntity { Index = t.Index }))))).ToList();
            // InitCommand is non-public, so it is invoked by reflection; the paste then lays the
            // titles at 100..149 and 150..199 and seeks to 150.
            steps.ForEach(step => typeof(TitleCerditsAddCommand).GetMethod("InitCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(step, null));
            var paste = EditStatusRecentTests.Without<TitleCerditsPasteCommand>(("_commands", steps));
            Send(paste.Execute());
            Assert.Equal(new[] { "0:0-99:0-99", "1:100-149:0-49", "2:150-199:0-49" }, Layout());
            Assert.Equal(150, paste.SeekFrame); // where the second title's text begins
        }

        [Fact]
        public void MaterialBatchDelete_closes_the_gap_drops_the_clips_transitions_and_inserting_it_again_puts_it_back()
        {
            // Clips of 100, 50 and 100 frames with a transition after the first. The transition is
            // deleted before the middle clip; the clip then goes back at its index, 100..149,
            // before the same transition object is added again and found by the middle clip's ID.
            Add(100);
            AddClipContent middle = Add(50);
            Add(100);
            AddTransitionContent into = Transition(0);
            Send(_transitions.DeleteTransition(into));
            Send(_media.DeleteClip(middle));
            Assert.Equal(new[] { "0:0-99:0-99", "1:100-199:0-99" }, Layout());

            Send(_media.InsertClip(middle, middle.Index));
            Send(_transitions.AddTransition(into));
            Assert.Equal("1:100-149:0-49", Layout()[1]);
            Assert.Same(into, _transitions.FindTransition("", middle.ID));
        }

        [Fact]
        public void SwitchMedisReverse_mirrors_the_kept_range_and_switching_again_restores_it()
        {
            // After trimming 10 off the front and 90 off the back, the clip keeps 10..209 of 300
            // frames. Reversing mirrors that range in the source, 299 - 209 = 90 to 299 - 10 =
            // 289, and puts "-1:" before the path; a second reverse gives back 10..209 and the
            // plain path.
            AddClipContent clip = Add(300);
            Send(_media.TrimClip(clip, 10, -90, out _, out _));
            int length = ClipHelper.GetSpeedPropertyLength(clip, 0);
            Send(_media.SetClipReverse(clip, length));
            Assert.Equal(("90", "289", "-1:/media/v0"), (clip.In, clip.Out, clip.Resource));
            Send(_media.SetClipReverse(clip, length));
            Assert.Equal(("10", "209", "/media/v0"), (clip.In, clip.Out, clip.Resource));
        }

        [Fact]
        public void SetMedisSpeedReverse_changes_the_duration_and_the_earlier_values_restore_the_clip()
        {
            // A 300-frame clip followed by a 100-frame one. before keeps In, Out, source start,
            // source duration, service and resource, so the same call given them undoes the speed
            // change.
            AddClipContent clip = Add(300);
            AddClipContent next = Add(100);
            var speed2 = new SpeedEditPropertiesModel { MediaSpeed = 2 };
            Assert.True(Unitity.MediaCheckCanSetSpeed(clip, new SpeedEditPropertiesModel { MediaSpeed = 1 }, speed2, 2, false));
            var before = Tuple.Create(int.Parse(clip.In), int.Parse(clip.Out), clip.SourceStart, clip.SourceDuration, clip.MltService, clip.Resource);
            var after = _media.CalcMediaSpeedAndReverse(clip, 2, 300, ClipHelper.GetSpeedPropertyLength(clip, 2), false);
            int inFrame = 0, outFrame = 0;
            // At 2x the clip lasts 150 frames and the next clip moves up to begin at 150; passing
            // the before values returns it to 300 frames at 1x with the next clip at 300.
            Send(_media.SetMediaSpeedAndReverse(clip, after.Item1, after.Item2, after.Item3, after.Item5, after.Item6, false, ref inFrame, ref outFrame));
            Assert.Equal((150, 2.0, 150), (clip.Duration, clip.Resource.GetSpeed(), next.BeginTime));

            Send(_media.SetMediaSpeedAndReverse(clip, before.Item1, before.Item2, before.Item3, before.Item5, before.Item6, false, ref inFrame, ref outFrame));
            Assert.Equal((300, 1.0, 300), (clip.Duration, clip.Resource.GetSpeed(), next.BeginTime));
        }

        [Fact]
        public void Speed_rules_zero_picture_unchanged_and_reverse_at_speed()
        {
            AddClipContent clip = Add(300);
            AddClipContent picture = Add(0, MediaType.Pictures);
            var one = new SpeedEditPropertiesModel { MediaSpeed = 1 };
            // Going to speed 0 from 1 without reverse gives no command, setting the speed the clip
            // already has is refused, and a picture can't take a speed at all.
            Assert.Null(MedisOper.SetMedisSpeedReverse(clip, one, new SpeedEditPropertiesModel { MediaSpeed = 0 }, 0, false));
            Assert.False(Unitity.MediaCheckCanSetSpeed(clip, one, one, 1, false));
            Assert.False(Unitity.CheckMediaCanSetSpeed(picture, 2));

            // Reversed at 0.5x, the 300 source frames stretch to 600, 0..599, through timewarp
            // with "-0.5:" before the path.
            var reversed = _media.CalcMediaSpeedAndReverse(clip, 0.5, 300, 600, true);
            Assert.Equal((0, 599, "timewarp", "-0.5:/media/v0"), (reversed.Item1, reversed.Item2, reversed.Item5, reversed.Item6));
        }

        [Fact]
        public void SetMediaPicBscEffect_sets_flip_and_rotation_and_only_videos_and_pictures_get_a_command()
        {
            AddClipContent clip = Add(100);
            // Flipping horizontally and rotating by 90 sets FlipH and stores 90 in the rotate
            // filter's "transition.fix_rotate_x" property; once the material's category is Music,
            // the edit gives no command.
            Send(_media.ChangeFlipRotation(clip, true, false, 90));
            Assert.True(clip.AttributeInfo.FlipH);
            Assert.Equal(90, clip.AttributeInfo.FilterRotate.Property["transition.fix_rotate_x"]);
            clip.RawModel.Category = "Music";
            Assert.Null(MedisOper.SetMediaPicBscEffect(clip, new MedisBasicEditPropertiesModel(), new MedisBasicEditPropertiesModel()));
        }

        [Fact]
        public void SetMediaPicRotation_sets_colour_and_lut_and_the_lut_list_starts_with_none()
        {
            AddClipContent clip = Add(100);
            // Brightness, saturation and contrast are stored as given and the LUT name "None"
            // becomes the clip's LUT3D; "None" is also the first entry of the cached LUT list.
            Send(_media.ChangeEffect(clip, 0.2f, -0.1f, 0.3f));
            Send(_media.ChangeLutEffect(clip, "None", "None"));
            Assert.Equal((0.2f, -0.1f, 0.3f, "None"), (clip.AttributeInfo.Brightness, clip.AttributeInfo.Saturation, clip.AttributeInfo.Contrast, clip.AttributeInfo.LUT3D));
            Assert.Equal("None", CubeLUTFilesService.GetLutsCache()[0].Label);
        }

        [Fact]
        public void SetMedisBscAudio_and_SetMedisMute_keep_gain_and_fades_and_a_shorter_clip_shortens_its_fades()
        {
            AddClipContent clip = Add(100);
            // With no fades on the clip yet, there are no fades to recompute for a trim, so the
            // result is null.
            Assert.Null(_media.CalcAudioFadeInOutBySetTrim(clip, 0, 99, true));
            // With gain 0 and fades of 30 and 40, GetAudio reads the same three values back from
            // the clip's filters.
            Send(_media.ChangeAudioProperties(clip, 0, 30, 40));
            ClipHelper.GetAudio(clip.EffectIds, out double gain, out int fadeIn, out int fadeOut);
            Assert.Equal((0.0, 30, 40), (gain, fadeIn, fadeOut));
            Send(_media.ChangeAudioProperties(clip, 1, 30, 40)); // full volume needs no volume filter
            Assert.Equal(new[] { "volumefadein", "volumefadeout" }, clip.EffectIds.Select(f => f.Title));
            // MedisAudioEditCommand leaves the edit panel alone on the first run and refreshes it on redo and undo.
            var inner = EditStatusRecentTests.Without<AudioEditCommand>(("_stClipContent", clip));
            // The inner command gets a ProjectManagerImpl built without its constructor, set
            // through BaseCommand's non-public field.
            typeof(BaseCommand).GetField("_projectManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(inner, EditStatusRecentTests.Without<ProjectManagerImpl>());
            var updates = new List<bool>();
            var edit = EditStatusRecentTests.Without<MedisAudioEditCommand>(("_stClipContent", clip), ("_audioEditCommand", inner), ("_selectionEneity", new SelectionEneity()), ("_firstExecute", true),
                ("_afterExecCmd", (Action<ProjectOperEntity>)(e => { if (e.Status == ProjectOperStatus.SetSelection) updates.Add(e.Selection.UpdateSelectionEdit); })));
            // Only SetSelection entities are recorded; with _firstExecute set, the first call
            // reports UpdateSelectionEdit false and the second true.
            edit.AfterExecuteCmd();
            edit.AfterExecuteCmd();
            Assert.Equal(new[] { false, true }, updates);

            // Trimmed to 0..49 the clip has 50 frames, too few for fades of 30 and 40, so the new
            // fades are 25 and 25 while Item1 keeps the old 30 and 40; keeping 0..99 with the last
            // argument false leaves the new fade-out at 0.
            var fades = _media.CalcAudioFadeInOutBySetTrim(clip, 0, 49, true);
            Assert.Equal((30, 40, 25, 25), (fades.Item1.FadeIn, fades.Item1.FadeOut, fades.Item2.FadeIn, fades.Item2.FadeOut));
            Assert.Equal(0, _media.CalcAudioFadeInOutBySetTrim(clip, 0, 99, false).Item2.FadeOut);
        }

        [Fact]
        public void TrimMedia_and_MediaFullTrim_move_in_and_out_shift_what_follows_and_stop_at_the_source()
        {
            // A 300-frame clip before a 100-frame one. Trimming 20 from the front and 50 from the
            // back keeps source frames 20..249, so the clip lies at 0..229 and the next moves up
            // to 230..329.
            AddClipContent clip = Add(300);
            Add(100);
            Assert.True(Unitity.MediaCanTrim(clip, 20, -50, out int left, out int right));
            Send(_media.TrimClip(clip, left, right, out int inFrame, out int outFrame));
            Assert.Equal((20, 249), (inFrame, outFrame));
            Assert.Equal(new[] { "0:0-229:20-249", "1:230-329:0-99" }, Layout());
            // MediaFullTrim (FullTrimMediaCommand) is given the new in and out points themselves.
            var full = EditStatusRecentTests.Without<FullTrimMediaCommand>(("_clipContent", clip));
            // CalNewInOut turns the wanted In 10 and Out 259 into the amounts it stores in
            // _trimLeft and _trimRight, which are read back here and passed to TrimClip.
            typeof(FullTrimMediaCommand).GetMethod("CalNewInOut", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(full, new object[] { 10, 259 });
            int Trim(string name) => (int)typeof(FullTrimMediaCommand).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(full);
            Send(_media.TrimClip(clip, Trim("_trimLeft"), Trim("_trimRight"), out inFrame, out outFrame));
            Assert.Equal((10, 259), (inFrame, outFrame));
            // From source 10..259, growing 50 on the left and 100 on the right is clamped to the
            // source's first frame 0 and last frame 299, giving -10 and 40, after which the next
            // clip sits at 300.
            Assert.True(Unitity.MediaCanTrim(clip, -50, 100, out left, out right));
            Assert.Equal((-10, 40), (left, right)); // no further than the source's first and last frames
            Send(_media.TrimClip(clip, left, right, out _, out _));
            Assert.Equal(new[] { "0:0-299:0-299", "1:300-399:0-99" }, Layout());
            // At the source edges any growth is refused; taking 200 off the front and 100 off the
            // back of 300 frames leaves nothing and is refused with both amounts 0, and TrimMedia
            // asked for 0 and 5 gives no command.
            Assert.False(Unitity.MediaCanTrim(clip, -1, 1, out _, out _));
            Assert.False(Unitity.MediaCanTrim(clip, 200, -100, out left, out right)); // nothing would be left
            Assert.Equal((0, 0), (left, right));
            Assert.Null(MedisOper.TrimMedia(clip, 0, 5));
        }

        [Fact]
        public void MedisCropEdit_keeps_one_crop_filter_with_the_new_edges_and_MedisCropDelete_removes_it_until_the_captured_one_is_put_back()
        {
            // The first crop filter is kept aside. A second crop replaces it rather than adding
            // another, so one crop remains with the new mode and edges; after the delete, passing
            // the kept filter back puts that very object on the clip.
            AddClipContent clip = Add(100);
            Send(_media.ChangeCrop(clip, "16:9", "0", "0", "0.5", "0.5", "max"));
            AddFilterContent captured = clip.EffectIds.Single();
            Send(_media.ChangeCrop(clip, "free", "0.1", "0.1", "0.9", "0.9", "max"));
            AddFilterContent crop = clip.EffectIds.Single(t => t.FilterType == FilterType.Crop.ToString());
            Assert.Equal(("free", "0.9"), (crop.Property["RatioMode"], crop.Property["Right"]));
            Send(_media.DeleteCrop(clip));
            Assert.Empty(clip.EffectIds);
            Send(_media.ChangeCrop(clip, captured));
            Assert.Same(captured, clip.EffectIds.Single());
        }

        [Fact]
        public void BatchSplit_and_MediaFullSplit_leave_clips_whose_lengths_add_up_and_refuse_a_split_at_an_edge()
        {
            AddClipContent clip = Add(300);
            Add(100);
            // Splitting the 300-frame clip at 120: the trim removes 299 - 120 + 1 = 180 frames
            // from the right, leaving 0..119, and the add puts source 120..299 of the same
            // material at index 1, so the pieces add up to 300 and the last clip still starts at
            // 300.
            int split = 120;
            // SplitMediaCommand (and FullSplitMediaCommand, piece by piece): trim the right part off, add it after the clip from the split point.
            Send(_media.TrimClip(clip, 0, -(clip.EndTime - split + 1), out _, out _));
            Send(_media.AddByMaterial(new AddMediaEntity { Material = clip.RawModel, In = split, Out = 299, Index = 1, Speed = 1 }));
            Assert.Equal(new[] { "0:0-119:0-119", "1:120-299:120-299", "2:300-399:0-99" }, Layout());

            // A split at the clip's first frame, or one past its last, would leave an empty part,
            // so no command is given.
            Assert.Null(MedisOper.SplitMedia(clip, clip.BeginTime, null));
            Assert.Null(MedisOper.SplitMedia(clip, clip.EndTime + 1, null));

            // A caption split at its start (BatchSplitCommand's SplitTextCommand) is left whole, and undo does nothing.
            var caption = EditStatusRecentTests.Without<SplitTextCommand>(("_stClipContent", new AddClipContent { BlankLength = "100", Out = "199" }), ("_splitTime", 100));
            // The caption's BlankLength is 100 and it is split at 100, its start, so both Execute
            // and UnExecute produce no commands.
            typeof(SplitTextCommand).GetMethod("InitCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(caption, null);
            Assert.Empty(caption.Execute().Commands);
            Assert.Empty(caption.UnExecute().Commands);
        }

        [Fact]
        public void MediaMove_reorders_the_main_track_and_shifts_what_follows()
        {
            // Clips of 100, 50 and 30 frames. Position 5 is refused and 3 accepted; moving a there
            // places it last, so b takes 0..49, c 50..79 and a 80..179, and moving index 2 back to
            // 0 restores 0, 100 and 150.
            AddClipContent a = Add(100), b = Add(50), c = Add(30);
            Assert.False(Unitity.MediaCanMove(a, 5, out int to));
            Assert.True(Unitity.MediaCanMove(a, 3, out to));
            Send(_media.MoveClip(0, to));
            Assert.Equal((0, 50, 80, 179), (b.BeginTime, c.BeginTime, a.BeginTime, a.EndTime));
            Send(_media.MoveClip(2, 0));
            Assert.Equal((0, 100, 150), (a.BeginTime, b.BeginTime, c.BeginTime));
        }

        [Fact]
        public void TransitionMove_goes_to_a_free_pair_of_neighbours_that_is_long_enough()
        {
            // Clips of 100, 100, 100 and 10 frames with the transition between clips 0 and 1. It
            // can't move to 0, where it already is, nor to 2, whose pair includes the 10-frame
            // clip; at 1 the new transition joins clips 1 and 2 with In "12" and Out "13".
            Add(100); Add(100); Add(100); Add(10);
            AddTransitionContent t = Transition(0);
            Assert.False(_transitions.CanMoveTransition(t, 0));
            Assert.False(_transitions.CanMoveTransition(t, 2));
            Assert.True(Unitity.TransitionCanMove(t, 1));
            Send(_transitions.DeleteTransition(t));
            AddTransitionContent moved = Transition(1);
            Assert.Equal((1, 2, "12", "13"), (moved.Index_A, moved.Index_B, moved.In, moved.Out));
        }

        [Fact]
        public void TransitionApplyAll_needs_a_pair_and_puts_one_transition_between_each_pair_of_neighbours()
        {
            AddClipContent a = Add(100);
            // With one clip there is no pair and a null list is refused; once three clips exist, a
            // list holding the first is enough.
            Assert.False(Unitity.TransitionCanApplyAll(null));
            Add(100); Add(100);
            Assert.True(Unitity.TransitionCanApplyAll(new List<AddClipContent> { a }));
            // One transition after clips 0 and 1, the two neighbour pairs of three clips; both are
            // then found by material ID "fade" and clip a.
            for (int i = 0; i < 2; i++)
                Transition(i);
            Assert.True(Unitity.TransitionsExist(new MaterialModel { ID = "fade" }, a.ID));
            Assert.Equal(new[] { 0, 1 }, _transitions.GetAllTransition().Select(t => t.Index_A));
        }

        [Fact]
        public void Transitions_are_kept_only_between_neighbours_after_a_move()
        {
            // Clips v0, v1 and v2, with first between v0 and v1 and second between v1 and v2.
            // Moving v0 to the end gives v1, v2, v0: second's clips are still neighbours, now at
            // indexes 0 and 1, while v0 and v1 no longer are, so first is dropped.
            Add(100); Add(100); Add(100);
            AddTransitionContent first = Transition(0), second = Transition(1);
            Send(_media.MoveClip(0, 2));
            Send(_transitions.UpdateAllVideoTransition());
            Assert.Equal(new[] { second }, _transitions.GetAllTransition());
            Assert.Equal((0, 1), (second.Index_A, second.Index_B));
            Assert.Null(_transitions.FindTransition(first.ClipAID, ""));
        }

        /// <summary>A command as its constructor makes it (the constructor's base takes its services from WPF): its fields,
        /// the kind its field initializer names, and the constructor's own lookup of what the clip holds.</summary>
        private static T Command<T>(AddClipContent clip, MaterialType kind, MaterialModel material = null)
        {
            // FindEffecMaterial is the constructor's lookup, invoked by reflection once the fields
            // are set.
            T command = EditStatusRecentTests.Without<T>(("_stClipContent", clip), ("_stMaterial", material), ("_materialType", kind));
            typeof(T).GetMethod("FindEffecMaterial", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, null);
            return command;
        }

        [Fact]
        public void Effects_and_motions_as_the_adds_make_them_come_off_through_the_delete_commands_and_undo()
        {
            // The URControl history sends through the class's container; each Push applies its
            // command, and Undo reverses the latest one.
            AddClipContent a = Add(100), b = Add(100);
            var history = new URControl(_engine.Cpp);
            // BatchMaterialAddCommand adds an effect as Filter and a motion as Move.
            var sepia = new MaterialModel { ID = "sepia", _Type = MaterialType.Filter };
            var zoom = new MaterialModel { ID = "zoom", _Type = MaterialType.Move };
            // MediaEffectApplyAll: a FilterAddCommand (Effect) on each clip; a second one replaces the first, undo takes it off.
            foreach (AddClipContent clip in new[] { a, b })
                history.Push(Command<FilterAddCommand>(clip, MaterialType.Effect, sepia));
            // A second add of the same effect on a replaces the first, leaving one filter; its raw
            // model is the sepia object, whose type then reads EffectVideo.
            history.Push(Command<FilterAddCommand>(a, MaterialType.Effect, sepia));
            Assert.Single(a.EffectIds);
            Assert.Same(sepia, a.EffectIds.Single(e => e.RawModel._Type == MaterialType.EffectVideo).RawModel); // PicEffectApplyAllCommand's lookup
            // Three undos take off the second add on a and both earlier ones, leaving both clips
            // without effects.
            history.Undo(); history.Undo(); history.Undo();
            Assert.All(new[] { a, b }, c => Assert.Empty(c.EffectIds));
            // MedisEffectDelete (FilterDeleteCommand, Effect) and MedisMotionDelete (MotionDeleteCommand, Motion).
            Send(new FilterLogic().AddByMaterial(a, sepia));
            Send(new FilterLogic().AddByMaterial(a, zoom));
            // Deleting the Effect kind takes sepia and leaves zoom; deleting the Motion kind then
            // takes zoom.
            history.Push(Command<FilterDeleteCommand>(a, MaterialType.Effect));
            Assert.Equal(new[] { zoom }, a.EffectIds.Select(f => f.RawModel));
            history.Push(Command<MotionDeleteCommand>(a, MaterialType.Motion));
            Assert.Empty(a.EffectIds);
            // A clip that is gone: MedisOper gives no command, and the history records nothing.
            history.Push(MedisOper.SwitchClipReverse(null));
            // SwitchClipReverse on no clip gives null and pushing it records nothing, so this undo
            // reverses the motion delete and zoom is back.
            history.Undo();
            Assert.Equal(new[] { zoom }, a.EffectIds.Select(f => f.RawModel));
        }

        [Fact]
        public void MedisEffectDelete_removes_only_the_effect_filter_and_it_can_be_added_again()
        {
            AddClipContent clip = Add(100);
            var filters = new FilterLogic();
            var effect = new MaterialModel { ID = "sepia", _Type = MaterialType.Effect };
            // Besides sepia the clip gets a volume filter from the 0.5 gain; deleting the Effect
            // kind leaves only "volume", and sepia can then be added again, making two filters.
            Send(filters.AddByMaterial(clip, effect));
            Send(_media.ChangeAudioProperties(clip, 0.5, 0, 0));
            Send(filters.DeleteEffect(clip, MaterialType.Effect));
            Assert.Equal(new[] { "volume" }, clip.EffectIds.Select(f => f.Title));
            Send(filters.AddByMaterial(clip, effect));
            Assert.Equal(2, clip.EffectIds.Count);
        }

        [Fact]
        public void MedisMotionDelete_removes_the_motion_and_visual_effects_come_off_by_material()
        {
            AddClipContent clip = Add(100);
            var motion = new MaterialModel { ID = "zoom", _Type = MaterialType.Motion };
            // The motion goes on the clip without its command being sent; the visual effects' add
            // result holds the command and the filters it added.
            new FilterLogic().AddByMaterial(clip, motion);
            var effects = new EffectLogic();
            var added = effects.AddVisualEffects(clip, new[] { new MaterialModel { ID = "snow", _Type = MaterialType.VisualEffect } });
            Send(added.Item1);
            // Deleting the Motion kind leaves exactly the visual-effect filters, which
            // DeleteVideoEffects then removes.
            Send(new FilterLogic().DeleteEffect(clip, MaterialType.Motion));
            Assert.Equal(added.Item2, clip.EffectIds);
            Send(effects.DeleteVideoEffects(clip).Item1);
            Assert.Empty(clip.EffectIds);
        }

        [Fact]
        public void TransitionEdit_changes_the_overlap_and_refuses_one_longer_than_a_clip()
        {
            // Clips of 100 and 40 frames. Lengthening the transition to 1.5 seconds sets In and
            // Out to "19", while 2 seconds is refused and CreateTransitionOfProperty returns null.
            AddClipContent a = Add(100);
            Add(40);
            AddTransitionContent t = Transition(0);
            AddTransitionContent longer = _transitions.CreateTransitionOfProperty(t.RawModel, 1.5, TransitionType.Overlap, a.Index, t.ID);
            Send(_transitions.EditProperty(t, longer));
            Assert.Equal((1.5, "19", "19"), (t.Duration, t.In, t.Out));
            Assert.Null(_transitions.CreateTransitionOfProperty(t.RawModel, 2, TransitionType.Overlap, a.Index, t.ID));
        }

        [Fact]
        public void Placeholder_fills_the_time_audio_reaches_past_the_last_clip()
        {
            // The clip ends at 99 and the audio at 149, so a placeholder of 149 - 99 = 50 frames
            // fills 100..149 at index 1. It isn't counted as a clip, and with it in place the
            // computed duration equals its own.
            Add(100);
            TrackUtil.Timeline._Audios.Add(new AudioClipContent { ClipData = new AddClipContent { BeginTime = 50, EndTime = 149 } });
            Assert.Equal(50, _media.CalcPlaceholderDuration());
            Send(_media.AddPlaceholder(50));
            Assert.Equal((1, 100, 149), (_media.GetPlaceholder().Index, _media.GetPlaceholder().BeginTime, _media.GetPlaceholder().EndTime));
            Assert.Equal(_media.GetPlaceholder().Duration, _media.CalcPlaceholderDuration());
            Assert.Equal(1, _media.Count());
        }

        /// <summary>
        /// Adds the level's track first when the timeline has none, then a text spanning begin..end
        /// inclusive.
        /// </summary>
        private static AddClipContent Text(int begin, int end, int level = 1)
        {
            if (!TrackUtil.Timeline.Tracks.Any(t => t.Level == level))
                new TrackLogic().Add(new AddTrackContent { Level = level, Segments = new List<AddClipContent>() });
            return new TextLogic().AddClipByMaterial(new MaterialModel { _Type = MaterialType.Text }, begin, end - begin + 1, level).Item1;
        }

        /// <summary>
        /// Orders the changes by the clip's current begin frame and writes each as "deleted" or its
        /// new "begin-end", for example "deleted 20-119".
        /// </summary>
        private static string Changes(List<TextAnimationEntity> changes) =>
            string.Join(" ", changes.OrderBy(e => e.ClipContent.BeginTime).Select(e => e.Action == TextAnimationAction.Delete ? "deleted" : $"{e.BeginTime}-{e.EndTime}"));

        [Fact]
        public void Texts_follow_the_media_frames_they_lie_over_when_a_clip_is_trimmed_sped_up_or_deleted()
        {
            // a is 0..99 and b 100..199; the texts are 10..19, 50..149, 150..159 and 210..239.
            // Trimming 30 off a's front deletes the text inside those frames and moves the rest 30
            // earlier. At 2x b's 100 frames become 50: 50..149, which starts over a, ends at 124,
            // the text on b's frames 50..59 becomes 125..129, and 210..239 moves 50 earlier.
            AddClipContent a = Add(100), b = Add(100);
            Text(10, 19); Text(50, 149); Text(150, 159); Text(210, 239);
            var logic = new TrackLogic();
            // a loses its first 30 frames: the text over them goes, the others close up.
            Assert.Equal("deleted 20-119 120-129 180-209", Changes(logic.FindTextAnimationChangeByTrimMedia(a, 30, 0)));
            // b at 2x lasts 50 frames: texts over it shrink with it.
            Assert.Equal("50-124 125-129 160-189", Changes(logic.FindTrimAndDeleteClipByMediaSpeed(b, 2, 100, 50, false)));

            // With a gone, b moves to 0..99. The text over a's 10..19 goes, 50..149 keeps its part
            // over b as 0..49, 150..159 moves to 50..59, and 210..239 moves to 110..139 and is cut
            // at 119.
            TrackUtil.Timeline._Audios.Add(new AudioClipContent { ClipData = new AddClipContent { ID = "kept", BeginTime = 0, EndTime = 119 } });
            var gone = new AudioClipContent { ClipData = new AddClipContent { ID = "gone", BeginTime = 150, EndTime = 249 } };
            TrackUtil.Timeline._Audios.Add(gone);
            // Without a and the audio reaching 249, the timeline ends at 119.
            Assert.Equal("deleted 0-49 50-59 110-119", Changes(logic.FindTextAnimationByDeleteMediaAudio(new List<AddClipContent> { a }, new List<AudioClipContent> { gone })));
        }

        [Fact]
        public void Texts_move_with_the_clip_they_start_over_and_one_landing_on_another_text_is_deleted()
        {
            // a 0..99, b 100..149 and c 150..179; moving c to index 1 puts c at 100..129 and b at
            // 130..179. stays starts over a and is left alone; onB begins 25 frames into b and
            // moves to 155..170; onC moves with c to 100..120, onto stays, and is deleted; other,
            // on level 2, begins 10 frames into c and moves to 110..115.
            Add(100); Add(50); Add(30);
            AddClipContent stays = Text(0, 120), onC = Text(150, 170), onB = Text(125, 140), other = Text(160, 165, 2);
            List<TextAnimationEntity> changes = new TrackLogic().FindTextAnimationChangeByMoveMedia(2, 1);
            Assert.DoesNotContain(changes, e => e.ClipContent == stays);
            Assert.Equal(TextAnimationAction.Delete, changes.Single(e => e.ClipContent == onC).Action);
            Assert.Equal((155, 170), changes.Where(e => e.ClipContent == onB).Select(e => (e.BeginTime, e.EndTime)).Single());
            Assert.Equal((110, 115), changes.Where(e => e.ClipContent == other).Select(e => (e.BeginTime, e.EndTime)).Single());
        }

        [Fact]
        public void Pictures_given_one_length_count_their_transitions_and_only_pictures_trim_past_the_source()
        {
            // A 100-frame video and two 125-frame pictures, 100..224 and 225..349, with a
            // transition after the video. Giving every picture 50 frames changes the total by (63
            // - 125) + (50 - 125) = -137 and leaves the text over the second picture at 165..168;
            // for the first picture alone the change is -62.
            AddClipContent video = Add(100), picture = Add(0, MediaType.Pictures);
            Add(0, MediaType.Pictures);
            Transition(0); // overlaps 13 frames of the first picture
            Text(230, 239);
            var logic = new TrackLogic();
            Assert.Equal("165-168", Changes(logic.FindTextAnimationChangeByMediaApplyAll(null, 50, out int total)));
            Assert.Equal(63 - 125 + 50 - 125, total);
            logic.FindTextAnimationChangeByMediaApplyAll(picture.ID, 50, out total);
            Assert.Equal(63 - 125, total);

            // PicBscEffectCommand asks for the right edge only, bounded by the source length.
            Assert.True(logic.CanTrim(picture, 125, 0, 200, out int left, out int right));
            // The picture's right edge may grow by the full 200 asked, past its source; the
            // 100-frame video can't grow past its source, and shrinking it by 100 would leave
            // nothing, so right comes back as 0.
            Assert.Equal((0, 200), (left, right));
            Assert.False(logic.CanTrim(video, 100, 0, 50, out _, out right));
            Assert.False(logic.CanTrim(video, 100, 0, -100, out _, out right));
            Assert.Equal(0, right);
        }

        [Fact]
        public void Media_appended_begins_after_the_last_media_clip_and_pushes_the_texts_after_it()
        {
            var logic = new TrackLogic();
            // With no clips the last frame is -1; after three 100-frame clips and a placeholder,
            // 299 is the last frame not counting the placeholder.
            Assert.Equal(-1, logic.GetMaxTimeWhitoutPlaceholder());
            AddClipContent a = Add(100);
            Add(100); Add(100);
            Send(_media.AddPlaceholder(50));
            Assert.Equal(299, logic.GetMaxTimeWhitoutPlaceholder());
            Text(90, 110); Text(310, 319);
            // Media of 40 frames added at 300 pushes the text 310..319 40 frames later to 350..359
            // and leaves 90..110 alone; the call given only the values 0 and 99 yields no change.
            Assert.Equal("350-359", Changes(logic.FindTextAnimationByMediaAudioAdd(300, 40, null, null)));
            Assert.Empty(logic.FindTextAnimationByMediaAudioAdd(null, null, 0, 99));

            // The transition joins v1 and v2; moving v0 to the end makes them clips 0 and 1, and
            // UpdateTransitionRelationIndex renumbers the transition to match.
            AddTransitionContent t = Transition(1);
            Send(_media.MoveClip(0, 2));
            logic.UpdateTransitionRelationIndex();
            Assert.Equal((0, 1), (t.Index_A, t.Index_B));
        }
    }
}
