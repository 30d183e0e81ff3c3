using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Models.Model.ProjectManagementModel;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    internal class RestoreProjectController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _notifyTrackEvent;

        public RestoreProjectController(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            _notifyTrackEvent = notifyTrackEvent;
        }

        public Task<ProjectManagementModel> OpenProject(string projectPath, bool isAutoSave) => throw new NotImplementedException();

        public void SetCurrentProject(string projectId) => throw new NotImplementedException();

        public void RestoreProject(ProjectManagementModel projectModel) => throw new NotImplementedException();
    }
}
