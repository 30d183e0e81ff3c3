using System;
using System.Collections.Generic;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProjectManagementModel;

namespace SelneTro.ProjectService
{
    public class RecentProjectRepository : IRecentProject
    {
        private readonly ILog _log;
        private readonly string _cachePath;

        public RecentProjectRepository(ILog log, string cachePath)
        {
            _log = log;
            _cachePath = cachePath;
        }

        public List<RecentProjectModel> GetTopN(int count) => throw new NotImplementedException();
    }
}
