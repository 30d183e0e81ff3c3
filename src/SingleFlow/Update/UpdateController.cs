/*
 * Adapts CheckingUpdateLogic's progress, error and completion events into callbacks on one
 * UpdateRequestEntity. The constructor attaches the three handlers and Dispose detaches them.
 * Register sets the entity that receives events, and Ungister clears it so later events are
 * dropped. CheckUpdate runs the version check and copies the logic object's properties into an
 * UpdateResponseEntity. The download calls pass straight through to the logic object.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.UpdateService;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.Update
{
    internal class UpdateController : IDisposable
    {
        private CheckingUpdateLogic _UpdateLogic;
        private UpdateRequestEntity _RequestEntity;

        public UpdateController(ILog logger)
        {
            // Each controller owns its own logic object built with the given logger.
            _UpdateLogic = new CheckingUpdateLogic(logger);
            _UpdateLogic.ReportProcess += _UpdateLogic_ReportProcess;
            _UpdateLogic.DownLoadError += _UpdateLogic_DownLoadError;
            _UpdateLogic.FullyDownloaded += _UpdateLogic_FullyDownloaded;
        }

        private void _UpdateLogic_FullyDownloaded(object sender, EventArgs e)
        {
            // Only the entity is null-checked; the actions on it are invoked directly. A
            // registered entity therefore needs all three actions set.
            _RequestEntity?.DownloadCompleteAction(sender, e);
        }

        private void _UpdateLogic_DownLoadError(Exception exception)
        {
            _RequestEntity?.DownloadErrorAction(exception);
        }

        private void _UpdateLogic_ReportProcess(int percentage)
        {
            _RequestEntity?.UpdateProgressAction(percentage);
        }

        public void Register(UpdateRequestEntity requestEntity)
        {
            // Only one entity is held, so a second Register replaces the first and events go only
            // to the newest one.
            _RequestEntity = requestEntity;
        }

        public void Ungister()
        {
            _RequestEntity = null;
        }

        public UpdateResponseEntity CheckUpdate(Version currentVertion)
        {
            // The other properties are read after IsCheckUpdate returns, in this order.
            bool isupdate = _UpdateLogic.IsCheckUpdate(currentVertion);
            UpdateResponseEntity r = new UpdateResponseEntity()
            {
                CheckUpdate = isupdate,
                CurrentVersion = _UpdateLogic.CurrentVersion,
                UpdateVersionDisPlayStr = _UpdateLogic.UpdateVersionDisPlayStr,
                UpdateDescription = _UpdateLogic.UpdateDescription,
                FullyDownLoadPath = _UpdateLogic.FullyDownLoadPath,
                IsDownLoading = _UpdateLogic.IsDownLoading,
                UpdateInfo=_UpdateLogic.UpdateInfo,
                UpgradeInfos=_UpdateLogic.UpgradeInfos
            };
            return r;
        }

        public void StartDownload()
        {
            _UpdateLogic.HttpDownLoadFile();
        }

        public void CancelDownload()
        {
            _UpdateLogic.CancelDownLoad();
        }

        public void ClearUp()
        {
            _UpdateLogic.CleanUp();
        }

        public void Dispose()
        {
            // Only the three handlers are detached here; a running download is not cancelled by
            // Dispose.
            _UpdateLogic.ReportProcess -= _UpdateLogic_ReportProcess;
            _UpdateLogic.DownLoadError -= _UpdateLogic_DownLoadError;
            _UpdateLogic.FullyDownloaded -= _UpdateLogic_FullyDownloaded;
        }
    }
    /// <summary>
    /// Public fields, set by the caller, that the controller's event handlers invoke: percentage
    /// progress, completion with the original sender and args, and download errors.
    /// </summary>
    public class UpdateRequestEntity
    {
        public Action<int> UpdateProgressAction;
        public Action<object, EventArgs> DownloadCompleteAction;
        public Action<Exception> DownloadErrorAction;
    }

    public class UpdateResponseEntity
    {
        /// <summary>
        /// Setters are internal except FullyDownLoadPath, whose setter is public, so callers
        /// outside the assembly can change only that one field.
        /// </summary>
        public bool CheckUpdate { get; internal set; }
        public string CurrentVersion { get; internal set; }
        public string UpdateVersionDisPlayStr { get; internal set; }
        public string UpdateDescription { get; internal set; }
        public string FullyDownLoadPath { get; set; }
        public bool IsDownLoading { get; internal set; }

        public UpdateInfo UpdateInfo { get; internal set; }

        public List<string> UpgradeInfos { get; internal set; }
    }

}
