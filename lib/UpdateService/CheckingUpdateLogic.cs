using System;
using System.Collections.Generic;
using SelneTro.LogFactory.ITF;

namespace SelneTro.UpdateService
{
    public class UpdateInfo
    {
    }

    public class CheckingUpdateLogic
    {
        private readonly ILog _log;

        public CheckingUpdateLogic(ILog log)
        {
            _log = log;
        }

        public event Action<int> ReportProcess;
        public event Action<Exception> DownLoadError;
        public event EventHandler FullyDownloaded;

        public string CurrentVersion { get; private set; }
        public string UpdateVersionDisPlayStr { get; private set; }
        public string UpdateDescription { get; private set; }
        public string FullyDownLoadPath { get; private set; }
        public bool IsDownLoading { get; private set; }
        public UpdateInfo UpdateInfo { get; private set; }
        public List<string> UpgradeInfos { get; private set; }

        public bool IsCheckUpdate(Version currentVersion) => throw new NotImplementedException();
        public void HttpDownLoadFile() => throw new NotImplementedException();
        public void CancelDownLoad() => throw new NotImplementedException();
        public void CleanUp() => throw new NotImplementedException();
    }
}
