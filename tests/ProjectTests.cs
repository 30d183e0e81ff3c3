/*
 * Tests the simple track's project workflow end to end. This covers creating, saving, save-as,
 * autosave and reopening a project, a backup restored after a failed save, how files that cannot
 * be opened are handled, and how the total time is worked out. It also covers track add/undo/redo
 * with its event order, the limits on adding and deleting tracks, and an aspect ratio change.
 * Controllers and commands are built by Made without running their constructors: their interface
 * fields come from the host, and every _afterExecCmd points at _told, so each test can check which
 * ProjectOperEntity notices were raised. Most saving tests call StartEngine first, because saving
 * fails while the main server port is down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.Bridge.SingleFlow.Project;
using SelneTro.Bridge.SingleFlow.Project.AspectRatio;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.Track;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.Impl;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.PreviewService;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// The simple track's project jobs: ProjectFileController, RestoreProjectController.OpenProject and the track and
    /// aspect ratio commands, over the services DataServiceController registers and the undo/redo stack.
    /// </summary>
    [Collection("Host")]
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// A fresh temp folder for each test instance, created in the constructor.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
        private readonly ProjectManagerImpl _manager;
        private readonly IURControl _history;
        /// <summary>
        /// Every notice sent through _afterExecCmd by the controllers and commands built below, in
        /// the order they were raised.
        /// </summary>
        private readonly List<ProjectOperEntity> _told = new List<ProjectOperEntity>();
        private readonly ProjectFileController _files;

        public ProjectTests()
        {
            Directory.CreateDirectory(_folder);
            new DataServiceController();
            // The cast exposes CurrentProject and the backup and autosave helpers that the
            // interface does not show.
            _manager = (ProjectManagerImpl)Host.Current.GetService<IProjectManager>();
            _history = Host.Current.GetService<IURControl>();
            _files = Made<ProjectFileController>(("_afterExecCmd", (Action<ProjectOperEntity>)_told.Add));
        }

        public void Dispose() => Host.Current.GetService<IPCContainer>().StopAll();

        // The controllers' and BaseCommand's constructors take the services from Application.Current (WPF, not run
        // here): the object is made without them and given the registered services and the fields they set.
        internal static T Made<T>(params (string Name, object Value)[] fields)
        {
            // No constructor runs, so every field starts at its default. The loop walks from T up
            // through each base class, because DeclaredOnly returns only the fields each level
            // declares. An interface-typed field always gets the host's service, even if a value
            // of that name was passed. Any other field gets a value only when its name is in the
            // list, and names a type does not declare are ignored.
            object made = FormatterServices.GetUninitializedObject(typeof(T));
            for (Type type = typeof(T); type != null; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (field.FieldType.IsInterface)
                        field.SetValue(made, Host.Current.GetService(field.FieldType));
                    else if (fields.Any(f => f.Name == field.Name))
                        field.SetValue(made, fields.First(f => f.Name == field.Name).Value);
            return (T)made;
        }

        private RestoreProjectController Restore() => Made<RestoreProjectController>(("_afterExecCmd", (Action<ProjectOperEntity>)_told.Add));

        // TrackOper.AddEmptyTrack: a TrackAddCommand around an AddTrackCommand.
        private TrackAddCommand AddTrack() => Made<TrackAddCommand>(("_afterExecCmd", (Action<ProjectOperEntity>)_told.Add),
            ("_addTrackCommand", Made<AddTrackCommand>(("_afterExecCmd", (Action<ProjectOperEntity>)_told.Add))));

        // AspectRatioOper.SetAspectRatio: an AspectRatioCommand around a TransitionAspectRatioCommand, both keeping the ratio replaced.
        private AspectRatioCommand SetAspectRatio(AspectRatioModel ratio)
        {
            // The same field list serves both commands. _OldAspectRatio is read now, when the
            // command is built, so undoing it restores the ratio that was in effect at that
            // moment.
            var fields = new (string, object)[] { ("_NewAspectRatio", ratio), ("_OldAspectRatio", new AspectRatioLogic().CurrentAspectRatio()),
                ("_LogicAspectRatio", new AspectRatioLogic()), ("_afterExecCmd", (Action<ProjectOperEntity>)_told.Add) };
            return Made<AspectRatioCommand>(fields.Concat(new (string, object)[] { ("_transitionAspect", Made<TransitionAspectRatioCommand>(fields)) }).ToArray());
        }

        // MedisOper's add of a material at the end of the main track (Project.MaterialAddFromMaterial).
        private MedisAddCommand AddMedia(int frames) => Made<MedisAddCommand>(("_afterExecCmd", (Action<ProjectOperEntity>)_told.Add),
            ("_stAddMedia", new AddMediaEntity { Material = new MaterialModel { FileName = "v" + frames, _Type = MaterialType.Video, FpsLength = frames }, Index = int.MaxValue, Speed = 1 }));

        /// <summary>
        /// Saving and the engine-side undo/redo need this port; without it, SaveProject returns
        /// false and writes nothing.
        /// </summary>
        private static void StartEngine() => Host.Current.GetService<IPCContainer>().Start(EPort.MainServerPort);

        /// <summary>
        /// EndTime is inclusive: a 0–99 clip spans 100 frames, which is what GetProjectTotalTime
        /// reports for it below.
        /// </summary>
        private static AddClipContent Clip(string trackId, int begin, int end) => new AddClipContent { ID = Guid.NewGuid().ToString("N"), TrackID = trackId, BeginTime = begin, EndTime = end };

        [Fact]
        public void A_created_project_is_saved_and_reopened_with_its_ratio_materials_and_operation_log()
        {
            // CreateProject must raise exactly one CleanStoryTimeline notice, and the project
            // counts as new until its first save.
            Assert.True(_files.CreateProject(new AspectRatioModel { Name = "9:16", Width = 9, Height = 16 }));
            ProjectManagementModel project = _manager.CurrentProject;
            Assert.Equal(ProjectOperStatus.CleanStoryTimeline, _told.Single().Status);
            Assert.True(_files.IsNewProject());
            new TrackLogic().Add();
            TrackUtil.Timeline.Tracks[0].Segments.Add(Clip("Track1", 0, 99));
            string path = Path.Combine(_folder, "a.mmm"), copy = Path.Combine(_folder, "b.mmm");

            StartEngine();
            Assert.True(_files.SaveProject(path, new List<MaterialModel> { new MaterialModel { ID = "m1", FileName = "clip.mp4" } }));
            Assert.False(_files.IsNewProject());
            Assert.True(_files.SaveAsProject(copy, _manager.CurrentProject.MaterialModelList));
            // SaveAsProject moves the current path to the copy, so the copy becomes the most
            // recent entry in the recent-projects cache.
            Assert.Equal(copy, new ProjectService.RecentProjectRepository(null, Common.Utls.PathUtils.RecentProjectsCachePath).GetTopN(1)[0].ProjectPath);

            // A project with the default ratio replaces the saved one, so each check below can
            // only pass if reopening the file restores it.
            _files.CreateProject(new AspectRatioModel());
            ProjectManagementModel opened = Restore().OpenProject(path, false);

            Assert.Equal(project.Id, opened.Id);
            Assert.Equal(path, opened.SavePath);
            Assert.Equal("9:16", new AspectRatioLogic().CurrentAspectRatio().Name);
            Assert.Equal("clip.mp4", opened.MaterialModelList.Single().FileName);
            // The one segment ends at frame 99 (inclusive), so the total time is 100.
            Assert.Equal(100, _files.GetProjectTotalTime());
            Assert.Equal("Track1", TrackUtil.Timeline.Tracks.Single().Segments.Single().TrackID);
            Assert.False(_files.ProjectChanged());
            Assert.False(_files.IsNewProject());
        }

        [Fact]
        public void Saving_needs_the_main_server_and_a_path_and_writes_only_a_changed_project_unless_saved_as()
        {
            _files.CreateProject(new AspectRatioModel());
            string path = Path.Combine(_folder, "p.mmm");
            var materials = new List<MaterialModel>();
            // The engine is not started yet, so the save is refused and no file appears.
            Assert.False(_files.SaveProject(path, materials));
            Assert.False(File.Exists(path));

            StartEngine();
            // Before any save there is no save path, so a null path fails. After the first save,
            // the null path means the current save path.
            Assert.False(_files.SaveProject(null, materials));
            Assert.True(_files.SaveProject(path, materials));
            Assert.False(_files.ProjectChanged());
            File.Delete(path);
            // Nothing changed since the last save, so this reports success but does not write the
            // deleted file again.
            Assert.True(_files.SaveProject(null, materials));
            Assert.False(File.Exists(path));
            // Save-as writes even an unchanged project, here to the current path.
            Assert.True(_files.SaveAsProject(null, materials));
            Assert.True(File.Exists(path));

            // Pushing a ratio change marks the project as changed; the next save writes it and
            // clears the flag.
            _history.Push(SetAspectRatio(new AspectRatioModel { Name = "1:1", Width = 1, Height = 1 }));
            Assert.True(_files.ProjectChanged());
            Assert.True(_files.SaveProject(null, materials));
            Assert.False(_files.ProjectChanged());
        }

        [Fact]
        public void A_failed_save_puts_the_earlier_file_back()
        {
            string path = Path.Combine(_folder, "old.mmm");
            File.WriteAllText(path, "earlier");
            // SaveBackUp returns the backup's path, and the original file stays in place.
            string backUp = _manager.SaveBackUp(path);
            File.Create(path).Close(); // as SaveProject leaves it before writing
            // Passing false makes it restore the backup over the empty file and then delete the
            // backup.
            _manager.SaveRecoverBackUp(false, path, backUp);

            Assert.Equal("earlier", File.ReadAllText(path));
            Assert.False(File.Exists(backUp));
        }

        [Fact]
        public void AutoSave_writes_a_compressed_copy_that_reopens_as_changed_and_DeleteProjectFile_removes_it()
        {
            _files.CreateProject(new AspectRatioModel());
            new TrackLogic().Add();
            Assert.True(_files.AutoSaveProject(new List<MaterialModel> { new MaterialModel { ID = "m1" } }));
            string autoSave = _manager.GetAutoSavePath(_manager.CurrentProject);
            // The first byte is checked against 0x1f.
            Assert.Equal((byte)0x1f, File.ReadAllBytes(autoSave)[0]);

            // Opened with true as an autosave, the project is marked changed and new and has no
            // save path, so the next save must ask for one.
            ProjectManagementModel opened = Restore().OpenProject(autoSave, true);
            Assert.Equal(1, new TrackLogic().GetTrackCount());
            Assert.Equal("m1", opened.MaterialModelList.Single().ID);
            Assert.True(_files.ProjectChanged());
            Assert.True(_files.IsNewProject());
            Assert.Null(opened.SavePath);

            _files.DeleteProjectFile();
            Assert.False(File.Exists(autoSave));
        }

        [Fact]
        public void A_corrupt_or_missing_project_file_is_refused()
        {
            _files.CreateProject(new AspectRatioModel());
            ProjectManagementModel current = _manager.CurrentProject;
            string garbage = Path.Combine(_folder, "bad.mmm"), empty = Path.Combine(_folder, "empty.mmm");
            File.WriteAllText(garbage, "{ not json");
            File.WriteAllText(empty, "{}");

            // A missing file, text that is not JSON and an empty JSON object are each refused with
            // null.
            Assert.Null(Restore().OpenProject(Path.Combine(_folder, "none.mmm"), false));
            Assert.Null(Restore().OpenProject(garbage, false));
            Assert.Null(Restore().OpenProject(empty, false));
            // A refused open leaves the current project as it was.
            Assert.Same(current, _manager.CurrentProject);
        }

        [Fact]
        public void Opening_reports_store_materials_whose_file_is_gone_and_takes_them_off_the_list()
        {
            _files.CreateProject(new AspectRatioModel());
            string file = Path.Combine(_folder, "here.png");
            File.WriteAllText(file, "");
            // A store material (IsSystem) whose source file does not exist, used by a clip on
            // Track0.
            var lost = new MaterialModel { ID = "store/gone", IsSystem = true, SourceFileAddress = Path.Combine(_folder, "gone.png") };
            TrackUtil.Timeline._videos.Add(new AddClipContent { TrackID = "Track0", RawModel = lost });
            string path = Path.Combine(_folder, "lost.mmm");
            StartEngine();
            Assert.True(_files.SaveProject(path, new List<MaterialModel> { lost, new MaterialModel { ID = "store/here", IsSystem = true, SourceFileAddress = file }, new MaterialModel { ID = "mine" } }));

            ProjectManagementModel opened = Restore().OpenProject(path, false);

            // The notice's Tag carries only the store materials whose files are gone. "mine" is
            // not a store material, so it is not checked and stays on the list.
            ProjectOperEntity reported = _told.Single(e => e.Status == ProjectOperStatus.FindLostOnlineResources);
            Assert.Equal("store/gone", ((IEnumerable<MaterialModel>)reported.Tag).Single().ID);
            // The remaining materials keep the order they were saved in.
            Assert.Equal(new[] { "store/here", "mine" }, opened.MaterialModelList.Select(m => m.ID));
        }

        [Fact]
        public void GetProjectTotalTime_is_the_end_of_the_last_clip_of_any_kind()
        {
            _files.CreateProject(new AspectRatioModel());
            Assert.Equal(0, _files.GetProjectTotalTime());

            // The clips end at 99, 249 and 149 on the video list, an added track and the audio
            // list; the latest end is 249, so the total is 250.
            TrackUtil.Timeline._videos.Add(Clip("Track0", 0, 99));
            new TrackLogic().Add().Segments.Add(Clip("Track1", 50, 249));
            TrackUtil.Timeline._Audios.Add(new AudioClipContent { ClipData = Clip("Audio", 10, 149) });
            Assert.Equal(250, _files.GetProjectTotalTime());
        }

        [Fact]
        public void The_main_player_plays_the_simple_timeline_the_history_sends_to_the_engine()
        {
            _files.CreateProject(new AspectRatioModel());
            // Each add goes to the end of the main track, so the timeline runs 100 + 50 = 150
            // frames.
            _history.Push(AddMedia(100));
            _history.Push(AddMedia(50));
            var player = new PreviewManager(EPort.GetPlayerMainPreview, false);
            // After UpdateTotalFrame, the player's total frame count must match the project total
            // of 150.
            player.UpdateTotalFrame(-1);
            Assert.Equal((150, 150), (_files.GetProjectTotalTime(), player.GetTotalFrame()));
            player.Seek(null, 120, false);
            Assert.Equal(120, player.GetCppCurrentFrame());
        }

        [Fact]
        public void An_added_track_is_undone_and_redone_through_the_engine_with_CanUndo_and_CanRedo_at_each_step()
        {
            _files.CreateProject(new AspectRatioModel());
            _told.Clear();
            var logic = new TrackLogic();
            // The history is empty after CreateProject, so neither step is possible.
            Assert.False(_history.CanUndo() || _history.CanRedo());

            _history.Push(AddTrack());
            AddTrackContent track = logic.GetAllTrack().Single();
            Assert.True(_history.CanUndo());
            Assert.False(_history.CanRedo());

            _history.Undo();
            Assert.Equal(0, logic.GetTrackCount());
            Assert.False(_history.CanUndo());
            Assert.True(_history.CanRedo());

            _history.Redo();
            // Redo puts back the same track object that undo removed, not a new one.
            Assert.Same(track, logic.GetAllTrack().Single());
            Assert.True(_history.CanUndo());
            Assert.False(_history.CanRedo());
            // Each step raises its own notice (TrackAdd or TrackDelete), followed by
            // AfterTrackAdd.
            Assert.Equal("TrackAdd AfterTrackAdd TrackDelete AfterTrackAdd TrackAdd AfterTrackAdd", string.Join(" ", _told.Select(e => e.Status)));
            Assert.All(_told.Where(e => e.TrackContent != null), e => Assert.Same(track, e.TrackContent));

            _history.Undo();
            // A new push after an undo drops the redo step; Dispose then empties the undo side
            // too.
            _history.Push(AddTrack());
            Assert.False(_history.CanRedo());
            _history.Dispose();
            Assert.False(_history.CanUndo());
        }

        [Fact]
        public void Tracks_can_be_added_up_to_the_engines_attach_tracks_and_deleted_only_when_one_is_empty()
        {
            _files.CreateProject(new AspectRatioModel());
            var logic = new TrackLogic();
            // With no tracks, there is none to delete.
            Assert.False(logic.CanDeleteTrack());
            // Each added track gets the next level, from 1 up to MaxTrackCount, and after that
            // CanAddTrack is false.
            for (int i = 1; i <= TrackLogic.MaxTrackCount; i++)
                Assert.Equal(i, logic.Add().Level);
            Assert.False(logic.CanAddTrack());
            Assert.True(logic.CanDeleteTrack());

            // Once every track holds a clip, no track is empty and deletion is refused.
            logic.GetAllTrack().ForEach(t => t.Segments.Add(Clip("Track" + t.Level, 0, 10)));
            Assert.False(logic.CanDeleteTrack());
        }

        [Fact]
        public void An_aspect_ratio_change_renews_the_transitions_tells_the_ratio_in_effect_and_is_undone()
        {
            _files.CreateProject(new AspectRatioModel());
            TrackUtil.Timeline._transitions.Add(new AddTransitionContent { ID = "t1", TrackType = TransitionCategory.Video });
            var ratio = new AspectRatioLogic();
            Assert.Equal("16:9", ratio.CurrentAspectRatio().Name);
            // The test expects null for 32:18, which has the same shape as the current 16:9.
            Assert.Null(AspectRatioOper.SetAspectRatio(new AspectRatioModel { Name = "32:18", Width = 32, Height = 18 }, (Action<ProjectOperEntity>)null));

            // What the history runs for a step: Execute (its commands go to the engine), then AfterExecuteCmd.
            AspectRatioCommand command = SetAspectRatio(new AspectRatioModel { Name = "1:1", Width = 1, Height = 1 });
            // With one video transition on the timeline, Execute yields a single
            // CM_TRANSITION_UPDATE engine command.
            Assert.Equal("CM_TRANSITION_UPDATE", command.Execute().Commands.Single().Command);
            command.AfterExecuteCmd();
            // AfterExecuteCmd both applies the ratio and reports it through _told.
            Assert.Equal(("1:1", "1:1"), (ratio.CurrentAspectRatio().Name, _told.Last().AspectRatio.Name));

            // Undo also yields one command, and AfterExecuteCmd then brings back and reports the
            // earlier 16:9.
            Assert.Single(command.UnExecute().Commands);
            command.AfterExecuteCmd();
            Assert.Equal(("16:9", "16:9"), (ratio.CurrentAspectRatio().Name, _told.Last().AspectRatio.Name));
        }
    }
}
