using System;
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model;

namespace SelneTro.AdvertService
{
    public class UserOperateDataService : IUserOperateData
    {
        private readonly ILog _log;

        public UserOperateDataService(ILog log)
        {
            _log = log;
        }

        /// <summary>Writes the user's operation to the log.</summary>
        public void GeneralOperate(string operate, string content, bool flag = true) => _log.Log(LogType.UserAction, operate + ": " + content);
        public void MeterialOperate(UserOperateLogType logType, string name, OperateCommand command, string content) => throw new NotImplementedException();
    }

    public class TemplateRepository : ITemplateRepository
    {
        private readonly ILog _log;

        public TemplateRepository(ILog log)
        {
            _log = log;
        }
    }

    public class VideoTemplateService
    {
        private readonly ILog _log;

        public VideoTemplateService(ILog log)
        {
            _log = log;
        }
    }

    public class UserConfig : IUserConfig
    {
    }
}
