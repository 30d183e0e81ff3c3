using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.SingleFlow.AppStart;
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
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// The simple track's project jobs beneath Application: the registered project manager, track and ratio logic and
    /// undo/redo stack, with the calls ProjectFileController, RestoreProjectController and the track/ratio commands make.
    /// </summary>
    [Collection("Host")]
    public class ProjectTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
        private readonly ProjectManagerImpl _manager;
        private readonly IURControl _history;

        public ProjectTests()
        {
            Directory.CreateDirectory(_folder);
            new DataServiceController();
            _manager = (ProjectManagerImpl)Host.Current.GetService<IProjectManager>();
            _history = Host.Current.GetService<IURControl>();
        }

        public void Dispose() => Host.Current.GetService<IPCContainer>().StopAll();

        /// <summary>A step of the history that does what the given functions do (as the Track/AspectRatio commands do).</summary>
        private class Step : IExecuteCommand
        {
            private readonly Func<CommandModel> _execute, _unExecute;
            public Step(Func<CommandModel> execute, Func<CommandModel> unExecute) { _execute = execute; _unExecute = unExecute; }
            public string Answer { get; private set; }
            public bool IsBatchUpdate { get; set; }
            public CommandModel Execute() => _execute();
            public CommandModel UnExecute() => _unExecute();
            public void AfterExecuteCmd() => Host.Current.GetService<IProjectManager>().Changed = true;
            public void AfterCPPCmd(string msg) => Answer = msg;
            public void BeginTransaction() { }
            public void EndTransaction() { }
            public void Dispose() { }
        }

        // ProjectFileController.CreateProject
        private ProjectManagementModel Create(AspectRatioModel ratio)
        {
            var project = new ProjectManagementModel(ratio ?? new AspectRatioModel());
            ((List<OperationLog>)project._OperationLogs).Add(new OperationLog());
            _manager.Changed = true;
            Assert.True(_manager.CreateProject(project));
            return project;
        }

        // ProjectFileController.SaveProject / SaveAsProject
        private bool Save(string path, List<MaterialModel> materials)
        {
            string backUp = _manager.SaveBackUp(path);
            File.Create(path).Close();
            _manager.CurrentProject.MaterialModelList = materials;
            _manager.CurrentProject.SavePath = path;
            bool success = _manager.SaveProject(path, EPort.MainServerPort);
            Host.Current.GetService<IUserOperateData>().GeneralOperate("SaveProject", "SaveProject:" + path + ",result:" + success, false);
            _manager.SaveRecoverBackUp(success, path, backUp);
            return success;
        }

        private Step AddTrack()
        {
            AddTrackContent track = null;
            return new Step(() => { using (var logic = new TrackLogic()) { if (track == null) track = logic.Add(); else logic.Add(track); } return new CommandModel(); },
                () => { using (var logic = new TrackLogic()) logic.Delete(track); return new CommandModel(); });
        }

        private static AddClipContent Clip(string trackId, int begin, int end) => new AddClipContent { ID = Guid.NewGuid().ToString("N"), TrackID = trackId, BeginTime = begin, EndTime = end };

        [Fact]
        public void A_created_project_is_saved_and_reopened_with_its_ratio_materials_and_operation_log()
        {
            ProjectManagementModel project = Create(new AspectRatioModel { Name = "9:16", Width = 9, Height = 16 });
            Assert.False(_manager.Saved);
            new TrackLogic().Add();
            TrackUtil.Timeline.Tracks[0].Segments.Add(Clip("Track1", 0, 99));
            string path = Path.Combine(_folder, "a.mmm"), copy = Path.Combine(_folder, "b.mmm");

            Assert.True(Save(path, new List<MaterialModel> { new MaterialModel { ID = "m1", FileName = "clip.mp4" } }));
            Assert.True(_manager.Saved);
            Assert.True(Save(copy, _manager.CurrentProject.MaterialModelList));
            Assert.Equal(copy, new ProjectService.RecentProjectRepository(null, Common.Utls.PathUtils.RecentProjectsCachePath).GetTopN(1)[0].ProjectPath);

            Create(null);
            ProjectManagementModel opened = _manager.OpenProject(path, null);
            _manager.ResetProject(opened, false);

            Assert.Equal(project.Id, opened.Id);
            Assert.Equal(path, opened.SavePath);
            Assert.Equal("9:16", new AspectRatioLogic().CurrentAspectRatio().Name);
            Assert.Equal("clip.mp4", opened.MaterialModelList.Single().FileName);
            Assert.Equal(100, new TrackLogic().GetMaxTime());
            Assert.Equal("Track1", TrackUtil.Timeline.Tracks.Single().Segments.Single().TrackID);
            Assert.False(_manager.Changed);
            Assert.True(_manager.Saved);
        }

        [Fact]
        public void Changed_is_set_by_an_edit_and_cleared_by_a_save()
        {
            Create(null);
            Assert.True(Save(Path.Combine(_folder, "p.mmm"), new List<MaterialModel>()));
            Assert.False(_manager.Changed);

            _history.Push(AddTrack());
            Assert.True(_manager.Changed);

            Assert.True(Save(Path.Combine(_folder, "p.mmm"), new List<MaterialModel>()));
            Assert.False(_manager.Changed);
        }

        [Fact]
        public void A_failed_save_puts_the_earlier_file_back()
        {
            string path = Path.Combine(_folder, "old.mmm");
            File.WriteAllText(path, "earlier");
            string backUp = _manager.SaveBackUp(path);
            File.Create(path).Close();
            _manager.SaveRecoverBackUp(false, path, backUp);

            Assert.Equal("earlier", File.ReadAllText(path));
            Assert.False(File.Exists(backUp));
        }

        [Fact]
        public void AutoSave_writes_a_compressed_copy_that_reopens_as_changed_and_DeleteProjectFile_removes_it()
        {
            ProjectManagementModel project = Create(null);
            new TrackLogic().Add();
            _manager.AutoSaveProject(EPort.MainServerPort);
            string autoSave = _manager.GetAutoSavePath(project);
            Assert.Equal((byte)0x1f, File.ReadAllBytes(autoSave)[0]);

            ProjectManagementModel opened = _manager.OpenProject(autoSave, null);
            _manager.ResetProject(opened, true);
            Assert.Equal(1, new TrackLogic().GetTrackCount());
            Assert.True(_manager.Changed);
            Assert.False(_manager.Saved);
            Assert.Null(opened.SavePath);

            _manager.DeleteProjectFiles(_manager.CurrentProject);
            Assert.False(File.Exists(autoSave));
        }

        [Fact]
        public void A_corrupt_or_missing_project_file_is_refused()
        {
            ProjectManagementModel current = Create(null);
            string garbage = Path.Combine(_folder, "bad.mmm"), empty = Path.Combine(_folder, "empty.mmm");
            File.WriteAllText(garbage, "{ not json");
            File.WriteAllText(empty, "{}");

            Assert.Null(_manager.OpenProject(Path.Combine(_folder, "none.mmm"), null));
            Assert.Null(_manager.OpenProject(garbage, null));
            Assert.Null(_manager.OpenProject(empty, null));
            Assert.Same(current, _manager.CurrentProject);
        }

        [Fact]
        public void Opening_reports_store_materials_whose_file_is_gone_and_takes_them_off_the_list()
        {
            Create(null);
            string file = Path.Combine(_folder, "here.png");
            File.WriteAllText(file, "");
            var lost = new MaterialModel { ID = "store/gone", IsSystem = true, SourceFileAddress = Path.Combine(_folder, "gone.png") };
            TrackUtil.Timeline._videos.Add(new AddClipContent { TrackID = "Track0", RawModel = lost });
            string path = Path.Combine(_folder, "lost.mmm");
            Assert.True(Save(path, new List<MaterialModel> { lost, new MaterialModel { ID = "store/here", IsSystem = true, SourceFileAddress = file }, new MaterialModel { ID = "mine" } }));

            List<MaterialModel> reported = null;
            ProjectManagementModel opened = _manager.OpenProject(path, p =>
            {
                reported = _manager.FindLostOnlineResources(p);
                _manager.DeleteLostOnlineMaterial(p);
            });

            Assert.Equal("store/gone", reported.Single().ID);
            Assert.Equal(new[] { "store/here", "mine" }, opened.MaterialModelList.Select(m => m.ID));
        }

        [Fact]
        public void GetProjectTotalTime_is_the_end_of_the_last_clip_of_any_kind()
        {
            Create(null);
            var logic = new TrackLogic();
            Assert.Equal(0, logic.GetMaxTime());

            TrackUtil.Timeline._videos.Add(Clip("Track0", 0, 99));
            logic.Add().Segments.Add(Clip("Track1", 50, 249));
            TrackUtil.Timeline._Audios.Add(new AudioClipContent { ClipData = Clip("Audio", 10, 149) });
            Assert.Equal(250, logic.GetMaxTime());
        }

        [Fact]
        public void An_added_track_is_undone_and_redone_through_the_engine_with_CanUndo_and_CanRedo_at_each_step()
        {
            Create(null);
            var logic = new TrackLogic();
            Assert.False(_history.CanUndo() || _history.CanRedo());

            var step = AddTrack();
            _history.Push(step);
            Assert.Equal("true", step.Answer);
            AddTrackContent track = logic.GetAllTrack().Single();
            Assert.True(_history.CanUndo());
            Assert.False(_history.CanRedo());

            _history.Undo();
            Assert.Equal(0, logic.GetTrackCount());
            Assert.False(_history.CanUndo());
            Assert.True(_history.CanRedo());

            _history.Redo();
            Assert.Same(track, logic.GetAllTrack().Single());
            Assert.True(_history.CanUndo());
            Assert.False(_history.CanRedo());

            _history.Undo();
            _history.Push(AddTrack());
            Assert.False(_history.CanRedo());
            _history.Dispose();
            Assert.False(_history.CanUndo());
        }

        [Fact]
        public void Tracks_can_be_added_up_to_the_engines_attach_tracks_and_deleted_only_when_one_is_empty()
        {
            Create(null);
            var logic = new TrackLogic();
            Assert.False(logic.CanDeleteTrack());
            for (int i = 1; i <= TrackLogic.MaxTrackCount; i++)
                Assert.Equal(i, logic.Add().Level);
            Assert.False(logic.CanAddTrack());
            Assert.True(logic.CanDeleteTrack());

            logic.GetAllTrack().ForEach(t => t.Segments.Add(Clip("Track" + t.Level, 0, 10)));
            Assert.False(logic.CanDeleteTrack());
        }

        [Fact]
        public void An_aspect_ratio_change_goes_to_the_engine_with_the_transitions_and_is_undone()
        {
            Create(null);
            TrackUtil.Timeline._transitions.Add(new AddTransitionContent { ID = "t1", TrackType = TransitionCategory.Video });
            var ratio = new AspectRatioLogic();
            var square = new AspectRatioModel { Name = "1:1", Width = 1, Height = 1 };
            Assert.Equal("16:9", ratio.CurrentAspectRatio().Name);
            Assert.True(ratio.IsRatioEquals(new AspectRatioModel { Name = "32:18", Width = 32, Height = 18 }));
            Assert.False(ratio.IsRatioEquals(square));

            // AspectRatioCommand with its TransitionAspectRatioCommand
            AspectRatioModel old = ratio.CurrentAspectRatio();
            CommandModel sent = null;
            var step = new Step(() => { ratio.SetAspectRatio(square); return sent = new TransitionLogic().SetAspectRatio(square); },
                () => { ratio.SetAspectRatio(old); return new TransitionLogic().SetAspectRatio(old); });
            _history.Push(step);
            Assert.Equal("1:1", ratio.CurrentAspectRatio().Name);
            Assert.Single(sent.Commands);
            Assert.Equal("true", step.Answer);

            _history.Undo();
            Assert.Equal("16:9", ratio.CurrentAspectRatio().Name);
        }
    }
}
