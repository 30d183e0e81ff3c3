/*
 * Keeps the recent-projects list in a JSON file in the cache folder. Record reads the whole list,
 * drops any entry whose path matches the saved project's path (ignoring case), puts a new entry
 * first and rewrites the file. GetTopN reads the list and returns only entries that pass
 * VerifyCanUse. Both hold one static lock, so within the process a read and a rewrite never
 * interleave. A file that cannot be parsed is logged and treated as empty, so the next Record
 * overwrites it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProjectManagementModel;

namespace SelneTro.ProjectService
{
    /// <summary>The recently saved or opened projects, latest first, kept as JSON (RecentProjects.json) in the cache folder.</summary>
    public class RecentProjectRepository : IRecentProject
    {
        /// <summary>
        /// Static, so every instance shares it, even instances with different cache paths.
        /// </summary>
        private static readonly object Lock = new object();
        private readonly ILog _log;
        private readonly string _cachePath;

        public RecentProjectRepository(ILog log, string cachePath)
        {
            _log = log;
            _cachePath = cachePath;
        }

        private string FilePath => Path.Combine(_cachePath, "RecentProjects.json");

        /// <summary>The latest projects that can still be opened (see RecentProjectModel.VerifyCanUse).</summary>
        public List<RecentProjectModel> GetTopN(int count)
        {
            // VerifyCanUse runs before CanUse is read. Take stops the lazy Where after count
            // usable entries, so entries after those are not checked.
            lock (Lock)
                return Read().Where(p => { p.VerifyCanUse(); return p.CanUse; }).Take(count).ToList();
        }

        /// <summary>Puts the project's file at the head of the list (once).</summary>
        public void Record(ProjectManagementModel project)
        {
            lock (Lock)
            {
                List<RecentProjectModel> projects = Read();
                // Removing by path first keeps each path in the list once. For example, recording
                // B into [A, B, C] gives [B, A, C].
                projects.RemoveAll(p => string.Equals(p.ProjectPath, project.SavePath, StringComparison.OrdinalIgnoreCase));
                projects.Insert(0, new RecentProjectModel
                {
                    Id = project.Id,
                    Name = Path.GetFileNameWithoutExtension(project.SavePath),
                    ProjectPath = project.SavePath,
                    LastTime = DateTime.Now
                });
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(projects, Formatting.Indented));
            }
        }

        private List<RecentProjectModel> Read()
        {
            try
            {
                // A missing file, or a file holding just JSON null, gives an empty list.
                return File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<RecentProjectModel>>(File.ReadAllText(FilePath)) ?? new List<RecentProjectModel>() : new List<RecentProjectModel>();
            }
            catch (JsonException ex)
            {
                // Only JsonException is caught. File-system errors reach the caller.
                _log?.Log(LogType.ERROR, "recent projects list " + FilePath + " is unreadable; it starts again.", ex);
                return new List<RecentProjectModel>();
            }
        }
    }
}
