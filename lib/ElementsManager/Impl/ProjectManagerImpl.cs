using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SelneTro.AdvertService;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.Communication.ITF;
using SelneTro.Common.Utls;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.ProjectService;

namespace SelneTro.ElementsManager.Impl
{
    public class ProjectManagerImpl : IProjectManager
    {
        private readonly ILog _log;
        private readonly IUserOperateData _userOperate;
        private readonly FileOprationImpl _fileOpration;
        private readonly ThumbManager _thumbManager;
        private readonly IPCContainer _container;
        private readonly VideoTemplateService _videoTemplate;
        private readonly RotateFlipStateManager _rotateFlip;
        private readonly RecentProjectRepository _recent;

        public ProjectManagerImpl(ILog log, IUserOperateData userOperate, FileOprationImpl fileOpration, ThumbManager thumbManager,
            IPCContainer container, VideoTemplateService videoTemplate, RotateFlipStateManager rotateFlip)
        {
            _log = log;
            _userOperate = userOperate;
            _fileOpration = fileOpration;
            _thumbManager = thumbManager;
            _container = container;
            _videoTemplate = videoTemplate;
            _rotateFlip = rotateFlip;
            _recent = new RecentProjectRepository(log, PathUtils.RecentProjectsCachePath);
        }

        /// <summary>Version written into new projects; RestoreProjectController rescales the clips of files older than 7.4.0.</summary>
        public const string ProjectVersion = "7.4.0";

        public ProjectManagementModel CurrentProject { get; private set; }
        public bool Changed { get; set; }

        /// <summary>True once the project has a file of its own (it was saved or opened from one).</summary>
        public bool Saved { get; private set; }

        public bool CreateProject(ProjectManagementModel project)
        {
            project.Id = string.IsNullOrEmpty(project.Id) ? Guid.NewGuid().ToString("N") : project.Id;
            project.Version = project.Version ?? ProjectVersion;
            CurrentProject = project;
            Saved = false;
            _log?.Log(LogType.INFO, "project created: " + project.Id);
            return true;
        }

        /// <summary>
        /// Reads a project file: JSON, plain as SaveProject writes it or gzip-compressed as AutoSaveProject does.
        /// Null when the file is missing, corrupt, or holds no project (an id, a version and an operation log).
        /// </summary>
        public ProjectManagementModel OpenProject(string projectPath, Action<ProjectManagementModel> notifyLostOnlineResources)
        {
            ProjectManagementModel project;
            bool compressed;
            try
            {
                byte[] data = File.ReadAllBytes(projectPath);
                compressed = data.Length > 1 && data[0] == 0x1f && data[1] == 0x8b;
                Stream stream = new MemoryStream(data);
                using (var reader = new StreamReader(compressed ? new GZipStream(stream, CompressionMode.Decompress) : stream, Encoding.UTF8))
                    project = JsonConvert.DeserializeObject<ProjectManagementModel>(reader.ReadToEnd());
            }
            catch (Exception ex)
            {
                _log?.Log(LogType.ERROR, "project file " + projectPath + " could not be read.", ex);
                return null;
            }
            if (string.IsNullOrEmpty(project?.Id) || string.IsNullOrEmpty(project.Version) || project._OperationLogs?.FirstOrDefault() == null)
            {
                _log?.Log(LogType.ERROR, "project file " + projectPath + " holds no project.");
                return null;
            }
            // A plain file is the project itself, wherever it lies now; an autosave copy keeps the path its project was saved to.
            if (!compressed)
                project.SavePath = projectPath;
            notifyLostOnlineResources?.Invoke(project);
            return project;
        }

        /// <summary>Makes an opened project the current one. An autosave copy holds edits not saved yet, so it stays changed.</summary>
        public void ResetProject(ProjectManagementModel project, bool isAutoSave)
        {
            CurrentProject = project;
            Changed = isAutoSave;
            Saved = !string.IsNullOrEmpty(project.SavePath);
            if (!isAutoSave)
                _recent.Record(project);
        }

