/*
 * Project data: identity, save path, aspect ratio, materials, saved timeline states and an
 * optional professional timeline, plus the entry the recent-projects list shows.
 */
using System;
using System.Collections.Generic;
using SelneTro.GAService.Models;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.Models.Model.ProjectManagementModel
{
    public class ProjectManagementModel
    {
        /// <summary>
        /// Leaves AspectRatio null; the other constructor sets it.
        /// </summary>
        public ProjectManagementModel()
        {
        }

        public ProjectManagementModel(AspectRatioModel aspectRatio)
        {
            AspectRatio = aspectRatio;
        }

        public string Id { get; set; }
        public string Version { get; set; }
        public string SavePath { get; set; }
        public AspectRatioModel AspectRatio { get; set; }
        /// <summary>
        /// MaterialModelList has no initializer and is null until assigned, while _OperationLogs
        /// starts empty.
        /// </summary>
        public List<MaterialModel> MaterialModelList { get; set; }
        public IList<OperationLog> _OperationLogs { get; set; } = new List<OperationLog>();
        /// <summary>The professional (multi-track) timeline; null until the professional track edits the project.</summary>
        public SelneTro.ProjectService.ProfessionalTrack.Models.ProTimeline ProfessionalTimeline { get; set; }
    }

    public class RecentProjectModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProjectPath { get; set; }
        public DateTime LastTime { get; set; }
        public string DisplayImg { get; set; }

        /// <summary>Whether the project can still be opened, its file being there (VerifyCanUse).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool CanUse { get; private set; }

        /// <summary>
        /// CanUse is false until this runs and is not serialized, so it must be rerun after
        /// loading; a null or missing path gives false.
        /// </summary>
        public void VerifyCanUse() => CanUse = System.IO.File.Exists(ProjectPath);
    }
}
