using System;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    /// <summary>Opens a project file for the professional track: reads it, makes it the current project, then gives its timeline to the engine and the view.</summary>
    internal class RestoreProjectController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _notifyTrackEvent;
        private readonly IProjectManager _projectManager;
        private readonly IPCContainer _ipcContainer;
        private ProjectManagementModel _opened;
        private bool _isAutoSave;

        public RestoreProjectController(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            _notifyTrackEvent = notifyTrackEvent;
            _projectManager = Application.Current.GetService<IProjectManager>();
            _ipcContainer = Application.Current.GetService<IPCContainer>();
        }

        /// <summary>Reads the project file (null when it holds no project); the current project stays until SetCurrentProject.</summary>
        public Task<ProjectManagementModel> OpenProject(string projectPath, bool isAutoSave)
        {
            _isAutoSave = isAutoSave;
            return Task.Run(() => _opened = _projectManager.OpenProject(projectPath, null));
        }

        /// <summary>Makes the project read last (of this id) the current one.</summary>
        public void SetCurrentProject(string projectId)
        {
            if (_opened != null && _opened.Id == projectId)
                _projectManager.ResetProject(_opened, _isAutoSave);
        }

        /// <summary>Sends the current project's timeline to the engine's (cleared) professional project and shows it.</summary>
        public void RestoreProject(ProjectManagementModel projectModel)
        {
            ProTimeline timeline = TrackLogic.Timeline;
            _ipcContainer.Send(EPort.ProfessionalBatchProcessor, TimelineEdit.Sync(new ProTimeline(), timeline), 60000);
            _notifyTrackEvent.Notify(ProfessionalTrackEventType.OnAfterRestoreProject, projectModel);
            _notifyTrackEvent.Notify(ProfessionalTrackEventType.AspectRatioChanged, projectModel.AspectRatio);
            _notifyTrackEvent.NotifyTimeline(timeline);
        }
    }
}
