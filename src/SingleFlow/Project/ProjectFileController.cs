/*
 * Performs project-file operations by delegating to an IProjectManager: it reports saved and
 * changed state, reads the timeline's total length, autosaves, saves, saves as, creates a project
 * and deletes the project's cache files. Save and save-as first require the main server to be
 * reachable over IPC. They then resolve the target path, take a backup, create the target file,
 * attach the material list, record a behaviour with the GA service if one was resolved, save
 * through the main server port, log the user operation and pass the outcome to the recover-backup
 * step. The callback supplied at construction is used only after a project is created
 * successfully.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Infrastructure.Interfaces;
using System.Windows;
using SelneTro.GAService.Models;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.DependencyInjection;

namespace SelneTro.Bridge.SingleFlow.Project
{
    /// <summary>
    /// 工程文件的控制
    /// 工程的可以分为文件操作，和时间轴操作两大部分
    /// 本类是工程文件的一些操作
    /// </summary>
    internal class ProjectFileController : IDisposable
    {
        #region construct

        /// <summary>
        /// Invoked after a successful CreateProject with a CleanStoryTimeline status; it may be
        /// null, because it is called with ?.
        /// </summary>
        Action<Bridge.Models.ProjectOperEntity> _afterExecCmd;
        protected IProjectManager _projectManager;
        IUserOperateData _userOperate;
        Communication.ITF.IPCContainer _ipcContainer;
        GAService.ITF.IGAService _gAService;
        readonly LogFactory.ITF.ILog _logger;

        public ProjectFileController(Action<Bridge.Models.ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
            // Every dependency is resolved from Application.Current, so the controller can only be
            // constructed while the WPF application object exists.
            _projectManager = Application.Current.GetService<IProjectManager>();
            _userOperate = Application.Current.GetService<IUserOperateData>();
            _ipcContainer = Application.Current.GetService<Communication.ITF.IPCContainer>();
            _gAService = Application.Current.GetService<GAService.ITF.IGAService>();
            _logger = Application.Current.GetService<LogFactory.ITF.ILog>();
        }

        #endregion construct


        public bool IsNewProject()
        {
            // A project counts as new as long as the manager reports that it has not been saved.
            return !_projectManager.Saved;
        }

        /// <summary>
        /// 工程的总的时间长度
        /// </summary>
        public int GetProjectTotalTime()
        {
            // The total length is whatever TrackLogic.GetMaxTime reports, and the logic object is
            // disposed as soon as the value is read.
            using (TrackLogic logic = new TrackLogic())
            {
                return logic.GetMaxTime();
            }
        }

        public bool AutoSaveProject(List<SelneTro.Models.MaterialModel> materials)
        {
            // Materials are attached only when a current project exists, but the autosave call
            // below runs either way.
            if (_projectManager.CurrentProject != null)
            {
                _projectManager.CurrentProject.MaterialModelList = materials;
            }
            _projectManager.AutoSaveProject(Communication.EPort.MainServerPort);

           // The caller is always told true, whatever the autosave did.
           return true;
        }

        public bool ProjectChanged()
        {
            return _projectManager.Changed;
        }

        public void SetProjectChanged()
        {
            _projectManager.Changed = true;
        }




        /// <summary>
        ///判断主基础服务器是否存在 
        /// </summary>
        private bool ExistMainServer()
        {
            return _ipcContainer.ExistServer(Communication.EPort.MainServerPort);
        }

        /// <summary>
        /// 工程保存
        /// </summary>
        public bool SaveProject(string savePath, List<SelneTro.Models.MaterialModel> materials)
        {
            // Without the main server, no file is touched and the save reports failure.
            if (!ExistMainServer())
            {
                _logger.Log(LogFactory.LogType.DEBUG, "save project main server is not existed");
                return false;
            }
            // An unchanged project skips writing entirely and counts as a successful save.
            if (_projectManager.Changed)
            {
                // An empty path falls back to the path the project was last saved to; if that is
                // empty too, the save fails before anything is written.
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = _projectManager.CurrentProject.SavePath;
                }

                if (string.IsNullOrEmpty(savePath))
                {
                    return false;
                }

                // 保存工程备份路径
                string projectBackUpPath = _projectManager.SaveBackUp(savePath);

                // SaveBackUp has already been given savePath before this line, which matters
                // because File.Create truncates an existing file; the handle is closed at once,
                // leaving an empty file at savePath.
                System.IO.File.Create(savePath).Close();

                // The material list and path are placed on the current project before the
                // manager's SaveProject call.
                _projectManager.CurrentProject.MaterialModelList = materials;
                _projectManager.CurrentProject.SavePath = savePath;

                _gAService?.RecordBehavior(new SaveprojectModel());
                bool success = _projectManager.SaveProject(savePath, Communication.EPort.MainServerPort);
                // The user operation is logged with the path and the result, whether or not the
                // save succeeded.
                _userOperate.GeneralOperate("SaveProject", "SaveProject:" + savePath + ",result:" + success, false);

                // The success flag, target path and backup path from the earlier step are handed
                // back to the manager together.
                _projectManager.SaveRecoverBackUp(success, savePath, projectBackUpPath);


                return success;
            }
            return true;
        }

        /// <summary>
        /// 另存为，工程保存
        /// </summary>
        public bool SaveAsProject(string savePath, List<SelneTro.Models.MaterialModel> materials)
        {
            if (!ExistMainServer())
            {
                _logger.Log(LogFactory.LogType.DEBUG, "save as project main server is not existed");
                return false;
            }
            // Changed is forced to true, so the branch below is always taken and save-as writes
            // even an unchanged project.
            _projectManager.Changed = true;
            if (_projectManager.Changed)
            {
                if (string.IsNullOrEmpty(savePath))
                {
                    // Same fallback as SaveProject: an empty path uses the project's stored path,
                    // and a missing stored path fails.
                    savePath = _projectManager.CurrentProject.SavePath;
                }

                if (string.IsNullOrEmpty(savePath))
                {
                    return false;
                }

                // 保存工程备份路径
                string projectBackUpPath = _projectManager.SaveBackUp(savePath);

                // As in SaveProject, the backup is requested before this line truncates or creates
                // the target file.
                System.IO.File.Create(savePath).Close();


                _projectManager.CurrentProject.MaterialModelList = materials;
                _projectManager.CurrentProject.SavePath = savePath;

                _gAService?.RecordBehavior(new SaveprojectModel());

                bool success = _projectManager.SaveProject(savePath, Communication.EPort.MainServerPort);
                _userOperate.GeneralOperate("SaveProject", "SaveProject:" + savePath + ",result:" + success, false);

                _projectManager.SaveRecoverBackUp(success, savePath, projectBackUpPath);

                return success;
            }
            return true;
        }


        public bool CreateProject(AspectRatioModel ratioModel)
        {
            // The new project is built from the chosen aspect ratio, and its operation log
            // collection is cast to a List and given one new OperationLog entry.
            ProjectManagementModel project = new ProjectManagementModel(ratioModel);
            ((List<OperationLog>)project._OperationLogs).Add(new OperationLog());
            // Changed is set before creation is attempted, so it remains true even when
            // CreateProject returns false.
            _projectManager.Changed = true;
            if (_projectManager.CreateProject(project))
            {
                // Only a successful creation notifies listeners, asking them to clear the story
                // timeline.
                _afterExecCmd?.Invoke(new Bridge.Models.ProjectOperEntity() { Status = Bridge.Models.ProjectOperStatus.CleanStoryTimeline });
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除工程缓存
        /// </summary>
        public void DeleteProjectFile()
        {
            // The files removed are the ones the manager associates with the current project.
            _projectManager.DeleteProjectFiles(_projectManager.CurrentProject);
        }

        public void Dispose()
        {

        }
    }
}
