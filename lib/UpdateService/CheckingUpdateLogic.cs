using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelneTro.Common.Utls;
using SelneTro.Common.WebService;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.UpdateService
{
    /// <summary>The newest version as the update server describes it.</summary>
    public class UpdateInfo
    {
        public string Version { get; set; }
        public string Description { get; set; }
        public List<string> UpgradeInfos { get; set; }
        public string PackageName { get; set; }
    }

    /// <summary>
    /// Asks the update server (setting UpdateServerUrl: {url}/version, {url}/package/{name}) for its newest version
    /// and downloads that version's package into the cache folder's Update folder.
    /// </summary>
    public class CheckingUpdateLogic
    {
        private readonly ILog _log;
        private CancellationTokenSource _cancel;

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

        private static string ServerUrl => ConfigurationManager.AppSettings["UpdateServerUrl"]?.TrimEnd('/');

        private static string UpdateFolder => Directory.CreateDirectory(Path.Combine(PathUtils.CachePath, "Update")).FullName;

        /// <summary>True when the server's version is newer than currentVersion (missing parts count as 0); false also when the server can't be read.</summary>
        public bool IsCheckUpdate(Version currentVersion)
        {
            CurrentVersion = currentVersion?.ToString();
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    UpdateInfo = JsonConvert.DeserializeObject<UpdateInfo>(client.DownloadString(ServerUrl + "/version"));
            }
            catch (Exception ex)
            {
                _log.Log(LogType.ERROR, "Checking for an update failed", ex);
                UpdateInfo = null;
            }
            UpdateVersionDisPlayStr = UpdateInfo?.Version == null ? null : "V" + UpdateInfo.Version;
            UpdateDescription = UpdateInfo?.Description;
            UpgradeInfos = UpdateInfo?.UpgradeInfos ?? new List<string>();
            return currentVersion != null && Version.TryParse(UpdateInfo?.Version, out Version newest) && Full(newest) > Full(currentVersion);
        }

        private static Version Full(Version v) => new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

        /// <summary>
        /// Starts downloading the package of the last check in the background: ReportProcess gives the percentage,
        /// FullyDownloaded the end (FullyDownLoadPath is then set), DownLoadError a failure. Does nothing while a download runs.
        /// </summary>
        public void HttpDownLoadFile()
        {
            if (IsDownLoading)
                return;
            if (string.IsNullOrEmpty(UpdateInfo?.PackageName))
            {
                DownLoadError?.Invoke(new InvalidOperationException("No update has been found to download"));
                return;
            }
            IsDownLoading = true;
            FullyDownLoadPath = null;
            var cancel = _cancel = new CancellationTokenSource();
            string url = ServerUrl + "/package/" + Uri.EscapeDataString(UpdateInfo.PackageName);
            string file = Path.Combine(UpdateFolder, Path.GetFileName(UpdateInfo.PackageName));
            Task.Run(() => DownLoad(url, file, cancel.Token));
        }

        /// <summary>Through HttpWebService, which keeps the file as a .part until it is complete and removes it after a failure or cancel.
        /// The download counts as over before its end is reported, so a handler can start the next one.</summary>
        private async Task DownLoad(string url, string file, CancellationToken token)
        {
            bool done;
            try
            {
                int reported = -1;
                done = await new HttpWebService(_log).DownloadFileAsync(url, file, (read, total) =>
                {
                    int percentage = total > 0 ? (int)(read * 100 / total) : 0;
                    if (percentage != reported)
                        ReportProcess?.Invoke(reported = percentage);
                }, token);
                if (done)
                    FullyDownLoadPath = file;
            }
            finally
            {
                IsDownLoading = false;
            }
            if (done)
                FullyDownloaded?.Invoke(this, EventArgs.Empty);
            else if (token.IsCancellationRequested)
                _log.Log(LogType.INFO, "The update download was cancelled");
            else
                DownLoadError?.Invoke(new WebException("Downloading the update failed: " + url));
        }

        /// <summary>Stops a running download; it removes its file as it ends, shortly after.</summary>
        public void CancelDownLoad()
        {
            _cancel?.Cancel();
        }

        /// <summary>Stops a running download and removes the downloaded packages.</summary>
        public void CleanUp()
        {
            CancelDownLoad();
            foreach (string file in Directory.GetFiles(UpdateFolder))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException ex)
                {
                    _log.Log(LogType.WARN, "Removing the update package failed: " + file, ex);
                }
            }
            FullyDownLoadPath = null;
        }
    }
}
