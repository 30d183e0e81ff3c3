/*
 * Drives the simple track's audio, text and animation logic directly, building a command object
 * field by field only where a test needs one. Each test starts from a new static
 * TrackUtil.Timeline with empty tracks at levels 1 and 2 (the "Track1" and "Track2" the tests
 * name). It adds clips through AudioLogic or a TextAnimationLogic, then checks the amounts the
 * Can* checks clamp to, the cut or delete entities the finders report and the command names
 * produced. It also checks that applying the inverse values puts a clip back. Tests in the "Host"
 * collection don't run in parallel, so none of them sees another's timeline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Bridge.SingleFlow.Project.Track;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>Audio, text and animation clips of the simple track, through the logic calls their commands make.</summary>
    [Collection("Host")]
    public class AudioTextAnimationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these logic objects, like the timeline set
        /// up below, are new in every test.
        /// </summary>
        private readonly AudioLogic _audio = new AudioLogic();
        private readonly TextLogic _text = new TextLogic();
        private readonly AnimationLogic _animation = new AnimationLogic();

        public AudioTextAnimationTests()
        {
            // TrackUtil.Timeline is static and read by every logic call, so it is replaced before
            // each test; the Level 1 and Level 2 tracks are the ones Clip's level argument and
            // Tracks[0] and Tracks[1] refer to.
            TrackUtil.Timeline = TrackUtil.NewTimeline();
            TrackUtil.Timeline.Tracks.Add(new AddTrackContent { Level = 1, Segments = new List<AddClipContent>() });
            TrackUtil.Timeline.Tracks.Add(new AddTrackContent { Level = 2, Segments = new List<AddClipContent>() });
        }

        /// <summary>
        /// Adds an audio clip at frame start that takes duration frames of the 200-frame a.mp3 from
        /// inPoint, and returns Item1, the clip content; the rest of the result is dropped.
        /// </summary>
        private AudioClipContent Audio(int start, int inPoint, int duration, int sourceLength = 200) =>
            _audio.AddAudio(start, new MaterialModel { SourceFileAddress = "a.mp3", FpsLength = sourceLength }, inPoint, duration, 1, false).Item1;

        /// <summary>
        /// End is inclusive, so begin 0 and end 49 ask for 50 frames; Item1 is the added clip.
        /// </summary>
        private AddClipContent Clip(TextAnimationLogic logic, MaterialType type, int level, int begin, int end) =>
            logic.AddClipByMaterial(new MaterialModel { _Type = type }, begin, end - begin + 1, level).Item1;

        /// <summary>
        /// Lists the command names of all the models in order, for example
        /// "CM_TEXT_DELETE,CM_TEXT_ADD", so a test checks both which commands came out and how
        /// many.
        /// </summary>
        private static string Names(params CommandModel[] models) => string.Join(",", models.SelectMany(m => m.Commands).Select(c => c.Command));

        [Fact]
        public void AudioTrim_moves_the_edges_cuts_the_clip_it_grows_over_and_the_inverse_trim_restores_it()
        {
            // a covers 0..99 and b 120..169. Asking for 5 more frames on the left and 40 on the
            // right clamps left to 0 because In is already 0, while right stays 40, taking a's end
            // to 139.
            AudioClipContent a = Audio(0, 0, 100), b = Audio(120, 0, 50);
            Assert.True(Unitity.AudioCanTrim(a, -5, 40, out int left, out int right));
            Assert.Equal((0, 40), (left, right)); // no frames before In 0

            // That end overlaps b's frames 120..139, so the finder reports one TrimLeft of 20
            // frames on b; applying it moves b to begin at 140 with In 20, and a's Out follows its
            // end to 139.
            AudioOperEntity cut = Assert.Single(_audio.FindTrimDeleteClipByTrim(a, left, right));
            Assert.Equal((AudioOperAction.TrimLeft, 20, b), (cut.Action, cut.Change, cut.ClipContent));
            Assert.Equal("CM_AUDIO_ALTER", Names(_audio.TrimAudio(a, left, right)));
            _audio.TrimAudio(b, cut.Change, 0);
            Assert.Equal((0, 139, "139"), (a.ClipData.BeginTime, a.ClipData.EndTime, a.ClipData.Out));
            Assert.Equal((140, "20"), (b.ClipData.BeginTime, b.ClipData.In));

            // Trimming by the negated amounts is the undo: a is back to 0..99 with Out 99 and 100
            // frames.
            _audio.TrimAudio(a, -left, -right);
            Assert.Equal((99, "99", 100), (a.ClipData.EndTime, a.ClipData.Out, a.ClipData.Duration));
        }

        [Fact]
        public void AudioMove_places_the_clip_cuts_what_it_lands_on_and_moving_it_back_restores_it()
        {
            // b is 120..169 with In 10. Moved to 50 it would cover 50..99, the last 50 frames of
            // a, so the finder reports an Out change of -50 on a, leaving a at 0..49.
            AudioClipContent a = Audio(0, 0, 100), b = Audio(120, 10, 50);
            Assert.True(Unitity.AudioCanMove(b, 50, out int begin, out int end));
            Assert.Equal((50, 99), (begin, end));
            AudioOperEntity cut = Assert.Single(_audio.FindTrimDeleteClipByMove(b, begin, end));
            Assert.Equal((AudioOperAction.Out, -50, a), (cut.Action, cut.Change, cut.ClipContent));

            _audio.MoveClip(b, begin, end);
            Assert.Equal((50, 99, "10"), (b.ClipData.BeginTime, b.ClipData.EndTime, b.ClipData.In));

            // The overload with begin 120 and In and Out 10..59 puts b back where it was; a move
            // to the frame it already starts at is then refused.
            _audio.MoveClip(b, 120, 10, 59);
            Assert.Equal((120, 169), (b.ClipData.BeginTime, b.ClipData.EndTime));
            Assert.False(Unitity.AudioCanMove(b, 120, out _, out _));
        }

        [Fact]
        public void AudioEdit_sets_volume_and_fades_within_the_clip_and_neutral_values_remove_them()
        {
            // Fades of 80 and 80 don't fit in 100 frames: the fade-in keeps 80 and the fade-out
            // gets the remaining 20, with the volume at 0.5.
            AudioClipContent a = Audio(0, 0, 100);
            _audio.ChangeAudioProperties(a, 0.5, 80, 80);
            _audio.GetAudioEffect(a.Effects, out int fadeIn, out int fadeOut, out double volume);
            Assert.Equal((80, 20, 0.5), (fadeIn, fadeOut, volume)); // the fades share the 100 frames

            // Full volume and no fades leave nothing to keep, so all the clip's effects go,
            // through a single CM_AUDIO_EFFECTS command.
            Assert.Equal("CM_AUDIO_EFFECTS", Names(_audio.ChangeAudioProperties(a, 1, 0, 0)));
            Assert.Empty(a.Effects);
        }

        [Fact]
        public void SetAudioSpeedReverse_changes_the_length_and_direction_and_the_earlier_speed_restores_them()
        {
            // A 200-frame clip at frame 30. At 2x it lasts 100 frames, so it ends at 30 + 100 - 1
            // = 129, and with reverse set the resource becomes "-2:a.mp3" played through timewarp.
            AudioClipContent a = Audio(30, 0, 200);
            Assert.True(Unitity.CanAudioSpeed(a, 2, out double srcSpeed, out _, out int srcLength, out int length, out double realSpeed));
            Assert.Equal((1.0, 200, 100, 2.0), (srcSpeed, srcLength, length, realSpeed));

            CommandModel command = _audio.SpeedAudio(a, length, 2, realSpeed, true);
            Assert.Equal(("-2:a.mp3", "timewarp", 129), (a.ClipData.Resource, a.ClipData.MltService, a.ClipData.EndTime));
            // A new folder under the temp path, created before it is given to the container as its
            // log folder and its other folder arguments.
            string folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var cpp = new CPPContainer(new Log4NetImpl(folder), folder, null, AppDomain.CurrentDomain.BaseDirectory, folder);
            try
            {
                // StopAll runs in finally so the container is stopped even when Send throws.
                cpp.Send(EPort.CutMain, command, 10000);
            }
            finally
            {
                cpp.StopAll();
            }

            // Speed 1 with the earlier 200 frames and reverse off restores the plain resource and
            // avformat, ending at 30 + 200 - 1 = 229.
            _audio.SpeedAudio(a, srcLength, srcSpeed, 1, false);
            Assert.Equal(("a.mp3", "avformat", 229), (a.ClipData.Resource, a.ClipData.MltService, a.ClipData.EndTime));
        }

        [Fact]
        public void TextTrim_and_AnimationTrim_stop_at_the_next_clip_and_at_frame_0()
        {
            // t1 is 0..49 and a text 60..99 follows on level 1; the animation is 10..59 on level
            // 2. Asking t1 for 30 more frames on the right clamps to 10, ending at 59 just before
            // the next text, and its BlankLength then reads "0".
            AddClipContent t1 = Clip(_text, MaterialType.Text, 1, 0, 49), animation = Clip(_animation, MaterialType.Animation, 2, 10, 59);
            Clip(_text, MaterialType.Text, 1, 60, 99);
            Assert.True(TextAnimationLogic.CanTrim(t1, 0, 30, 200, out int left, out int right));
            Assert.Equal((0, 10), (left, right));
            Assert.Equal("CM_TEXT_ALTER", Names(_text.TrimClip(t1, 1, right)));
            Assert.Equal((59, "59", "0"), (t1.EndTime, t1.Out, t1.BlankLength));

            // On the left the animation can gain only the 10 frames down to frame 0, so -30
            // becomes -10; it then begins at 0 with Out still 59.
            Assert.True(TextAnimationLogic.CanTrim(animation, -30, 0, 200, out left, out _));
            Assert.Equal(-10, left);
            Assert.Equal("CM_ANIMATION_ALTER", Names(_animation.TrimClip(animation, 0, left)));
            Assert.Equal((0, "59"), (animation.BeginTime, animation.Out));
        }

        [Fact]
        public void TextMove_and_AnimationMove_cut_what_they_partly_cover_on_the_other_track_and_delete_what_they_cover_whole()
        {
            // t1 is 0..49 on Track1 and t3 0..79 on Track2. t1 moved to 40 on Track2 would cover
            // 40..89, so t3 is trimmed to 0..39; the animation moved to 100 covers 100..199 and so
            // all of small's 120..140, which is deleted instead.
            AddClipContent t1 = Clip(_text, MaterialType.Text, 1, 0, 49), t3 = Clip(_text, MaterialType.Text, 2, 0, 79);
            AddClipContent animation = Clip(_animation, MaterialType.Animation, 1, 100, 199), small = Clip(_text, MaterialType.Text, 2, 120, 140);
            TextAnimationEntity cut = Assert.Single(TextAnimationLogic.FindTrimAndDeleteByMove(t1, 40, "Track2"));
            Assert.Equal((TextAnimationAction.Trim, t3, 0, 39), (cut.Action, cut.ClipContent, cut.BeginTime, cut.EndTime));
            TextAnimationEntity covered = Assert.Single(TextAnimationLogic.FindTrimAndDeleteByMove(animation, 100, "Track2"));
            Assert.Equal((TextAnimationAction.Delete, small), (covered.Action, covered.ClipContent));
            // The commands that delete them tell texts as Text_Attachment or VideoTitle, animations as subtitle.
            Assert.Equal((MaterialType.Text_Attachment, MaterialType.VideoTitle, MaterialType.subtitle), (small.RawModel._Type, t3.RawModel._Type, animation.RawModel._Type));

            // MoveClip takes t1 off Track1's segments and onto Track2's with its new times 40..89.
            _text.MoveClip(t1, 40, "Track2");
            Assert.Equal(("Track2", 40, 89), (t1.TrackID, t1.BeginTime, t1.EndTime));
            Assert.Contains(t1, TrackUtil.Timeline.Tracks[1].Segments);
            Assert.DoesNotContain(t1, TrackUtil.Timeline.Tracks[0].Segments);

            // The times are set back first; AlterClip then only changes the track, returning t1 to
            // Track1's segments.
            t1.BeginTime = 0;
            t1.EndTime = 49;
            _text.AlterClip(t1, "Track1"); // as MoveTextCommand's undo puts it back
            Assert.Contains(t1, TrackUtil.Timeline.Tracks[0].Segments);
            Assert.DoesNotContain(t1, TrackUtil.Timeline.Tracks[1].Segments);
        }

        [Fact]
        public void DeleteEmptyTrack_moves_a_caption_down_and_its_undo_reports_the_track_it_is_back_on()
        {
            // The caption begins on Track2, so its source level and track ID are read from it
            // before the command is built.
            AddClipContent caption = Clip(_text, MaterialType.Text, 2, 0, 49);
            var tracks = new List<object>();
            // AlterTextAnimationTrackCommand with the fields its constructor sets (its base takes its services from WPF).
            var command = EditStatusRecentTests.Without<AlterTextAnimationTrackCommand>(("_clipContent", caption), ("_trackLevel", 1), ("_srcTrackLevel", caption.GetTrackLevel()),
                ("_srcTrackID", caption.TrackID), ("_afterExecCmd", (Action<ProjectOperEntity>)(e => tracks.Add(e.Tag))));
            // Execute takes the caption to level 1 and UnExecute brings it back; each following
            // AfterExecuteCmd passes its entity's Tag to the callback, giving "Track1" and then
            // "Track2".
            command.Execute();
            command.AfterExecuteCmd();
            command.UnExecute();
            command.AfterExecuteCmd();
            Assert.Equal(new object[] { "Track1", "Track2" }, tracks);
            Assert.Contains(caption, TrackUtil.Timeline.Tracks[1].Segments);
        }

        [Fact]
        public void Undoing_a_paste_that_added_a_track_takes_the_pasted_clip_off_it_before_the_track_goes()
        {
            // Both kinds run on the same timeline: the first UnExecute brings it back to two
            // tracks, so Tracks[2] is again the track the second paste adds.
            foreach (MaterialType kind in new[] { MaterialType.Text, MaterialType.Animation })
            {
                var pasted = new AddClipContent { ID = "pasted", TrackID = "Track3", BeginTime = 0, EndTime = 49, RawModel = new MaterialModel { _Type = kind } };
                // The paste with the steps its InitCommand builds when both tracks are busy (their base takes its services from WPF).
                var steps = new List<BaseCommand> { EditStatusRecentTests.Without<TrackAddCommand>(("_addTrackCommand", EditStatusRecentTests.Without<AddTrackCommand>())) };
                BaseCommand paste = kind == MaterialType.Text
                    ? EditStatusRecentTests.Without<PasteTextClipsCommand>(("_commands", steps), ("_textCommands", new List<AddTextCommand> { EditStatusRecentTests.Without<AddTextCommand>(("_clipContent", pasted)) }))
                    : (BaseCommand)EditStatusRecentTests.Without<PasteAnimationClipsCommand>(("_commands", steps), ("_animationCommands", new List<AddAnimationCommand> { EditStatusRecentTests.Without<AddAnimationCommand>(("_clipContent", pasted)) }));
                // Execute runs the track-adding step and then puts the pasted clip on the new
                // third track, which holds only that clip.
                paste.Execute();
                AddTrackContent added = TrackUtil.Timeline.Tracks[2];
                Assert.Equal(new[] { pasted }, added.Segments);

                // UnExecute removes the clip from that track's segments as well as dropping the
                // track, so the captured track object is left empty and the timeline has two
                // tracks again.
                paste.UnExecute();
                Assert.Equal(2, TrackUtil.Timeline.Tracks.Count);
                Assert.Empty(added.Segments);
            }
        }

        [Fact]
        public void TextEdit_rebuilds_the_clip_in_place_and_a_deleted_clip_cannot_be_edited()
        {
            // A delete followed by an add is the edit that rebuilds the text: the two commands
            // come out in that order and t1 is the only clip of Track1 afterwards.
            AddClipContent t1 = Clip(_text, MaterialType.Text, 1, 0, 49);
            Assert.True(Unitity.ExistsText(t1));
            Assert.Equal("CM_TEXT_DELETE,CM_TEXT_ADD", Names(_text.DeleteClip(t1), _text.AddClip(t1)));
            Assert.Equal(new[] { t1 }, TrackUtil.Timeline.Tracks[0].Segments);

            // Once deleted, ExistsText reports the clip as gone, which is the check that refuses
            // an edit of it.
            _text.DeleteClip(t1);
            Assert.False(Unitity.ExistsText(t1));
        }

        [Fact]
        public void AnimationEdit_sets_position_and_size_and_the_earlier_values_restore_them()
        {
            AddClipContent clip = Clip(_animation, MaterialType.Animation, 1, 0, 99);
            // src is the untouched state, scale 1 and no offset; applying dest and then going from
            // dest back to src is the edit and its undo.
            var src = new ResizeEditPropertiesModel { Scale_X = 1, Scale_Y = 1 };
            var dest = new ResizeEditPropertiesModel { Transform_X = 0.25, Transform_Y = 0.5, Scale_X = 2, Scale_Y = 2 };
            Assert.Equal("CM_ANIMATION_ALTER", Names(_animation.EditProperty(clip, src, dest)));
            Assert.Equal((0.25, 0.5, 2.0), (clip.Resize.Transform_X, clip.Resize.Transform_Y, clip.Resize.Scale_X));

            _animation.EditProperty(clip, dest, src);
            Assert.Equal((0.0, 1.0), (clip.Resize.Transform_X, clip.Resize.Scale_X));
        }

        [Fact]
        public void Audio_trims_stop_at_the_source_and_the_minimum_length()
        {
            // The clip takes frames 100..149 of the 200-frame source, so its right edge can grow
            // by 50 at most, up to frame 199.
            AudioClipContent a = Audio(0, 100, 50); // frames 100..149 of 200
            _audio.CanTrim(a.ClipData, 0, 500, out _, out int right);
            Assert.Equal(50, right); // up to the source's last frame 199
            // At 2x the source spans 100 frames and the clip already uses all of them, so no
            // growth is left and AudioCanTrim refuses the change.
            _audio.SpeedAudio(a, 100, 2, 2, false);
            _audio.CanTrim(a.ClipData, 0, 500, out _, out right);
            Assert.Equal(0, right); // at 2x the source has 100 frames
            Assert.False(Unitity.AudioCanTrim(a, 0, 500, out _, out _));

            // Shrinking stops at one frame: the clip is 100 frames long at 2x, so -1000 becomes
            // -99.
            _audio.CanTrim(a.ClipData, 0, -1000, out _, out right);
            Assert.Equal(-99, right); // one frame is left
        }

        [Fact]
        public void Audio_speed_out_of_range_is_refused_and_a_speed_of_zero_only_reverses()
        {
            AudioClipContent a = Audio(0, 0, 200);
            // 20x and 0.05x are outside the accepted speeds; speed 0 passes and, given with
            // reverse set, keeps all 200 frames (end 199) and only flips the resource to
            // "-1:a.mp3".
            Assert.False(Unitity.CanAudioSpeed(a, 20, out _, out _, out _, out _, out _));
            Assert.False(Unitity.CanAudioSpeed(a, 0.05, out _, out _, out _, out _, out _));

            Assert.True(Unitity.CanAudioSpeed(a, 0, out _, out _, out _, out int length, out _));
            _audio.SpeedAudio(a, length, 0, 1, true);
            Assert.Equal(("-1:a.mp3", 199), (a.ClipData.Resource, a.ClipData.EndTime));
        }

        [Fact]
        public void Audio_fades_follow_a_trim_and_a_split_drops_the_cut_edge_fades()
        {
            // 100 frames with fades of 30 and 60. After the right edge loses 50 frames, updating
            // the effects keeps the fade-in at 30 and cuts the fade-out to the 20 frames left.
            AudioClipContent a = Audio(0, 0, 100);
            _audio.ChangeAudioProperties(a, 1, 30, 60);
            _audio.TrimAudio(a, 0, -50);
            _audio.UpdateAudioEffects(a, false);
            _audio.GetAudioEffect(a.Effects, out int fadeIn, out int fadeOut, out _);
            Assert.Equal((30, 20), (fadeIn, fadeOut));

            // back is the part after a split at 50: it takes a's effects with the split flag, and
            // updating a with the flag drops a's fade-out; back gets no fade-in but keeps the
            // 20-frame fade-out.
            AudioClipContent back = Audio(50, 50, 50);
            _audio.AddAudioEffects(back, a.Effects, true);
            _audio.UpdateAudioEffects(a, true);
            _audio.GetAudioEffect(a.Effects, out _, out fadeOut, out _);
            _audio.GetAudioEffect(back.Effects, out fadeIn, out int backOut, out _);
            Assert.Equal((0, 0, 20), (fadeOut, fadeIn, backOut));
        }

        [Fact]
        public void Audio_added_in_a_clip_cuts_it_and_ends_before_the_next()
        {
            // a is 0..99 and b 150..199. Added at 60, audio can run only to 149, before b, so the
            // 200 frames asked for become 90; a's Out moves back 40 frames so it ends at 59, an
            // add at 150 deletes b, and the start offered for frame 160 is 200, right after b.
            AudioClipContent a = Audio(0, 0, 100), b = Audio(150, 0, 50);
            int duration = 200;
            Assert.True(_audio.CanAdd(60, ref duration));
            Assert.Equal(90, duration);
            AudioOperEntity cut = Assert.Single(_audio.FindTrimDeleteAudioByAddAudio(60));
            Assert.Equal((AudioOperAction.Out, -40, a), (cut.Action, cut.Change, cut.ClipContent));
            Assert.Equal(AudioOperAction.Delete, Assert.Single(_audio.FindTrimDeleteAudioByAddAudio(150)).Action);
            Assert.Equal(200, _audio.GetAudioAddStartTime(160));
        }

        [Fact]
        public void Texts_past_an_audio_end_brought_in_are_cut_or_deleted()
        {
            // The audio covers 0..99 and the video track 0..99, its second half a placeholder;
            // early is 0..79 on level 1 and late 60..99 on level 2. With the end at 149 no text
            // reaches past it; with the end at 59, early is cut to end at 59 and late, wholly past
            // it, is deleted.
            AudioClipContent a = Audio(0, 0, 100);
            TrackUtil.Timeline._videos.Add(new AddClipContent { BeginTime = 0, EndTime = 49 });
            TrackUtil.Timeline._videos.Add(new AddClipContent { BeginTime = 50, EndTime = 99, PlaceholderMedia = true });
            AddClipContent early = Clip(_text, MaterialType.Text, 1, 0, 79), late = Clip(_animation, MaterialType.Animation, 2, 60, 99);
            Assert.Empty(AudioLogic.FindTextAnimationsPast(a, 149));
            List<TextAnimationEntity> changes = AudioLogic.FindTextAnimationsPast(a, 59);
            Assert.Equal(2, changes.Count);
            Assert.Contains(changes, c => c.ClipContent == early && c.Action == TextAnimationAction.Update && c.EndTime == 59);
            Assert.Contains(changes, c => c.ClipContent == late && c.Action == TextAnimationAction.Delete);

            // Shrinking early from the right stops at one frame, so -200 becomes -79; the timeline
            // has no track at level 5, and adding there throws.
            Assert.True(TextAnimationLogic.CanTrim(early, 0, -200, 200, out _, out int right));
            Assert.Equal(-79, right); // one frame is left
            Assert.Throws<InvalidOperationException>(() => _text.AddClipByMaterial(new MaterialModel(), 0, 10, 5));
        }

        [Fact]
        public void Pasted_text_fits_before_the_next_clip_of_its_track_and_a_trim_stops_at_the_timeline_end()
        {
            // first is 0..49 and second 100..149, both on Track1. At 50, 80 frames would run into
            // second, so only 50 fit; at 120 second is in the way, while on level 3, a track not
            // there yet, the 10 frames fit whole.
            AddClipContent first = Clip(_text, MaterialType.Text, 1, 0, 49), second = Clip(_animation, MaterialType.Animation, 1, 100, 149);
            Assert.True(Unitity.TextAnimationCanAdd(50, 1, 80, out int duration));
            Assert.Equal(50, duration);
            Assert.False(Unitity.TextAnimationCanAdd(120, 1, 10, out _));
            Assert.True(Unitity.TextAnimationCanAdd(120, 3, 10, out duration)); // a track still to be added
            Assert.Equal(10, duration);
            // The range 40..70 gives both clips of Track1, and the single gap frame 50 gives none.
            Assert.Equal(new[] { first, second }, new TrackLogic().FindTextAnimations(40, 70, "Track1"));
            Assert.Empty(new TrackLogic().FindTextAnimations(50, 50, "Track1"));

            // With no video clip, second's end 149 is the timeline's last frame and its right edge
            // can't grow; a video 0..199 lets it take the full 30 frames, to 179.
            Assert.False(Unitity.TextAnimationCanTrim(second, 0, 30, out _, out _)); // it ends the timeline
            TrackUtil.Timeline._videos.Add(new AddClipContent { BeginTime = 0, EndTime = 199 });
            Assert.True(Unitity.TextAnimationCanTrim(second, 0, 30, out _, out int right));
            Assert.Equal(30, right);
        }
    }
}
