/*
 * Lets the app drive one video preview through a single PreviewManager, built in the constructor
 * for the given EPort. Nearly every public member passes its arguments to the manager method of
 * the same name and hands back its result, so any state such as play status, frames or
 * subscriptions lives in the manager. Only two members add behaviour of their own. SetAspectRatio
 * first records the ratio with the GA service. Seek(SeekModel) unpacks the model and then runs its
 * completion callback.
 */
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.PreviewService;
using SelneTro.PreviewService.Models;
using System;
using System.Drawing;
using System.Windows;
using Size = System.Drawing.Size;

namespace SelneTro.Bridge.Preview
{
    internal class PreviewController : IDisposable
    {
        /// <summary>
        /// The only collaborator that does real work; it is created once with the port and false
        /// and lives until Dispose.
        /// </summary>
        private PreviewManager _previewManager;
        private EPort _ePort;
        /// <summary>
        /// ga 服务
        /// </summary>
        private IGAService _gAService;

        public PlayStatus Status
        {
            get { return _previewManager.Status; }
        }

        public PreviewController(EPort ePort)
        {
            _ePort = ePort;
            // Resolved once from the application's service container. Its one use in
            // SetAspectRatio goes through ?. so a missing service only skips the record.
            _gAService = Application.Current.GetService<IGAService>();
            _previewManager = new PreviewManager(_ePort, false);
        }

        public int GetCurrentFrame()
        {
            return _previewManager.GetCurrentFrame();
        }

        /// <summary>
        /// The profile string, by default "atsc_450p_25", is passed to the manager unchanged; this
        /// class never inspects it.
        /// </summary>
        public bool OpenMovie(int wndHanle, Size playSize, Size fullScreenBound, string profile="atsc_450p_25")
        {
            return _previewManager.OpenMovie(wndHanle, playSize, fullScreenBound,profile);
        }

        public bool SetAspectRatio(int width, int height, int ratioX, int ratioY)
        {
            // The ratio is recorded as "X:Y", so ratioX 16 and ratioY 9 give "16:9". Recording
            // happens before the manager call, so it is logged even when the manager returns
            // false.
            _gAService?.RecordBehavior(new ChangeAspectRatioModel($"{ratioX}:{ratioY}"));
            return _previewManager.SetAspectRatio(width, height, ratioX, ratioY);
            
        }

        internal void UpdateTotalFrame(int seekFrame, object tag = null)
        {
            _previewManager.UpdateTotalFrame(seekFrame, tag);
        }

        internal bool IsCommandComplete()
        {
            return _previewManager.IsCommandComplete();
        }

        /// <summary>
        /// The defaults here (9 attached tracks, empty alignment strings, replay on) are the same
        /// values CreateTrack passes to CreateEmptyTrack.
        /// </summary>
        public bool ClearProject(bool audioTrack, int attachTrackCount = 9, string halign = "", string valign = "", bool replay = true)
        {
            return _previewManager.ClearProject(audioTrack, attachTrackCount, halign, valign, replay);
        }

        public bool PrePlay(int width, int height, int position = 0, bool autoPlay = false)
        {
            return _previewManager.PrePlay(width, height, position, autoPlay);
        }

        public void CreateTrack(bool onlyPrimaryTrack = false)
        {
            // The caller chooses only onlyPrimaryTrack; the track count 9 and the empty alignment
            // strings are fixed here.
            _previewManager.CreateEmptyTrack(onlyPrimaryTrack, 9, "", "");
        }

        public bool PreReset()
        {
            return _previewManager.PreReset();
        }

        public bool LoadProject(string projectFile)
        {
            return _previewManager.LoadProject(projectFile);
        }

        public bool SaveProject(string projectFile)
        {
            return _previewManager.SaveProject(projectFile);
        }

        public bool ResizeWin(int width, int height, bool forcRefresh = false)
        {
            return _previewManager.ResizeWin(width, height, forcRefresh);
        }

        /// <summary>
        /// 设置预览窗口范围
        /// </summary>
        public bool SendFullScreenBound(int width, int height)
        {
            return _previewManager.SendFullScreenBound(width, height);
        }

        public void Seek(string source, int frame, bool forcRefresh = false)
        {
            _previewManager.Seek(source, frame, forcRefresh);
        }

        public int GetTotalFrame()
        {
            return _previewManager.GetTotalFrame();
        }

        public void Play()
        {
            _previewManager.Play();
        }

        /// <summary>
        /// notifyStatus and execFinish go to the manager as given; when execFinish runs is up to
        /// the manager.
        /// </summary>
        public bool Pause(bool notifyStatus = true, Action execFinish = null)
        {
            return _previewManager.Pause(notifyStatus, execFinish);
        }

        public void DragStart()
        {
            _previewManager.DragStart();
        }

        /// <summary>
        /// 停止
        /// </summary>
        public bool Stop(Action execFinish = null)
        {
            return _previewManager.Stop(execFinish);
        }
        /// <summary>
        /// 上一帧
        /// </summary>
        public bool UpFrame(Action execFinish = null)
        {
            return _previewManager.UpFrame(execFinish);
        }
        /// <summary>
        /// 下一帧
        /// </summary>
        public bool NextFrame(Action execFinish = null)
        {
            return _previewManager.NextFrame(execFinish);
        }

        /// <summary>
        /// 切换全屏
        /// </summary>
        public bool SwitchFullScreen(int playHandle, int width, int height, int frame)
        {
            return _previewManager.SwitchFullScreen(playHandle, width, height, frame);
        }

        public bool SetVolume(double volume)
        {
            return _previewManager.SetVolume(volume);
        }

        /// <summary>
        /// The source string keys the subscription; pass the same string to RemovePreviewEvent to
        /// take these handlers off.
        /// </summary>
        public void AddPreviewEvent(string source, Action<PlayStatus> playStatusChange, Action<PlayProgressInfo> playProgressChange, Action commandCompleted)
        {
            _previewManager.AddPreviewEvent(source, playStatusChange, playProgressChange, commandCompleted);
        }

        public void RemovePreviewEvent(string source)
        {
            _previewManager.RemovePreviewEvent(source);
        }

        public void Seek(SeekModel seekModel)
        {
            // Uses the SourceId, Frame and ForcRefresh values from the model in the same way as
            // the three-argument Seek overload.
            _previewManager.Seek(seekModel.SourceId, seekModel.Frame, seekModel.ForcRefresh);
            // Complete runs on the calling thread right after the manager's Seek returns and is
            // skipped when null.
            seekModel.Complete?.Invoke();
        }

        public bool Screenshot(ScreenshotInfo info)
        {
            return _previewManager.Screenshot(info);
        }

        public bool TakePalyerViewImage(ScreenshotInfo info)
        {
            return _previewManager.TakePlayerViewImage(info);
        }

        public void PreviewMaterial(MaterialModel material)
        {
            _previewManager.PreviewMaterial(material);
        }

        /// <summary>
        /// A separate manager query from GetCurrentFrame; both are passed straight through and this
        /// class does not reconcile them.
        /// </summary>
        public int GetCppCurrentFrame()
        {
            return _previewManager.GetCppCurrentFrame();
        }

        public void Dispose()
        {
            // Only the manager is disposed; the GA service reference is left as is.
            _previewManager?.Dispose();
        }
    }
}
