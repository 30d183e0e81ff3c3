using System;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.ProjectService.TrackOper.Logic.AspectRatio
{
    /// <summary>The aspect ratio of the project being edited (the project manager's current project).</summary>
    public class AspectRatioLogic : IDisposable
    {
        private static ProjectManagementModel Project => Host.Current.GetService<IProjectManager>().CurrentProject;

        public AspectRatioModel CurrentAspectRatio() => Project.AspectRatio;

        /// <summary>True when the ratio is the project's one (the same width to height), or none is given.</summary>
        public bool IsRatioEquals(AspectRatioModel ratio)
        {
            AspectRatioModel current = CurrentAspectRatio() ?? new AspectRatioModel();
            return ratio == null || (long)ratio.Width * current.Height == (long)ratio.Height * current.Width;
        }

        public void SetAspectRatio(AspectRatioModel ratio) => Project.AspectRatio = ratio;

        public void Dispose()
        {
        }
    }
}
