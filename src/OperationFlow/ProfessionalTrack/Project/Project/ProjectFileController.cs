using System;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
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
        /// 当前工程（专业轨）
        /// </summary>
        public object GetProjectInfo()
        {
            return Application.Current.GetService<IProjectManager>().CurrentProject;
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
