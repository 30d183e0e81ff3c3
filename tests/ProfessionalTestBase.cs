/*
 * Sets up the shared state for the professional track tests. The constructor registers the
 * services, builds an undo/redo history bound to the given port and sets the static
 * TrackLogic.SliceRelational flag. Tests then call NewProject, build materials with Material and
 * place them with Add, which pushes the add command through the history. Add, Clips and Layout
 * read back what landed on the static timeline, and Notify records each view event in _events.
 * Dispose stops every IPC connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.Models.ProfessionalEntity.Project;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Project;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>The professional track tests' setup: the services, a history on the engine stand-in's port, the view's events, a new project.</summary>
    public abstract class ProfessionalTestBase : IDisposable
    {
        /// <summary>
        /// A folder unique to each test instance, so files from parallel or earlier runs never
        /// collide.
        /// </summary>
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled only by Notify, in the order the command raises its events.
        /// </summary>
        protected readonly List<ProfessionalTrackEventEntity> _events = new List<ProfessionalTrackEventEntity>();
        protected readonly IURControl _history;

        /// <summary>
        /// Order matters: the services must be registered before URControl asks the host for
        /// IPCContainer.
        /// </summary>
        protected ProfessionalTestBase(EPort port = EPort.ProfessionalBatchProcessor)
        {
            Directory.CreateDirectory(_folder);
            new DataServiceController();
            _history = new URControl(Host.Current.GetService<IPCContainer>(), port);
            TrackLogic.SliceRelational = true;
        }

        /// <summary>
        /// Stops the connections the history and commands opened, so the next test starts without
        /// live ports.
        /// </summary>
        public void Dispose() => Host.Current.GetService<IPCContainer>().StopAll();

        /// <summary>
        /// Passed as the event callback to MaterialAddFromMaterial; it records the event and
        /// finishes at once, so the command never waits on it.
        /// </summary>
        protected Task Notify(ProfessionalTrackEventEntity e)
        {
            _events.Add(e);
            return Task.CompletedTask;
        }

        protected void Push(IExecuteCommand cmd)
        {
            // A null command would mean the add was refused, so the test fails here rather than at
            // a later lookup.
            Assert.NotNull(cmd);
            _history.Push(cmd);
        }

        /// <summary>ProjectFileController.CreateProject: a new current project (no tracks yet).</summary>
        protected static void NewProject(AspectRatioModel ratio = null)
        {
            // Without a ratio, a default AspectRatioModel is used; the cast on the next line
            // assumes _OperationLogs is a List, and one empty log entry is seeded before the
            // manager takes the project.
            var project = new ProjectManagementModel(ratio ?? new AspectRatioModel());
            ((List<OperationLog>)project._OperationLogs).Add(new OperationLog());
            Assert.True(Host.Current.GetService<IProjectManager>().CreateProject(project));
        }

        /// <summary>
        /// Video materials with no category fall into MediaType.Videos; other types keep a null
        /// category unless one is given.
        /// </summary>
        protected static MaterialModel Material(string id, int frames, MaterialType type = MaterialType.Video, string category = null) => new MaterialModel
        {
            ID = id, FileName = id, DisplayName = id, SourceFileAddress = "/media/" + id, _Type = type,
            Category = category ?? (type == MaterialType.Video ? MediaType.Videos : null), FpsLength = frames
        };

        /// <summary>MaterialAddFromMaterial (onto the track, or where they go); the clips made of the materials.</summary>
        protected List<AddClipContent> Add(string trackId, int time, params MaterialModel[] materials)
        {
            // Each returned clip is the last clip on any track whose raw model has that material's
            // ID, so adding a material twice returns the newest clip; Last throws if the add
            // placed nothing.
            Push(Unitity.MaterialAddFromMaterial(new MaterialsAddEntity { Materials = materials.ToList(), TrackId = trackId, Time = time }, Notify));
            return materials.Select(m => Clips().Last(c => c.RawModel.ID == m.ID)).ToList();
        }

        /// <summary>
        /// A fresh flattened list over all tracks of the static timeline, in track order.
        /// </summary>
        protected static List<AddClipContent> Clips() => TrackLogic.Timeline.Tracks.SelectMany(t => t.Clips).ToList();

        /// <summary>The track's clips as material:begin-end:in-out.</summary>
        protected static string Layout(string trackId) =>
            string.Join(" ", new TrackLogic().FindTrack(trackId).Clips.Select(c => $"{c.RawModel.ID}:{c.BeginTime}-{c.EndTime}:{c.In}-{c.Out}"));
    }
}
