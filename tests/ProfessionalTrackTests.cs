/*
 * Tests the professional track by building a fresh project in the constructor and then driving the
 * track commands. Commands that change the project go through Push and are checked afterwards
 * through the shared _history's Undo and Redo. Commands that refuse an edit come back as null
 * instead, and those are only asserted. Events raised through Notify collect in _events, and later
 * assertions read them back by type. Clip positions are compared as Layout strings such as
 * "c:100-149:0-49", which give the material ID, then the inclusive timeline frames, then the
 * inclusive source frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.FlowController.ProfessionalTrack;
using SelneTro.Bridge.Models.ProfessionalEntity.ClipAnimation;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Project;
using SelneTro.Bridge.Models.ProfessionalEntity.SystemTempConfig;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Project;
using SelneTro.OperationFlow.ProfessionalTrack.Project.AspectRatio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.Impl;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.OperationFlow.ProfessionalTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MultiSelect;
using SelneTro.OperationFlow.ProfessionalTrack.PropertyEdit.PropertyEditCacheController;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// The professional track's jobs (PTProject.*) beneath Application: the commands the controller builds (TrackOper, Unitity,
    /// AspectRatioOper, CopyPasteCommand) run through the undo stack on the ProfessionalBatchProcessor engine stand-in, and
    /// the project manager's files.
    /// </summary>
    [Collection("Host")]
    public class ProfessionalTrackTests : ProfessionalTestBase
    {
        /// <summary>
        /// Every test therefore starts with exactly Track1 (media) and Track2 (audio), as the first
        /// assertion of the first test checks.
        /// </summary>
        public ProfessionalTrackTests() => CreateProject();

        // ProjectMergeController.CreateProject: ProjectFileController.CreateProject, then the two base tracks run directly.
        private void CreateProject()
        {
            NewProject();
            // The base tracks run Execute then AfterExecuteCmd directly rather than through Push,
            // so they never enter the undo history and CanUndo is false right after construction.
            foreach (IExecuteCommand cmd in new[] { TrackOper.AddMediaTrack(Notify), TrackOper.AddAudioTrack(Notify) })
            {
                cmd.Execute();
                cmd.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// A new TrackLogic on each call reads the current timeline, and for an ID that no longer
        /// exists the tests expect null.
        /// </summary>
        private static ProTrack Track(string id) => new TrackLogic().FindTrack(id);

        [Fact]
        public void Tracks_are_added_up_to_the_max_counts_locked_and_deleted_only_when_empty_and_unlocked()
        {
            Assert.Equal(new[] { "Track1:Media", "Track2:Audio" }, TrackLogic.Timeline.Tracks.Select(t => t.ID + ":" + t.Type));
            // The loop starts at 1 because one media track already exists, and at the limit
            // AddMediaTrack returns null instead of a command.
            for (int i = 1; i < TrackLogic.GetMaterialTrackMaxCount(); i++)
                Push(TrackOper.AddMediaTrack(Notify));
            Assert.Null(TrackOper.AddMediaTrack(Notify));
            for (int i = 1; i < TrackLogic.GetAudioTrackMaxCount(); i++)
                Push(TrackOper.AddAudioTrack(Notify));
            Assert.Null(TrackOper.AddAudioTrack(Notify));
            // Both limits together give 20 tracks, one media and one audio coming from
            // CreateProject.
            Assert.Equal(20, TrackLogic.Timeline.Tracks.Count);
            Assert.Equal("Track3", TrackLogic.Timeline.Tracks[2].ID);
            Assert.Equal(ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent, _events.Last().EventType);

            Push(TrackOper.LockTrack(40, "Track3", true, Notify));
            Assert.True(Track("Track3").IsLocked);
            Assert.Equal(0, ((PreviewSeekEntity)_events.Last(e => e.EventType == ProfessionalTrackEventType.UpdateSeekFrameEvent).EventData).SeekTime);
            // Locking an already locked track yields no command, and a locked track cannot be
            // deleted either.
            Assert.Null(TrackOper.LockTrack(40, "Track3", true, Notify));
            Assert.Null(TrackOper.DeleteSelectedTrack("Track3", Notify));
            Add("Track4", 0, Material("v", 50));
            // Track3 is kept because it is locked and Track4 because it holds a clip, so only
            // Track5 goes. When none of the listed tracks can go, the result is null.
            Push(TrackOper.DeleteEmptyTrack(new[] { "Track3", "Track4", "Track5" }, Notify));
            Assert.NotNull(Track("Track3"));
            Assert.NotNull(Track("Track4"));
            Assert.Null(Track("Track5"));
            Assert.Null(TrackOper.DeleteEmptyTrack(new[] { "Track3", "Track4" }, Notify));
            Push(TrackOper.AddMediaTrack(Notify));
            // With Track1 to Track20 created and Track5 deleted, the next ID is Track21, so the
            // freed number is not reused here.
            Assert.Equal("Track21", TrackLogic.Timeline.Tracks.Last().ID);

            Push(TrackOper.DeleteSelectedTrack("Track4", Notify));
            Assert.Empty(Clips());
            // Passing every ID removes all the empty, unlocked tracks, leaving only the locked
            // Track3.
            Push(TrackOper.DeleteEmptyTrack(TrackLogic.Timeline.Tracks.Select(t => t.ID).ToArray(), Notify));
            Assert.Equal("Track3", TrackLogic.Timeline.Tracks.Single().ID);
            using (var logic = new TrackLogic())
                Assert.False(logic.CanDeleteEmptyTrack());
            // With only Track3 left, the new media track gets the ID Track1 and sits first.
            Push(TrackOper.AddMediaTrack(Notify));
            Assert.Equal("Track1", TrackLogic.Timeline.Tracks[0].ID);
            Assert.True(Host.Current.GetService<IProjectManager>().Changed);
        }

        [Fact]
        public void A_project_with_tracks_and_clips_is_saved_and_reopened_the_same_and_restored_to_the_engine()
        {
            Push(TrackOper.AddMediaTrack(Notify));
            Add(null, 0, Material("a", 100), Material("b", 60));
            Add("Track3", 30, Material("c", 40));
            Add(null, 0, new MaterialModel { ID = "song", _Type = MaterialType.Music, FpsLength = 500 });
            Push(TrackOper.LockTrack(0, "Track3", true, Notify));
            // The timeline is captured before saving so the reopened project can be compared with
            // it as JSON.
            string saved = JsonConvert.SerializeObject(TrackLogic.Timeline);
            Assert.Equal("song:0-499:0-499", Layout("Track2"));

            string path = Path.Combine(_folder, "pro.mmm");
            Host.Current.GetService<IPCContainer>().Start(EPort.MainServerPort);
            Assert.True(ProjectTests.Made<ProjectFileController>().SaveProject(path, new List<MaterialModel>()));

            // This resets to a new, empty project so that the restore has to bring everything
            // back.
            CreateProject();
            Assert.Empty(Clips());
            // ProjectMergeController.OpenProject: the professional RestoreProjectController's OpenProject, SetCurrentProject, RestoreProject.
            var restore = ProjectTests.Made<RestoreProjectController>(("_notifyTrackEvent", (Func<ProfessionalTrackEventEntity, Task>)Notify));
            // The order is open, then make it current, then restore into the timeline and engine.
            ProjectManagementModel opened = restore.OpenProject(path, false).Result;
            restore.SetCurrentProject(opened.Id);
            restore.RestoreProject(opened);
            Assert.Equal(saved, JsonConvert.SerializeObject(TrackLogic.Timeline));
            Assert.True(Track("Track3").IsLocked);
            // The longest content is the song with 500 frames (0-499), so the maximum time is 500.
            Assert.Equal(500, new TrackLogic().GetMaxTime());
            // The TimelineChanged event carries the very timeline instance that is now live.
            Assert.Same(TrackLogic.Timeline, _events.Last(e => e.EventType == ProfessionalTrackEventType.TimelineChanged).EventData);
        }

        [Fact]
        public void Undo_and_redo_go_back_and_forth_across_two_different_operations()
        {
            Assert.False(_history.CanUndo());
            // Adding the clip is one undo step, so undoing it together with the lock empties the
            // history.
            Add(null, 0, Material("a", 100));
            string one = Layout("Track1");
            Push(TrackOper.LockTrack(0, "Track1", true, Notify));
            Assert.True(_history.CanUndo());

            _history.Undo();
            Assert.False(Track("Track1").IsLocked);
            Assert.Equal(one, Layout("Track1"));
            _history.Undo();
            Assert.Empty(Clips());
            Assert.False(_history.CanUndo());
            // Undoing the add deselects the clip, so the last selection event reports IsAdd false.
            Assert.False(((MaterialSelectCounterEntity)_events.Last(e => e.EventType == ProfessionalTrackEventType.NotifySelectChanged).EventData).IsAdd);

            _history.Redo();
            Assert.Equal(one, Layout("Track1"));
            _history.Redo();
            Assert.True(Track("Track1").IsLocked);
            Assert.False(_history.CanRedo());
            // The player reads the new length and keeps the playhead where it is (-1: no seek).
            Assert.Equal(-1, ((PreviewSeekEntity)_events.Last(e => e.EventType == ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent).EventData).SeekTime);
        }

        [Fact]
        public void BatchSplit_and_BatchDelete_over_clips_on_two_tracks_are_one_undo_step_each()
        {
            Push(TrackOper.AddMediaTrack(Notify));
            Add(null, 0, Material("a", 100), Material("c", 100));
            // Clip b sits on Track3 from frame 120, above c (100-199) on the main track.
            Add("Track3", 120, Material("b", 50));

            // Splitting at 150 cuts c into 100-149 (source 0-49) and 150-199 (source 50-99), and
            // cuts b into 120-149 and 150-169. One undo puts both tracks back.
            Push(Unitity.BatchSplit(new BatchSplitClipEntity { Time = 150, Ids = Clips().Where(c => c.RawModel.ID != "a").Select(c => c.ID).ToList() }, Notify));
            Assert.Equal("a:0-99:0-99 c:100-149:0-49 c:150-199:50-99", Layout("Track1"));
            Assert.Equal("b:120-149:0-29 b:150-169:30-49", Layout("Track3"));
            // With no IDs to split there is nothing to do, so no command is built.
            Assert.Null(Unitity.BatchSplit(new BatchSplitClipEntity { Time = 150 }, Notify));
            _history.Undo();
            Assert.Equal("a:0-99:0-99 c:100-199:0-99", Layout("Track1"));
            Assert.Equal("b:120-169:0-49", Layout("Track3"));

            // Deleting "a" closes the main track up, and "b" on "c" follows it (slice relation).
            var delete = Clips().Where(c => c.RawModel.ID != "c").Select(c => new DeleteClipEntity { ID = c.ID, TrackId = c.TrackID }).ToList();
            // Deleting a (0-99) pulls c back to 0-99 and shifts b by the same 100 frames, from 120
            // to 20. The seek reported is 99, the last frame of the shorter timeline, not the 500
            // passed in.
            Push(Unitity.BatchDelete(delete.Take(1).ToList(), 500, Notify));
            Assert.Equal("c:0-99:0-99", Layout("Track1"));
            Assert.Equal("b:20-69:0-49", Layout("Track3"));
            Assert.Equal(99, ((PreviewSeekEntity)_events.Last().EventData).SeekTime);
            _history.Undo();
            // Deleting a and b together empties Track3, and the track itself is kept.
            Push(Unitity.BatchDelete(delete, 0, Notify));
            Assert.Equal("c:0-99:0-99", Layout("Track1"));
            Assert.Empty(Track("Track3").Clips);
            _history.Undo();
            Assert.Equal("a:0-99:0-99 c:100-199:0-99", Layout("Track1"));
            Assert.Equal("b:120-169:0-49", Layout("Track3"));
        }

        [Fact]
        public void Without_slice_relation_attached_clips_stay_and_locked_tracks_are_never_edited()
        {
            SystemTempConfig.Instance.SetSliceRelational(false);
            Push(TrackOper.AddMediaTrack(Notify));
            Add(null, 0, Material("a", 100), Material("c", 100));
            Add("Track3", 120, Material("b", 50));
            // Only the ID is given here, and with the relation off b stays at frame 120 after a is
            // removed.
            Push(Unitity.BatchDelete(new List<DeleteClipEntity> { new DeleteClipEntity { ID = Clips()[0].ID } }, 0, Notify));
            Assert.Equal("b:120-169:0-49", Layout("Track3"));

            Push(TrackOper.LockTrack(0, "Track3", true, Notify));
            string b = Clips().Single(c => c.RawModel.ID == "b").ID;
            // Once Track3 is locked, both delete and split refuse its clip and return null.
            Assert.Null(Unitity.BatchDelete(new List<DeleteClipEntity> { new DeleteClipEntity { ID = b } }, 0, Notify));
            Assert.Null(Unitity.BatchSplit(new BatchSplitClipEntity { Time = 130, Ids = new List<string> { b } }, Notify));
        }

        [Fact]
        public void CopyPaste_places_the_copies_at_the_frame_with_their_spacing_on_a_track_with_room()
        {
            Push(TrackOper.AddMediaTrack(Notify));
            Add(null, 0, Material("a", 100), Material("c", 100));
            // Clip b starts 20 frames after a, and the paste keeps that spacing.
            Add("Track3", 20, Material("b", 50));
            var copied = Clips().Where(c => c.RawModel.ID != "c").Select(c => new CopyPasteContent { ClipContent = c }).ToList();

            var paste = new CopyPasteCommand(200, copied, Notify);
            Assert.True(paste.HasCommand);
            Push(paste);
            // Track1 ends at 199, so the pasted a lands at 200-299 and b at 220-269. The five
            // distinct IDs show that the copies got new IDs.
            Assert.Equal("a:0-99:0-99 c:100-199:0-99 a:200-299:0-99", Layout("Track1"));
            Assert.Equal("b:20-69:0-49 b:220-269:0-49", Layout("Track3"));
            Assert.Equal(5, Clips().Select(c => c.ID).Distinct().Count());

            // Track3 already holds b at 20-69, which overlaps 30-79, so the copy goes to a new
            // track, Track4.
            Push(new CopyPasteCommand(30, copied.Skip(1).ToList(), Notify));
            Assert.Equal("b:30-79:0-49", Layout("Track4"));
            // An empty clipboard builds no command.
            Assert.False(new CopyPasteCommand(0, new List<CopyPasteContent>(), Notify).HasCommand);
        }

        [Fact]
        public void CanSpeed_CanShowSplit_and_CheckMainTrackCanMoveToAttachTrack_answer_true_and_false()
        {
            Push(TrackOper.AddMediaTrack(Notify));
            List<AddClipContent> main = Add(null, 0, Material("a", 100), new MaterialModel { ID = "p", _Type = MaterialType.Image, Category = MediaType.Pictures });
            // The attached clips sit back to back, b at 0-49 and d at 50-99.
            List<AddClipContent> attached = Add("Track3", 0, Material("b", 50), Material("d", 50));

            // The image p cannot change speed. At half speed b would grow to 100 frames and run
            // into d, which starts at 50. Speeding b up is allowed, and d has nothing after it, so
            // half speed is allowed for d.
            Assert.True(Unitity.CanSpeed(main[0].ID, "Track1", 0.5));
            Assert.False(Unitity.CanSpeed(main[1].ID, "Track1", 2));
            Assert.True(Unitity.CanSpeed(attached[0].ID, "Track3", 2));
            Assert.False(Unitity.CanSpeed(attached[0].ID, "Track3", 0.5));
            Assert.True(Unitity.CanSpeed(attached[1].ID, "Track3", 0.5));

            Assert.True(Unitity.CanShowSplit(1));
            Assert.False(Unitity.CanShowSplit(2));

            // Clip a is 100 frames long. At frame 40 it would overlap b and d, at 100 the attached
            // track is free, a new track is always allowed, and the audio track Track2 and the
            // attached clip b are refused.
            Assert.False(Unitity.CheckMainTrackCanMoveToAttachTrack(main[0].ID, 40, "Track3"));
            Assert.True(Unitity.CheckMainTrackCanMoveToAttachTrack(main[0].ID, 100, "Track3"));
            Assert.True(Unitity.CheckMainTrackCanMoveToAttachTrack(main[0].ID, 0, "new"));
            Assert.False(Unitity.CheckMainTrackCanMoveToAttachTrack(main[0].ID, 0, "Track2"));
            Assert.False(Unitity.CheckMainTrackCanMoveToAttachTrack(attached[0].ID, 100, "Track3"));

            // Locking Track3 turns each of the earlier true answers about Track3 to false.
            Push(TrackOper.LockTrack(0, "Track3", true, Notify));
            Assert.False(Unitity.CanShowSplit(3));
            Assert.False(Unitity.CanSpeed(attached[1].ID, "Track3", 0.5));
            Assert.False(Unitity.CheckMainTrackCanMoveToAttachTrack(main[0].ID, 100, "Track3"));
        }

        [Fact]
        public void SetAspectRatio_changes_the_projects_ratio_once_and_undo_puts_it_back()
        {
            var square = new AspectRatioModel { Name = "1:1", Width = 1, Height = 1 };
            // 32:18 reduces to the current 16:9, so no command is built.
            Assert.Null(AspectRatioOper.SetAspectRatio(new AspectRatioModel { Width = 32, Height = 18 }, Notify));
            Push(AspectRatioOper.SetAspectRatio(square, Notify));
            Assert.Equal("1:1", new AspectRatioLogic().CurrentAspectRatio().Name);
            // The event carries the same model instance that was passed in.
            Assert.Same(square, _events.Last(e => e.EventType == ProfessionalTrackEventType.AspectRatioChanged).EventData);
            _history.Undo();
            Assert.Equal("16:9", new AspectRatioLogic().CurrentAspectRatio().Name);
        }

        [Fact]
        public void Preview_edit_and_property_edit_show_the_selected_clips()
        {
            AddClipContent clip = Add(null, 0, Material("a", 100))[0];
            // Clearing the events makes _events[0] and _events[1] the route's own events.
            _events.Clear();
            // The route answers at once (Entry takes only a ResponseEntity), its events still come in order.
            var routes = EditStatusRecentTests.Without<ProjectMergeController>(("_currentTrackEvent", (Func<ProfessionalTrackEventEntity, Task>)Notify));
            var request = new PtUpdatePreviewEditEntity { CurrentFrameIndex = 30, SingleSelectedId = clip.ID, Screenshot = "shot.png", ShowEditView = true };
            // The seek event comes first with the requested frame, and then the PreviewEditEntity
            // for the selected clip.
            Assert.Equal(1, EditStatusRecentTests.Route(routes, "UpdateSwitchPreviewEditView", request).Code);
            Assert.Equal(30, ((PreviewSeekEntity)_events[0].EventData).SeekTime);
            var edit = (PreviewEditEntity)_events[1].EventData;
            Assert.Equal(clip.ID, edit.Clip.ID);
            Assert.True(edit.SwitchView && edit.ShowEditView);

            // The unknown ID "gone" is dropped, so only the existing clip is reported.
            new PropertyEditController(Notify).UpdatePropertyEdit(new List<NotifyPropertyEditEntity> { new NotifyPropertyEditEntity { ID = clip.ID }, new NotifyPropertyEditEntity { ID = "gone" } });
            Assert.Equal(clip.ID, ((List<AddClipContent>)_events.Last().EventData).Single().ID);
        }

        [Fact]
        public void SaveAsProject_with_an_id_saves_the_project_as_that_id_in_the_projects_folder_and_it_reopens()
        {
            Add(null, 0, Material("a", 100));
            Host.Current.GetService<IPCContainer>().Start(EPort.MainServerPort);
            // A new GUID in "N" form gives an ID that no earlier run has used, and the file is
            // expected in the projects cache folder under that ID.
            string id = Guid.NewGuid().ToString("N"), path = Path.Combine(Common.Utls.PathUtils.ProjectsCachePath, id + ".mmm");
            Assert.True(ProjectTests.Made<ProjectFileController>().SaveAsProject(id, new List<MaterialModel>()));

            var manager = Host.Current.GetService<IProjectManager>();
            // SaveAsProject switches the current project to the new ID and path.
            Assert.Equal(new[] { id, path }, new[] { manager.CurrentProject.Id, manager.CurrentProject.SavePath });
            ProjectManagementModel opened = manager.OpenProject(path, null);
            // The file is removed right after reading so that the cache folder keeps nothing
            // between runs, and the assertions use the opened model in memory.
            File.Delete(path);
            Assert.Equal(id, opened.Id);
            Assert.Equal("a", opened.ProfessionalTimeline.Tracks[0].Clips.Single().RawModel.ID);
        }

        [Fact]
        public void A_new_projects_two_tracks_reach_the_engine()
        {
            var engine = new SentToEngine(Host.Current.GetService<IPCContainer>());
            // The wrapper replaces the singleton so that the next CreateProject sends through it.
            Host.Current.AddSingleton<IPCContainer>(engine);
            CreateProject();
            // Each base track produces one PT_SetTrack on the engine's port carrying its track ID,
            // and the engine answered "true".
            Assert.Equal(new[] { "ProfessionalBatchProcessor PT_SetTrack Track1 true", "ProfessionalBatchProcessor PT_SetTrack Track2 true" }, engine.Sent);
        }

        /// <summary>The engine's container, keeping each command sent: port, command, track and the engine's answer.</summary>
        private class SentToEngine : IPCContainer
        {
            /// <summary>
            /// Every call except Send is forwarded unchanged to this wrapped container.
            /// </summary>
            private readonly IPCContainer _engine;
            /// <summary>
            /// Entries are stored as the port, the command, the track ID and the answer, separated
            /// by spaces.
            /// </summary>
            public readonly List<string> Sent = new List<string>();

            public SentToEngine(IPCContainer engine) => _engine = engine;

            public void Start(EPort port) => _engine.Start(port);
            public void Stop(EPort port) => _engine.Stop(port);
            public void StopAll() => _engine.StopAll();
            public bool ExistServer(EPort port) => _engine.ExistServer(port);
            public void LoadHardwareInfo() => _engine.LoadHardwareInfo();
            public CommandModel BuildCommand(MovieCommand command, object content, bool needResult) => _engine.BuildCommand(command, content, needResult);
            public void SendAsync(EPort port, CommandModel command, Action<string> callback) => _engine.SendAsync(port, command, callback);

            public string Send(EPort port, CommandModel command, int timeout)
            {
                // The command is forwarded first so that the engine's answer can be recorded with
                // it.
                string answer = _engine.Send(port, command, timeout);
                // Each sub-command's Content is read as JSON, and where it has no Track.ID the
                // null-conditional leaves that part empty rather than throwing.
                Sent.AddRange(command.Commands.Select(c => $"{port} {c.Command} {JToken.FromObject(c.Content)["Track"]?["ID"]} {answer}"));
                return answer;
            }
        }
    }
}
