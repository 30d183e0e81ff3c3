/*
 * Service contracts shared across the application: picking files through a common dialog, listing
 * recent projects, analytics page and ping records, and user operation logs. They also cover the
 * project lifecycle, from create and open through save, autosave and backup to removing lost
 * online materials and project files.
 */
using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ProjectManagementModel;

namespace SelneTro.Infrastructure.Interfaces
{
    public interface IFileOpration
    {
        List<string> GetFilesByCommDialog(string filter, bool multiselect);
    }

    public interface IRecentProject
    {
        List<RecentProjectModel> GetTopN(int count);
    }

    /// <summary>
    /// RecordGAImpl implements this by storing each url in a list and logging it, without opening
    /// or sending anything.
    /// </summary>
    public interface IRecordGA
    {
        void DisplayRecord(string url);
        void HideRecordAsync(string url);
    }

    public interface IUserOperateData
    {
        void GeneralOperate(string operate, string content, bool flag = true);
        void MeterialOperate(UserOperateLogType logType, string name, OperateCommand command, string content);
    }

    /// <summary>
    /// Changed can be set by callers, while Saved is read-only and reported by the manager.
    /// </summary>
    public interface IProjectManager
    {
        ProjectManagementModel CurrentProject { get; }
        bool Changed { get; set; }
        bool Saved { get; }
        bool CreateProject(ProjectManagementModel project);
        ProjectManagementModel OpenProject(string projectPath, Action<ProjectManagementModel> notifyLostOnlineResources);
        void ResetProject(ProjectManagementModel project, bool isAutoSave);
        List<MaterialModel> FindLostOnlineResources(ProjectManagementModel project);
        void DeleteLostOnlineMaterial(ProjectManagementModel project);
        void DeleteProjectFiles(ProjectManagementModel project);
        void AutoSaveProject(EPort port);
        bool SaveProject(string savePath, EPort port);
        string SaveBackUp(string savePath);
        void SaveRecoverBackUp(bool success, string savePath, string backUpPath);
    }
}
