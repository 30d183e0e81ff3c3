/*
 * Builds a project with a main media track, an audio track and two attached media tracks, adds
 * clips and pushes clip-edit commands through the shared undo history, then compares each track's
 * layout string with the expected one. Push, Layout, Notify, _history and _events come from the
 * base class, so every test reads state after each command has run. A command builder that returns
 * null stands for a refused edit, and the tests assert nothing changed. Undo checks confirm that
 * each pushed command restores the layout and the clip properties it touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bll.Services;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Project;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Project;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.Impl;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Crop;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.OperationFlow.ProfessionalTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.PropertyEdit.PropertyEditCacheController;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effects;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// Clip edits of the professional track (PTProject media/main track, audio and text jobs): the commands MedisOper, MainTrackOper,
    /// AudioOper, TextOper and the Video/Image factories build, run through the undo stack on the ProfessionalBatchProcessor stand-in.
    /// </summary>
    [Collection("Host")]
    public class ProfessionalClipEditTests : ProfessionalTestBase
    {
        /// <summary>
        /// In the tests, clips added with no track id and no music type land on Track1 and music on
        /// Track2, while Track3 and Track4 take attached media.
        /// </summary>
        public ProfessionalClipEditTests()
        {
            NewProject();
            Push(TrackOper.AddMediaTrack(Notify));
            Push(TrackOper.AddAudioTrack(Notify));
            Push(TrackOper.AddMediaTrack(Notify));
            Push(TrackOper.AddMediaTrack(Notify));
        }

        /// <summary>The id of the clip made of the material.</summary>
        private string Add(string trackId, int time, MaterialModel material) => Add(trackId, time, new[] { material }).Single().ID;

        /// <summary>
        /// Single throws unless exactly one clip was made from the material, so each test gives its
        /// materials distinct ids.
        /// </summary>
        private static AddClipContent Clip(string materialId) => Clips().Single(c => c.RawModel.ID == materialId);

        [Fact]
        public void A_media_trim_on_an_attached_track_is_undone_and_moves_go_to_other_tracks_at_a_time()
        {
            // Read against the layout strings below, each entry is the material id, then its first
            // and last timeline frame, then its first and last source frame.
            string a = Add(null, 0, Material("a", 100));
            Add(null, 1000, Material("b", 100));
            string c = Add("Track3", 30, Material("c", 100));

            // Trimming 10 at the start and -20 at the end moves c from 30-129 to 40-109 and its
            // source range from 0-99 to 10-79.
            Push(MedisOper.MediaTrim(c, "Track3", 10, -20, Notify));
            Assert.Equal("c:40-109:10-79", Layout("Track3"));
            _history.Undo();
            Assert.Equal("c:30-129:0-99", Layout("Track3"));

            Push(MedisOper.MediaMove(c, "Track3", 200, "Track4", Notify));
            Assert.Equal("", Layout("Track3"));
            Assert.Equal("c:200-299:0-99", Layout("Track4"));
            // "a" leaves the main track: "b" moves up, and "c" (after it) follows.
            Push(MainTrackOper.MoveMedia(a, 0, "Track3", Notify));
            // b was added at 1000 but sat right after a at 100, so the main track keeps no gaps;
            // once a leaves, b drops to 0 and c on Track4 shifts back by the same 100 frames, from
            // 200 to 100.
            Assert.Equal("b:0-99:0-99", Layout("Track1"));
            Assert.Equal("a:0-99:0-99", Layout("Track3"));
            Assert.Equal("c:100-199:0-99", Layout("Track4"));
            // d is added to the main track and moved to 200, but it lands at 100, straight after
            // b, because the main track closes the gap.
            Push(MainTrackOper.MoveMedia(Add(null, 0, Material("d", 50)), 200, "Track1", Notify));
            Assert.Equal("b:0-99:0-99 d:100-149:0-49", Layout("Track1"));
            Assert.Equal(ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent, _events.Last().EventType);
        }

        [Fact]
        public void Property_edits_change_the_clip_or_all_of_its_kind_on_its_track_and_undo_puts_them_back()
        {
            string a = Add(null, 0, Material("a", 100));
            Add(null, 1000, Material("b", 100));
            string p = Add("Track3", 0, Material("p", 0, MaterialType.Pictures, MediaType.Pictures));
            Add("Track3", 200, Material("q", 0, MaterialType.Pictures, MediaType.Pictures));

            // The trailing 40 is the playhead; the test reads it back as the seek event's time,
            // and the last event carries the edited clip.
            Push(MedisOper.SetMedisLocationScale(Clip("a"), null, new ResizeEditPropertiesModel { Transform_X = 0.5, Scale_X = 2 }, Notify, 40));
            Assert.Equal(2, Clip("a").Resize.Scale_X);
            Assert.Equal(40, ((PreviewSeekEntity)_events.Last(e => e.EventType == ProfessionalTrackEventType.UpdateSeekFrameEvent).EventData).SeekTime);
            Assert.Equal(a, ((List<AddClipContent>)_events.Last().EventData).Single().ID);
            // With keyframes, the one at the playhead.
            new EffectsLogic(TrackLogic.Timeline).SetKeyFrame(a, 0, new ResizeEditPropertiesModel());
            // Once the clip has a keyframe, the same edit goes into the keyframe at the playhead
            // (40) and leaves Resize as it was.
            Push(MedisOper.SetMedisLocationScale(Clip("a"), null, new ResizeEditPropertiesModel { Scale_X = 3 }, Notify, 40));
            Assert.Equal(3, Clip("a").KeyFrames[40].Scale_X);
            // IsApplyAll carries the flip over to b as well, the other clip on the main track.
            Push(VideoCommandFactory.BuildEditVideoBasicPropertiesCmd(0, Clip("a"), null, new MedisBasicEditPropertiesModel { FlipH = true, MediaRotation = 90, IsApplyAll = true }, Notify));
            Assert.True(Clip("a").AttributeInfo.FlipH && Clip("b").AttributeInfo.FlipH);
            // Only b gets the LUT, stored under its label "warm"; a keeps none.
            Push(VideoCommandFactory.BuildEditVideoColorPropertiesCmd(0, Clip("b"), null, new MedisRotationEditPropertiesModel { Brightness = 0.3f, LUTItem = new LabelledValue<string>("warm", "warm.cube") }, Notify));
            Assert.Equal("warm", Clip("b").AttributeInfo.LUT3D);
            Assert.Null(Clip("a").AttributeInfo.LUT3D);
            Push(MedisOper.MedisCropEdit(new CropEditEntity { ClipContent = Clip("a"), DestProperties = new CropEditModel { Left = "10" } }, 0, Notify));
            Assert.Equal("10", Clip("a").EffectIds.Single(f => f.FilterType == "Crop").Property["Left"]);
            Push(MedisOper.SetMediaMute(a, "Track1", true, Notify));
            Assert.Null(MedisOper.SetMediaMute(a, "Track1", true, Notify));
            // Fades of 80 each on the 100-frame clip b come back as 50 each, half its length.
            Push(MedisOper.SetClipAudioProperties(Clip("b"), null, new AudioEditPropertiesModel { VolumeGain = "0.5", FadeIn = 80, FadeOut = 80 }, Notify));
            ClipHelper.GetAudio(Clip("b").EffectIds, out double gain, out int fadeIn, out int fadeOut);
            Assert.Equal(new[] { 0.5, 50, 50 }, new[] { gain, fadeIn, fadeOut });

            // A picture's length on an attached track stops at the next clip.
            Push(ImageCommandFactory.BuildEditAttachTrackImageBasicPropertiesCmd(0, Clip("p"), null, new MedisBasicEditPropertiesModel { Frames = 500 }, Notify));
            // p asked for 500 frames but ends at 199, the frame before q starts at 200; q keeps
            // 125 frames, the length a picture gets when added.
            Assert.Equal("p:0-199:0-199 q:200-324:0-124", Layout("Track3"));
            for (int i = 0; i < 8; i++)
                _history.Undo();
            Assert.Equal("p:0-124:0-124 q:200-324:0-124", Layout("Track3"));
            Assert.Null(Clip("a").Resize);
            Assert.Null(Clip("a").KeyFrames);
            Assert.Null(Clip("b").AttributeInfo);
            Assert.Empty(Clip("a").EffectIds);
        }

        [Fact]
        public void Speed_and_reverse_change_a_main_clips_length_and_what_follows_moves_with_it()
        {
            string a = Add(null, 0, Material("a", 100));
            Add(null, 1000, Material("b", 50));
            Add("Track3", 120, Material("c", 50));

            // At speed 2 a plays 50 frames; b follows at 50, and c on Track3 moves back by the
            // same 50 frames, from 120 to 70.
            Push(MedisOper.SetMediaSpeed(a, "Track1", 2, Notify));
            Assert.Equal("a:0-49:0-49 b:50-99:0-49", Layout("Track1"));
            Assert.Equal("c:70-119:0-49", Layout("Track3"));
            // A start trim of 10 takes the source range to 10-49 and shortens a to 40 frames; b
            // moves up to 40.
            Push(MainTrackOper.TrimMainTrackMedia(a, 10, 0, Notify));
            Assert.Equal("a:0-39:10-49 b:40-89:0-49", Layout("Track1"));
            Push(MainTrackOper.SetMediaReverse(a, "Track1", Notify));
            Assert.Equal("a:0-39:0-39", Layout("Track1").Split(' ')[0]);
            Assert.Equal("-2:/media/a", Clip("a").Resource);
            // Back at speed 1 and not reversed, a runs 80 frames on source 20-99; b and c move 40
            // frames later.
            Push(MainTrackOper.SetMediaSpeedReverse(a, "Track1", 1, false, Notify));
            Assert.Equal("a:0-79:20-99 b:80-129:0-49", Layout("Track1"));
            Assert.Equal("/media/a", Clip("a").Resource);
            Assert.Equal("c:100-149:0-49", Layout("Track3"));
            // One undo takes back only the speed-and-reverse command, leaving the trimmed,
            // reversed layout.
            _history.Undo();
            Assert.Equal("a:0-39:0-39 b:40-89:0-49", Layout("Track1"));
        }

        [Fact]
        public void Audio_clips_are_trimmed_moved_sped_up_reversed_and_faded()
        {
            string song = Add(null, 0, Material("song", 500, MaterialType.Music));
            Assert.Equal("song:0-499:0-499", Layout("Track2"));

            // The start trim of -5 has nothing to reach before source frame 0, so only the end
            // trim of -100 takes effect.
            Push(AudioOper.AudioTrim(song, "Track2", -5, -100, Notify));
            Assert.Equal("song:0-399:0-399", Layout("Track2"));
            // With no target track the song still leaves Track2, so later calls find its track
            // through Clip.
            Push(AudioOper.AudioMove(song, "Track2", 50, null, Notify));
            Assert.Equal("song:50-449:0-399", Layout(Clip("song").TrackID));
            Assert.NotEqual("Track2", Clip("song").TrackID);
            Push(AudioOper.SetAudioSpeed(song, null, 2, Notify));
            Assert.Equal("song:50-249:0-199", Layout(Clip("song").TrackID));
            // Speed 20 is refused.
            Assert.Null(AudioOper.SetAudioSpeed(song, null, 20, Notify));
            Push(AudioOper.SetAudioSpeedReverse(song, null, 2, true, Notify));
            Assert.Equal("-2:/media/song", Clip("song").Resource);
            Push(AudioOper.AudioEdit(Clip("song"), null, new AudioEditPropertiesModel { VolumeGain = "1", FadeIn = 150, FadeOut = 20 }, Notify));
            // The clip shrinks from 200 to 100 frames, and the 150-frame fade-in is cut to 50
            // while the 20-frame fade-out stays.
            Push(AudioOper.AudioTrim(song, null, 0, -100, Notify));
            ClipHelper.GetAudio(Clip("song").EffectIds, out _, out int fadeIn, out int fadeOut);
            Assert.Equal(new[] { 50, 20 }, new[] { fadeIn, fadeOut });
            Push(AudioOper.SetAudioReverse(song, null, Notify));
            Assert.Equal("2:/media/song", Clip("song").Resource);
        }

        [Fact]
        public void Texts_are_edited_placed_reset_trimmed_and_moved_and_a_main_track_title_pushes_what_follows()
        {
            string t = Add(null, 0, Material("t", 0, MaterialType.Text));
            string track = Clip("t").TrackID;
            var html = new TextEditPropertiesModel { HtmlContent = "<p>Hi</p>", FullScreenHtmlContent = "<p>Hi!</p>" };

            // Only HtmlContent is stored in the text's effect, not the full-screen content.
            Push(TextOper.TextEdit(Clip("t"), null, html, Notify, 10));
            Assert.Equal("<p>Hi</p>", Clip("t").EffectIds.Single().Property["HtmlContent"]);
            Push(TextOper.SetTextLocationScale(Clip("t"), null, new ResizeEditPropertiesModel { Scale_Y = 3 }, Notify, 10));
            Push(TextOper.ResetText(10, Clip("t"), null, new TextEditPropertiesModel { HtmlContent = "<p>Text</p>" }, Notify));
            Assert.Null(Clip("t").Resize);
            Assert.Equal("<p>Text</p>", Clip("t").EffectIds.Single().Property["HtmlContent"]);
            // Undoing the reset brings back the Scale_Y of 3 set before it.
            _history.Undo();
            Assert.Equal(3, Clip("t").Resize.Scale_Y);

            // The text starts at 0-124; moving its start by 25 and its end by 10 gives 25-134, and
            // its source range starts again at 0, 110 frames long.
            Push(TextOper.TextTrim(t, track, 25, 10, Notify));
            Assert.Equal("t:25-134:0-109", Layout(track));

            string title = Add(null, 0, Material("title", 0, MaterialType.Title));
            Add(null, 1000, Material("v", 50));
            // The title sat before v; moved to 200 it lands straight after v's 50 frames, because
            // the main track closes the gap.
            Push(TextOper.MainTrackTextMove(title, "Track1", 200, "Track1", Notify));
            Assert.Equal("v:0-49:0-49 title:50-174:0-124", Layout("Track1"));
            // A start trim of -25 lengthens the title from 125 to 150 frames, and it still starts
            // at 50.
            Push(MainTrackOper.TrimMainTrackMedia(title, -25, 0, Notify));
            Assert.Equal("v:0-49:0-49 title:50-199:0-149", Layout("Track1"));
        }

        [Fact]
        public void Locked_or_other_tracks_unknown_clips_and_trims_past_the_source_give_no_command()
        {
            string a = Add(null, 0, Material("a", 100));
            string c = Add("Track3", 0, Material("c", 100));
            Add("Track4", 0, Material("d", 100));
            string before = Layout("Track1") + Layout("Track3") + Layout("Track4");

            // A move onto a locked track, a track of another type, or a place taken, is refused and changes nothing.
            Push(TrackOper.LockTrack(0, "Track4", true, Notify));
            // Track4 is locked and Track2 is an audio track, so both moves return null.
            Assert.Null(MedisOper.MediaMove(c, "Track3", 500, "Track4", Notify));
            Assert.Null(MedisOper.MediaMove(c, "Track3", 500, "Track2", Notify));
            // Track3 at 50 lies inside c's frames 0-99.
            Assert.Null(MainTrackOper.MoveMedia(a, 50, "Track3", Notify));
            Assert.Null(MedisOper.MediaTrim(Clip("d").ID, "Track4", 10, 0, Notify));
            Assert.Equal(before, Layout("Track1") + Layout("Track3") + Layout("Track4"));

            // A trim past the source stops at its ends; one at them changes nothing.
            Assert.Null(MedisOper.MediaTrim(c, "Track3", -10, 50, Notify));
            Push(MedisOper.MediaTrim(c, "Track3", 0, -50, Notify));
            // After the end trim to 0-49, trims of -10 and 80 stop at source frames 0 and 99,
            // putting c back at 0-99.
            Push(MedisOper.MediaTrim(c, "Track3", -10, 80, Notify));
            Assert.Equal("c:0-99:0-99", Layout("Track3"));
            // A picture gets no speed command.
            Assert.Null(MedisOper.SetMediaSpeed(Add("Track3", 150, Material("p", 0, MaterialType.Pictures, MediaType.Pictures)), "Track3", 2, Notify));
            // At half speed c would run to frame 199, past p starting at 150, and the call returns
            // null.
            Assert.Null(MedisOper.SetMediaSpeed(c, "Track3", 0.5, Notify));

            // A clip id not on the timeline, or not on the track named.
            var gone = new AddClipContent { ID = "gone" };
            // a is on Track1, not on the Track3 named here.
            Assert.Null(MedisOper.MediaTrim(a, "Track3", 10, 0, Notify));
            Assert.Null(MedisOper.MediaTrim("gone", null, 10, 0, Notify));
            Assert.Null(MedisOper.MediaMove("gone", null, 10, "Track3", Notify));
            Assert.Null(MainTrackOper.SetMediaReverse("gone", "Track1", Notify));
            Assert.Null(MedisOper.SetMediaMute("gone", null, true, Notify));
            Assert.Null(AudioOper.AudioEdit(gone, null, new AudioEditPropertiesModel(), Notify));
            Assert.Null(TextOper.TextEdit(gone, null, new TextEditPropertiesModel(), Notify, 0));
            Assert.Null(TextOper.ResetText(0, null, null, null, Notify));
        }

        [Fact]
        public void A_main_clip_moved_to_a_free_spot_of_an_attached_track_lands_there_with_slice_relation()
        {
            string a = Add(null, 0, Material("a", 100));
            Add(null, 100, Material("b", 100));
            Add("Track3", 250, Material("c", 100));
            // a is 100 frames long, so at 150 it fills 150-249 and ends just before c at 250.
            Assert.True(Unitity.CheckMainTrackCanMoveToAttachTrack(a, 150, "Track3"));
            Push(MainTrackOper.MoveMedia(a, 150, "Track3", Notify));
            Assert.Equal("b:0-99:0-99", Layout("Track1"));
            Assert.Equal("a:150-249:0-99 c:250-349:0-99", Layout("Track3"));
        }
    }
}