        /// <summary>The store's materials (their files live in the resource cache) of the project whose file is gone.</summary>
        public List<MaterialModel> FindLostOnlineResources(ProjectManagementModel project)
        {
            IEnumerable<OperationLog> logs = project._OperationLogs.Where(l => l != null);
            IEnumerable<AddClipContent> clips = logs.SelectMany(l => l._videos.Concat(l.Tracks.SelectMany(t => t.Segments ?? new List<AddClipContent>())).Concat(l._Audios.Select(a => a.ClipData)));
            return (project.MaterialModelList ?? new List<MaterialModel>())
                .Concat(clips.Select(c => c.RawModel))
                .Concat(logs.SelectMany(l => l._transitions.Select(t => t.RawModel)))
                .Where(m => m != null && m.IsSystem && !File.Exists(m.SourceFileAddress))
                .GroupBy(m => m.ID).Select(g => g.First()).ToList();
        }

        /// <summary>Takes the lost store materials off the project's material list; they come back once downloaded again.</summary>
        public void DeleteLostOnlineMaterial(ProjectManagementModel project)
        {
            HashSet<string> lost = new HashSet<string>(FindLostOnlineResources(project).Select(m => m.ID));
            project.MaterialModelList?.RemoveAll(m => m.IsSystem && lost.Contains(m.ID));
        }

        /// <summary>Deletes the project's cached files: its autosave copy.</summary>
        public void DeleteProjectFiles(ProjectManagementModel project)
        {
            if (project != null)
                File.Delete(GetAutoSavePath(project));
        }

        /// <summary>Writes the current project, compressed, to its autosave copy in the cache (GetAutoSavePath).</summary>
        public void AutoSaveProject(EPort port)
        {
            ProjectManagementModel project = CurrentProject;
            if (project == null)
                return;
            try
            {
                string path = GetAutoSavePath(project);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var writer = new StreamWriter(new GZipStream(File.Create(path), CompressionMode.Compress), new UTF8Encoding(false)))
                    writer.Write(JsonConvert.SerializeObject(project));
            }
            catch (Exception ex)
            {
                _log?.Log(LogType.ERROR, "autosave of project " + project.Id + " failed.", ex);
            }
        }

        /// <summary>The autosave copy of a project: AutoSave/&lt;id&gt;.mmm in the cache folder.</summary>
        public string GetAutoSavePath(ProjectManagementModel project) => Path.Combine(PathUtils.CachePath, "AutoSave", project.Id + ".mmm");

        /// <summary>Writes the current project to the file as JSON; it then counts as saved and unchanged and heads the recent projects.</summary>
        public bool SaveProject(string savePath, EPort port)
        {
            try
            {
                File.WriteAllText(savePath, JsonConvert.SerializeObject(CurrentProject, Formatting.Indented), new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                _log?.Log(LogType.ERROR, "project could not be saved to " + savePath + ".", ex);
                return false;
            }
            Changed = false;
            Saved = true;
            _recent.Record(CurrentProject);
            return true;
        }

        /// <summary>Copies a file about to be overwritten to the temp folder; null when there is none.</summary>
        public string SaveBackUp(string savePath)
        {
            if (!File.Exists(savePath))
                return null;
            string backUpPath = Path.Combine(PathUtils.TempFilesCachPath, Guid.NewGuid().ToString("N") + ".bak");
            File.Copy(savePath, backUpPath);
            return backUpPath;
        }

        /// <summary>After a failed save the file is put back as it was (or removed, if it is new); the backup goes either way.</summary>
        public void SaveRecoverBackUp(bool success, string savePath, string backUpPath)
        {
            if (!success && backUpPath != null)
                File.Copy(backUpPath, savePath, true);
            else if (!success)
                File.Delete(savePath);
            if (backUpPath != null)
                File.Delete(backUpPath);
        }
    }
}
