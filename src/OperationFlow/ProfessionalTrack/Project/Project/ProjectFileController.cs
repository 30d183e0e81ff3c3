/*
 * Adds professional-track needs to the shared project file controller: save-as under a new project
 * id in the projects cache folder, the current project, and a clip lookup on the professional
 * timeline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Common.Utls;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Project
{
    /// <summary>
    /// 专业轨的工程文件：与简单轨同一工程（创建、保存、自动保存），另有工程信息与片段查询
    /// </summary>
    internal class ProjectFileController : SelneTro.Bridge.SingleFlow.Project.ProjectFileController
    {
        public ProjectFileController(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) : base(null)
        {
        }

        /// <summary>
        /// 另存为新工程：当前工程改用newProjectId，存为工程文件夹中的&lt;id&gt;.mmm；保存失败则保留原ID
        /// </summary>
        public new bool SaveAsProject(string newProjectId, List<SelneTro.Models.MaterialModel> materials)
        {
            // The id is changed before saving so that the file written already carries the new id.
            // Example: new id "p2" saves to ProjectsCachePath/p2.mmm.
            string oldId = _projectManager.CurrentProject.Id;
            _projectManager.CurrentProject.Id = newProjectId;
            bool success = base.SaveAsProject(Path.Combine(PathUtils.ProjectsCachePath, newProjectId + ".mmm"), materials);
            // On failure the old id is put back, so the open project is not left named after a
            // file that was never written.
            if (!success)
                _projectManager.CurrentProject.Id = oldId;
            return success;
        }

        /// <summary>
        /// 当前工程（专业轨）
        /// </summary>
        public object GetProjectInfo()
        {
            return _projectManager.CurrentProject;
        }

        /// <summary>
        /// 专业轨上的片段，没有则为null
        /// </summary>
        public AddClipContent GetClipContent(string id)
        {
            return new TrackLogic().FindClip(id);
        }
    }
}
