/*
 * Runs keyframe, clip animation, transition, filter and effect commands against a project with one
 * media track and checks the timeline after each push, undo or redo. Clip and Main look up the
 * clip or track again on every call, so assertions see the timeline as it stands now rather than
 * the objects the tests hold. A null command builder result stands for a refused edit. One test
 * also drives a preview player on the same port to show that the playhead frame it reports is the
 * frame a keyframe lands on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.Models.ProfessionalEntity.ClipAnimation;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Filter;
using SelneTro.Bridge.Models.ProfessionalEntity.Project;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.Models.ProfessionalEntity.Transition;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Project;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.Impl;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.OperationFlow.ProfessionalTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.ClipAnimation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.PreviewService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// The professional track's keyframe, animation, transition, filter and effect jobs (PTProject.*) beneath Application: the
    /// commands the controller builds run through the undo stack on the ProfessionalBatchProcessor engine stand-in.
    /// </summary>
    [Collection("Host")]
    public class ProfessionalEffectsTests : ProfessionalTestBase
    {
        public ProfessionalEffectsTests()
        {
            NewProject();
            Push(TrackOper.AddMediaTrack(Notify));
        }

        /// <summary>
        /// Returns the added clip content itself rather than its id, so tests can hand it straight
        /// to the command builders.
        /// </summary>
        private AddClipContent Add(string trackId, int time, MaterialModel material) => Add(trackId, time, new[] { material }).Single();

        private static AddClipContent Clip(string id) => new TrackLogic().FindClip(id);

        private static ProTrack Main => new TrackLogic().FindTrack(TrackLogic.MainTrackID);

        /// <summary>
        /// A resize at horizontal offset x with unit scale, so tests can tell keyframes apart by
        /// Transform_X alone.
        /// </summary>
        private static ResizeEditPropertiesModel At(double x) => new ResizeEditPropertiesModel { Transform_X = x, Scale_X = 1, Scale_Y = 1 };

        [Fact]
        public void Location_scale_is_the_clips_own_until_it_has_keyframes_added_at_the_playhead_within_the_clip()
        {
            AddClipContent sticker = Add(null, 20, Material("s", 0, MaterialType.Animation));
            // The sticker has no keyframes yet, so the position goes to its Resize; repeating the
            // same value gives no command.
            Push(AnimationOper.SetAnimationLocationScale(sticker, null, At(0.2), Notify, 0));
            Assert.Equal(0.2, Clip(sticker.ID).Resize.Transform_X);
            Assert.Null(AnimationOper.SetAnimationLocationScale(sticker, null, At(0.2), Notify, 0));
            Assert.Null(AnimationOper.SetAnimationLocationScale(null, null, At(0.2), Notify, 0));

            // SetCustomAnimationKeyFrame: a keyframe at the playhead (clip frame 30), shown in the property panel; undo takes it off.
            Push(CommonCommandFactory.CreateEditClipCustomAnimationKeyFrameCommand(50, sticker, null, At(0.3), Notify));
            Assert.Equal(0.3, Clip(sticker.ID).KeyFrames[30].Transform_X);
            Assert.Equal(sticker.ID, ((List<AddClipContent>)_events.Last().EventData).Single().ID);
            _history.Undo();
            Assert.Null(Clip(sticker.ID).KeyFrames);
            _history.Redo();
            // Playhead 60 is clip frame 40; since the clip now has keyframes, the value goes into
            // a new keyframe and Resize stays at 0.2.
            Push(AnimationOper.SetAnimationLocationScale(sticker, null, At(0.4), Notify, 60));
            Assert.Equal(new[] { 30, 40 }, Clip(sticker.ID).KeyFrames.Keys);
            Assert.Equal(0.2, Clip(sticker.ID).Resize.Transform_X);
            // Playhead 19 is before the sticker starts at 20, so there is no command.
            Assert.Null(AnimationOper.SetAnimationLocationScale(sticker, null, At(0.9), Notify, 19));

            // Past the clip the command (always given) changes nothing; a keyframe set to none is taken off.
            string before = Newtonsoft.Json.JsonConvert.SerializeObject(TrackLogic.Timeline);
            Push(CommonCommandFactory.CreateEditClipCustomAnimationKeyFrameCommand(500, sticker, null, At(0.9), Notify));
            Assert.Equal(before, Newtonsoft.Json.JsonConvert.SerializeObject(TrackLogic.Timeline));
            // Null properties at playhead 60 remove the keyframe at clip frame 40, leaving 30.
            Push(CommonCommandFactory.CreateEditClipCustomAnimationKeyFrameCommand(60, sticker, null, null, Notify));
            Assert.Equal(new[] { 30 }, Clip(sticker.ID).KeyFrames.Keys);
        }

        [Fact]
        public void The_professional_player_is_as_long_as_the_last_clip_and_a_keyframe_set_after_a_seek_lies_at_that_frame()
        {
            AddClipContent video = Add(null, 0, Material("v", 100));
            Push(TrackOper.AddMediaTrack(Notify));
            // w runs 150-189 on the new track, so the last frame is 189 and the length is 190.
            Add(TrackLogic.Timeline.Tracks.Last().ID, 150, Material("w", 40));
            // The PTProject player, on the port the edits go to: UpdateTotalFrame, then Seek.
            var player = new PreviewManager(EPort.ProfessionalBatchProcessor, false);
            player.UpdateTotalFrame(-1);
            Assert.Equal((190, 190), (new TrackLogic().GetMaxTime(), player.GetTotalFrame()));
            player.Seek(null, 60, false);

            // SetCustomAnimationKeyFrame stamps the keyframe at GetCurrentFrameIndex, the player's frame.
            Push(CommonCommandFactory.CreateEditClipCustomAnimationKeyFrameCommand(player.GetCurrentFrame(), video, null, At(0.3), Notify));
            // v starts at 0, so the player frame 60 is also clip frame 60.
            Assert.Equal(new[] { 60 }, Clip(video.ID).KeyFrames.Keys);
        }

        [Fact]
        public void SetClipAnimation_replaces_the_clips_animation_and_animation_clips_trim_and_move_only_where_there_is_room()
        {
            AddClipContent video = Add(null, 0, Material("v", 200));
            MaterialModel zoom = Material("zoom", 0, MaterialType.Motion), spin = Material("spin", 0, MaterialType.Motion);
            Push(new EditClipAnimationCommand(0, video, null, zoom, Notify));
            // Passing zoom as the old animation and spin as the new one replaces zoom, leaving a
            // single effect.
            Push(new EditClipAnimationCommand(0, video, zoom, spin, Notify));
            Assert.Equal("spin", Clip(video.ID).EffectIds.Single().RawModel.ID);
            Push(new EditClipAnimationCommand(0, video, spin, null, Notify));
            Assert.Empty(Clip(video.ID).EffectIds);

            AddClipContent a = Add(null, 0, Material("a", 0, MaterialType.Animation)), b = Add(a.TrackID, 150, Material("b", 0, MaterialType.Animation));
            // a starts at 0-124; the start moves to 10, and the end extension of 100 stops at 149,
            // the frame before b starts at 150.
            Push(AnimationOper.AnimationTrim(a.ID, a.TrackID, 10, 100, Notify));
            Assert.Equal("10-149", $"{Clip(a.ID).BeginTime}-{Clip(a.ID).EndTime}");
            // At 200, a's 140 frames would cover b's 150-274.
            Assert.Null(AnimationOper.AnimationMove(a.ID, a.TrackID, 200, b.TrackID, Notify));
        }

        [Fact]
        public void TransitionApplyToAll_puts_the_transition_between_all_clips_of_the_main_track_long_enough_for_it()
        {
            AddClipContent a = Add(null, 0, Material("a", 100));
            Add(null, 100, Material("b", 100));
            Add(null, 200, Material("c", 20));
            Push(TransitionCommandFactory.BuildTransitionApplyToAllCmd(new TransitionApplyToAllEntity { Material = Material("fade", 0, MaterialType.Transition) }, Notify));
            AddTransitionContent fade = Main.Transitions.Single();
            // Only a and b, at indexes 0 and 1, get the transition; c's 20 frames are left out,
            // and the default splits 25 frames as 12 in and 13 out.
            Assert.Equal($"{a.ID} 0-1 12+13 Overlap", $"{fade.ClipAID} {fade.Index_A}-{fade.Index_B} {fade.In}+{fade.Out} {fade.TransitionType}");
            _history.Undo();
            Assert.Empty(Main.Transitions);
        }

        [Fact]
        public void Transitions_are_moved_replaced_and_edited_only_where_they_fit_and_go_with_their_clips()
        {
            // All three are added at 300 yet come out as main-track indexes 0 to 2.
            List<AddClipContent> clips = new[] { 100, 100, 40 }.Select((f, i) => Add(null, 300, Material("m" + i, f))).ToList();
            Func<string, MaterialModel, IExecuteCommand> selected = (id, m) => TransitionCommandFactory.BuildTransitionApplyToSelectedCmd(new TransitionApplyToSelectedEntity { Material = m, Ids = new List<string> { id } }, Notify);
            // A video material is not a transition; m2 is the last clip, with nothing after it to
            // pair with.
            Assert.Null(selected(clips[0].ID, Material("v", 0)));
            Assert.Null(selected(clips[2].ID, Material("fade", 0, MaterialType.Transition)));
            Push(selected(clips[0].ID, Material("fade", 0, MaterialType.Transition)));
            AddTransitionContent moved = Main.Transitions.Single();
            // Index 0 is where the transition already is, and index 2 has no clip after it, so
            // both moves are refused.
            Assert.Null(TransOper.TransitionMove(new MoveTransitionEntity { TransitionContent = moved, ToIndex = 0 }, Notify));
            Assert.Null(TransOper.TransitionMove(new MoveTransitionEntity { TransitionContent = moved, ToIndex = 2 }, Notify));
            Push(TransOper.TransitionMove(new MoveTransitionEntity { TransitionContent = moved, ToIndex = 1 }, Notify));
            Assert.Equal($"{clips[1].ID} 1-2", $"{Main.Transitions.Single().ClipAID} {Main.Transitions.Single().Index_A}-{Main.Transitions.Single().Index_B}");

            // Apply-all gives the moved one the material and adds one; 2 s (50 frames) then fit the first pair only (the third clip has 40).
            Push(TransitionCommandFactory.BuildTransitionApplyToAllCmd(new TransitionApplyToAllEntity { Material = Material("wipe", 0, MaterialType.Transition) }, Notify));
            Assert.Equal(new[] { "wipe", "wipe" }, Main.Transitions.Select(t => t.RawModel.ID));
            AddTransitionContent first = Main.Transitions.Single(t => t.Index_A == 0);
            Push(TransOper.TransitionEdit(first, null, new TransitionPropertiesModel(2, TransitionType.Cross, true), Notify));
            // The first pair gets the 50 frames as 25+25 with the Cross type; the second pair
            // keeps 12+13 Overlap.
            Assert.Equal("0:25+25 Cross|1:12+13 Overlap", string.Join("|", Main.Transitions.OrderBy(t => t.Index_A).Select(t => $"{t.Index_A}:{t.In}+{t.Out} {t.TransitionType}")));
            // The edit seeks to 99, the last frame of the first clip.
            Assert.Equal(99, ((PreviewSeekEntity)_events.Last(e => e.EventType == ProfessionalTrackEventType.UpdateSeekFrameEvent).EventData).SeekTime);
            // moved sits on the pair ending with the 40-frame clip, too short for 2 s, so the edit
            // is refused.
            Assert.Null(TransOper.TransitionEdit(moved, null, new TransitionPropertiesModel(2, TransitionType.Cross, false), Notify));

            // The first clip deleted takes its transition; the other follows its clips' new indexes.
            Push(Unitity.BatchDelete(new List<DeleteClipEntity> { new DeleteClipEntity { ID = clips[0].ID } }, 0, Notify));
            Assert.Equal($"{moved.ID} 0-1 12+13", string.Join("|", Main.Transitions.Select(t => $"{t.ID} {t.Index_A}-{t.Index_B} {t.In}+{t.Out}")));
            Push(TrackOper.LockTrack(0, TrackLogic.MainTrackID, true, Notify));
            // With the main track locked, even a 1 s edit that would fit is refused.
            Assert.Null(TransOper.TransitionEdit(moved, null, new TransitionPropertiesModel(1, TransitionType.Cross, false), Notify));
        }

        [Fact]
        public void A_filter_clip_is_trimmed_and_moved_and_filters_apply_to_the_media_clips()
        {
            AddClipContent video = Add(null, 0, Material("v", 300));
            AddClipContent filter = Add(null, 10, Material("warm", 0, MaterialType.Filter));
            // Added with no track id, the filter gets its own track of type Filter.
            Assert.Equal(ProTrackType.Filter, new TrackLogic().FindTrack(filter.TrackID).Type);
            Push(FilterOper.TrimTrackFilter(filter.ID, filter.TrackID, -20, 25, Notify));
            // The filter starts at 10-134; a start trim of -20 stops at frame 0, and the end trim
            // of 25 takes it to 159.
            Assert.Equal("0-159", $"{Clip(filter.ID).BeginTime}-{Clip(filter.ID).EndTime}");
            Push(FilterOper.MoveTrackFilter(filter.ID, filter.TrackID, 200, filter.TrackID, Notify));
            Assert.Equal("200-359", $"{Clip(filter.ID).BeginTime}-{Clip(filter.ID).EndTime}");
            _history.Undo();
            Assert.Equal(0, Clip(filter.ID).BeginTime);

            Push(EffectCommandFactory.BuildEffectApplyToAllCmd(new FilterApplyToAllEntity { Material = Material("cool", 0, MaterialType.Filter) }, Notify));
            Assert.Equal("cool", Clip(video.ID).EffectIds.Single().RawModel.ID);
            // Apply-all puts the filter on the video clip but gives the filter clip itself no
            // effect.
            Assert.Empty(Clip(filter.ID).EffectIds);
            // Applying the same filter to all again gives no command.
            Assert.Null(EffectCommandFactory.BuildEffectApplyToAllCmd(new FilterApplyToAllEntity { Material = Material("cool", 0, MaterialType.Filter) }, Notify));
            Assert.Null(EffectCommandFactory.BuildEffectApplyToSelectedCmd(new FilterApplyToSelectedEntity { Material = Material("v2", 0), Ids = new List<string> { video.ID } }, Notify));
            // The list names the filter clip and an id not on the timeline, so the command is
            // refused.
            Assert.Null(EffectCommandFactory.BuildEffectApplyToSelectedCmd(new FilterApplyToSelectedEntity { Material = Material("cool", 0, MaterialType.Filter), Ids = new List<string> { filter.ID, "gone" } }, Notify));
            Push(EffectCommandFactory.BuildEffectApplyToSelectedCmd(new FilterApplyToSelectedEntity { Material = Material("glow", 0, MaterialType.VisualEffect), Ids = new List<string> { video.ID } }, Notify));
            // A visual effect is added after the filter already on the clip rather than replacing
            // it.
            Assert.Equal(new[] { "cool", "glow" }, Clip(video.ID).EffectIds.Select(f => f.RawModel.ID));
        }
    }
}
