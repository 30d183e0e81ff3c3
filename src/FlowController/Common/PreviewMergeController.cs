/*
 * Exposes a set of request handlers, grouped under the route name "Preview", that drive preview
 * players stored in a dictionary keyed by player id, along with public and internal methods that
 * take plain arguments. Create must run first for a given EPort. It builds a PreviewController,
 * stores it under the enum's name and returns that name, which later requests pass as PlayerId or
 * as Data to reach the same player. The player created for EPort.GetPlayerMainPreview is also kept
 * in its own field, so the MainPreview handlers and helpers reach it without an id. Each handler
 * unpacks RequestEntity.Data, looks up the player, forwards the call and turns the outcome into a
 * ResponseEntity: Code 0 with "PlayerId:... Error." for an unknown id, Code 0 with a "... Fail ."
 * message when the player returns false, and Code 1 otherwise. Nothing here removes a player from
 * the dictionary, so a created player stays for the life of this controller.
 */
using SelneTro.Bridge.FlowController.SimpleTrack;
using SelneTro.Bridge.Preview;
using SelneTro.Models.Model.EnumType;
using SelneTro.Bridge.Models;
using SelneTro.PreviewService.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace SelneTro.Bridge.FlowController.Common
{
    /// <summary>
    /// Each method tagged with a Route name takes one RequestEntity and returns a ResponseEntity.
    /// Methods without the attribute take plain arguments instead.
    /// </summary>
    [Route(Name = "Preview")]
    class PreviewMergeController : BaseController
    {
        /// <summary>
        /// Maps a player id (the EPort name returned by Create) to its controller. Entries are
        /// added only by Create and are never replaced or removed.
        /// </summary>
        private Dictionary<string, PreviewController> _dicPreviewController;
        /// <summary>
        /// Refers to the same object as the dictionary entry for EPort.GetPlayerMainPreview and is
        /// null until Create has run for that port. Callers using ?. on it do nothing while it is
        /// null. ClearMainProject, AddMainPreviewEvent, MainPreviewStatus and
        /// SetMainPreviewAspectRatio dereference it directly, so they need it set.
        /// </summary>
        private PreviewController _playerMainPreviewController;
        public PreviewMergeController()
        {
            _dicPreviewController = new Dictionary<string, PreviewController>();
        }

        /// <summary>创建预览对象</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "Create")]
        private ResponseEntity Create(RequestEntity requestEntity)
        {
            // Data must hold a boxed Communication.EPort. For an unrelated type such as a string,
            // this unboxing cast throws InvalidCastException.
            var index = (Communication.EPort)requestEntity.Data;
            // The enum name becomes the id, so EPort.GetPlayerMainPreview gives
            // "GetPlayerMainPreview". Handlers that use Data.ToString() therefore find the player
            // whether the caller sends this string or the enum value itself.
            var playerId = index.ToString();
            // A second Create for the same port keeps the first controller, still returns Code 1
            // with the same id, and does not touch the main-player field again.
            if (!_dicPreviewController.ContainsKey(playerId))
            {
                var previewController = new PreviewController(index);
                _dicPreviewController[playerId] = previewController;
                if (index == Communication.EPort.GetPlayerMainPreview)
                {
                    _playerMainPreviewController = previewController;
                }
            }
            return new ResponseEntity { Code = 1, Data = playerId };
        }

        /// <summary>打开预览影片</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "OpenMovie")]
        private ResponseEntity OpenMovie(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            // Data is expected to be a PreviewOpenMovieRequestEntity. Any other type leaves model
            // null, and reading PlayerId below throws NullReferenceException; the same holds for
            // the other handlers that read model without a null check.
            var model = requestEntity.Data as PreviewOpenMovieRequestEntity;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out var previewController))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            // The window handle, view size, full-screen bound and profile are passed straight
            // through; this controller keeps none of them.
            if (!previewController.OpenMovie(model.WndHanle, model.ViewSize, model.FullScreenBound, model.Profile))
            {
                res.Msg = "OpenMovie Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>清除cpp预览工程</summary>
        /// <returns>结果</returns>
        public bool ClearMainProject()
        {
            //注意：不再使用重载了
            return _playerMainPreviewController.ClearProject(true, 9, "", "", true);
        }
        /// <summary>
        /// Clears a player's project using the same fixed five arguments as ClearMainProject. They
        /// fill the positions that the ClearProject route fills from ClearProjectEntity. An unknown
        /// id returns false rather than throwing.
        /// </summary>
        public bool ClearProject(string playId)
        {
            if (!_dicPreviewController.TryGetValue(playId, out PreviewController playerPreview))
            {
                return false;
            }
            //注意：不再使用重载了
            return playerPreview.ClearProject(true, 9, "", "", true);
        }

        /// <summary>预览-设置宽高比</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetAspectRatio")]
        public ResponseEntity SetAspectRatio(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            // Public as well as routed. Width, Height, RatioX and RatioY are forwarded without any
            // check or reduction here.
            var model = requestEntity.Data as SetAspectRatioEntity;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out var previewController))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            if (!previewController.SetAspectRatio(model.Width, model.Height, model.RatioX, model.RatioY))
            {
                res.Msg = "SetAspectRatio Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>预览-清除工程</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "ClearProject")]
        private ResponseEntity ClearProject(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as ClearProjectEntity;
            // Unlike most handlers here, a null Data or a Data of another type returns Code 0 with
            // no Msg instead of throwing.
            if (model == null)
                return res;
            var playId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playId} Error.";
                return res;
            }
            // Uses the caller's five values, whereas ClearMainProject and ClearProject(string)
            // pass fixed ones.
            if (!playerPreview.ClearProject(model.AudioTrack, model.AttachTrackCount,
                model.Halign, model.Valign, model.Replay))
            {
                res.Msg = "ClearProject Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>
        /// 预先准备
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "PrePlay")]
        private ResponseEntity PrePlay(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PrePlayEntity;
            // A missing or mistyped model gives Code 0 with no Msg, the same as in the
            // ClearProject route.
            if (model == null)
                return res;
            var playId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playId} Error.";
                return res;
            }
            if (!playerPreview.PrePlay(model.Width, model.Height, model.Position, model.AutoPlay))
            {
                res.Msg = "PrePlay Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>Load 预览项目</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "LoadProject")]
        private ResponseEntity LoadProject(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as LoadCppProjectEntity;
            var playId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playId} Error.";
                return res;
            }
            // This check runs after the id lookup. A bad id therefore reports the PlayerId Msg,
            // while an empty or nonexistent file returns Code 0 with no Msg and no Data.
            if (string.IsNullOrEmpty(model.FileName) || !File.Exists(model.FileName))
                return res;
            var r = playerPreview.LoadProject(model.FileName);
            // Data carries the raw bool from LoadProject in both outcomes, so it always agrees
            // with Code.
            res.Data = r;
            if (!r)
            {
                res.Msg = "LoadProject Fail .";
            }
            else
            {
                res.Code = 1;
            }

            return res;
        }

        /// <summary>预览-保存工程</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SaveProject")]
        private ResponseEntity SaveProject(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as SaveCppProjectEntity;
            var playId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playId} Error.";
                return res;
            }
            // An empty file name returns Code 0 with no Msg; the file may be new or already exist.
            if (string.IsNullOrEmpty(model.FileName))
                return res;
            var r = playerPreview.SaveProject(model.FileName);
            res.Data = r;
            if (!r)
            {
                res.Msg = "SaveProject Fail .";
            }
            else
            {
                res.Code = 1;
            }

            return res;
        }

        /// <summary>预览信息-获取总帧数</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetTotalFrame")]
        private ResponseEntity GetTotalFrame(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            // ToString() accepts either the id string or the EPort value passed to Create, because
            // both give the same key. A null Data throws NullReferenceException here.
            var playerId = requestEntity.Data.ToString();
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // Code is 1 whenever the player exists; the frame count is passed on unchanged.
            res.Data = playerPreview.GetTotalFrame();
            res.Code = 1;
            return res;
        }

        /// <summary>预览控件-改变窗口大小</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "ResizeWin")]
        private ResponseEntity ResizeWin(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PreviewResizeRequestEntity;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            // ForcRefresh is forwarded unchanged alongside the new width and height.
            if (!playerPreview.ResizeWin(model.Width, model.Height, model.ForcRefresh))
            {
                res.Msg = "ResizeWin Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>预览-切换全屏</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SendFullScreenBound")]
        private ResponseEntity SendFullScreenBound(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as FullScreenBoundEntity;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            // Only a width and a height are sent here, while SwitchFullScreen also sends a window
            // handle and a frame.
            if (!playerPreview.SendFullScreenBound(model.Width, model.Height))
            {
                res.Msg = "SendFullScreenBound Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>到指定帧</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "Seek")]
        private ResponseEntity Seek(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PreviewSeekRequestEntity;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            // 播放器定位
            playerPreview.Seek(new SeekModel
            {
                SourceId = model.Source,
                Frame = model.Frame,
                ForcRefresh = model.ForcRefresh,
                Complete = model.Complete
            });
            // No result from Seek is inspected, so Code becomes 1 as soon as the player is found.
            res.Code = 1;
            return res;
        }

        /// <summary>预览-拖拽开始</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "DragStart")]
        private ResponseEntity DragStart(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var playerId = requestEntity.Data.ToString();
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // As with Seek, success means only that the player was found; DragStart's outcome is
            // not reported.
            playerPreview.DragStart();
            res.Code = 1;
            return res;
        }

        /// <summary>预览-获取状态</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "PlayerStatus")]
        private ResponseEntity PlayerStatus(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var playerId = requestEntity.Data.ToString();
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // Data holds the player's Status as read at the moment of this call.
            res.Data = playerPreview.Status;
            res.Code = 1;
            return res;
        }

        /// <summary>预览-截图</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "Screenshot")]
        private ResponseEntity Screenshot(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0, Data = false };
            var model = requestEntity.Data as ProducersScreenshotEntity;
            if (model != null)
            {
                if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
                {
                    res.Msg = $"PlayerId:{model.PlayerId} Error.";
                    return res;
                }

                // 截图
                res.Code = 1;
                // Code is already 1 once the player is found, so a failed capture shows only in
                // Data. A null model returns Code 0 with Data false and no Msg.
                res.Data = playerPreview.Screenshot(model.Info);
            }

            return res;
        }

        /// <summary>预览-截图</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TakePalyerViewImage")]
        private ResponseEntity TakePalyerViewImage(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0, Data = false };
            // Same shape as Screenshot, but it expects a PreviewScreenshotEntity and calls
            // TakePalyerViewImage on the player.
            var model = requestEntity.Data as PreviewScreenshotEntity;
            if (model != null)
            {
                if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
                {
                    res.Msg = $"PlayerId:{model.PlayerId} Error.";
                    return res;
                }

                // 截取图片
                res.Code = 1;
                // Data holds the capture result, and Code 1 only means the player was found.
                res.Data = playerPreview.TakePalyerViewImage(model.Info);
            }

            return res;
        }

        /// <summary>当前预览器状态</summary>
        /// <param name="playerId">预览 ID</param>
        /// <returns>播放状态</returns>
        internal PlayStatus PlayerStatus(string playerId)
        {
            // An unknown id reports PlayStatus.Stop instead of failing, so a caller cannot tell a
            // missing player from a stopped one.
            if (_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                return playerPreview.Status;
            }
            return PlayStatus.Stop;
        }

        /// <summary>到指定帧</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SeekMainPreview")]
        private ResponseEntity SeekMainPreview(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            // There is no id lookup; the main player is used directly. Code is 1 even when the
            // main player does not exist and ?. skips the seek. A Data that is not a
            // PreviewSeekRequestEntity throws at model.Source.
            var model = requestEntity.Data as PreviewSeekRequestEntity;
            // 播放器定位
            _playerMainPreviewController?.Seek(new SeekModel
            {
                SourceId = model.Source,
                Frame = model.Frame,
                ForcRefresh = model.ForcRefresh,
                Complete = model.Complete
            });
            res.Code = 1;
            return res;
        }

        /// <summary>播放界面指定定位</summary>
        /// <param name="frame">帧</param>
        /// <param name="forcRefresh">强制刷新</param>
        internal void SeekFrame(int frame, bool forcRefresh = false)
        {
            // 播放器定位
            _playerMainPreviewController?.Seek(new SeekModel
            {
                Frame = frame,
                ForcRefresh = forcRefresh
            });
        }

        /// <summary>播放界面指定定位</summary>
        /// <param name="playerId">播放器 ID</param>
        /// <param name="frame">帧</param>
        /// <param name="forcRefresh">强制刷新</param>
        internal void Seek(string playerId, int frame, bool forcRefresh = false)
        {
            // An unknown id is ignored without any signal to the caller.
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                return;
            }
            // Only Frame and ForcRefresh are set, as in SeekFrame, so SourceId and Complete keep
            // SeekModel's initial values rather than taking them from a request.
            playerPreview?.Seek(new SeekModel
            {
                Frame = frame,
                ForcRefresh = forcRefresh
            });
        }

        /// <summary>暂停播放</summary>
        /// <param name="requestEntity">请求参数</param>
        /// <returns>执行结果</returns>
        [Route(Name = "PauseMainPreview")]
        internal ResponseEntity PauseMainPreview(RequestEntity requestEntity)
        {
            // Always answers Code 1, whether or not the main player exists or the pause succeeds.
            var r = new ResponseEntity { Code = 1 };
            // These defaults apply when Data is not a PauseRequestEntity: status notification on
            // and no completion callback.
            var notifyStatus = true;
            Action callBack = null;
            var model = requestEntity.Data as PauseRequestEntity;
            if (model != null)
            {
                notifyStatus = model.NotifyStatus;
                callBack = model.ExecFinish;
            }
            _playerMainPreviewController?.Pause(notifyStatus, callBack);
            return r;
        }

        /// <summary>
        /// Shows the preview player module before starting playback. Each step is skipped silently
        /// if the ModulesStatus controller or the main player is absent, and Code is always 1.
        /// </summary>
        [Route(Name = "PlayMainPreview")]
        internal ResponseEntity PlayMainPreview(RequestEntity requestEntity)
        {
            var r = new ResponseEntity { Code = 1 };
            ModulesStatusController?.ShowPreviewPlayer();
            _playerMainPreviewController?.Play();
            return r;
        }

        /// <summary>拖拽开始</summary>
        /// <param name="requestEntity">请求参数</param>
        /// <returns>执行结果</returns>
        [Route(Name = "DragStartMainPreview")]
        internal ResponseEntity DragStartMainPreview(RequestEntity requestEntity)
        {
            var r = new ResponseEntity { Code = 1 };
            // Code stays 1 even when the main player is null and DragStart is skipped.
            _playerMainPreviewController?.DragStart();
            return r;
        }
        /// <summary>拖拽开始</summary>
        /// <param name="requestEntity">请求参数</param>
        /// <returns>执行结果</returns>
        [Route(Name = "DragStartPreview")]
        private ResponseEntity DragStartPreview(RequestEntity requestEntity)
        {
            var r = new ResponseEntity { Code = 0 };
            // `as string` yields null when Data is the EPort value or any other non-string.
            // Dictionary.TryGetValue then throws ArgumentNullException. The DragStart route uses
            // ToString() and so accepts both forms.
            var playerId = requestEntity.Data as string;
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                r.Msg = $"PlayerId:{playerId} Error.";
                return r;
            }
            playerPreview.DragStart();
            r.Code = 1;
            return r;
        }

        /// <summary>
        /// 是否正在执行命令
        /// </summary>
        /// <param name="requestEntity">请求参数</param>
        /// <returns>执行结果</returns>
        [Route(Name = "IsCommandComplete")]
        private ResponseEntity IsCommandComplete(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var playerId = requestEntity.Data.ToString();
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // Data holds the bool from IsCommandComplete; Code 1 only says the player was found.
            res.Data = playerPreview.IsCommandComplete();
            res.Code = 1;
            return res;
        }

        [Route(Name = "Play")]
        private ResponseEntity Play(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            // This is a direct cast, so Data must be a string id. The EPort value throws
            // InvalidCastException, and null passes the cast but makes TryGetValue throw
            // ArgumentNullException.
            var playerId = (string)requestEntity.Data;
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // A reference comparison picks out the main player. For that id, this route first
            // shows the preview module, as PlayMainPreview does.
            if (playerPreview == _playerMainPreviewController)
            {
                ModulesStatusController?.ShowPreviewPlayer();
            }
            playerPreview.Play();
            res.Code = 1;
            return res;
        }

        /// <summary>更新预览总帧数</summary>
        /// <param name="seekFrame">预览定位帧，-1:不定位</param>
        internal void UpdateMainPreviewTotalFrame(int seekFrame)
        {
            _playerMainPreviewController?.UpdateTotalFrame(seekFrame);
        }

        /// <summary>更新预览总帧数</summary>
        /// <param name="playerId">预览 ID</param>
        /// <param name="seekFrame">预览定位帧，-1:不定位</param>
        internal void UpdateTotalFrame(string playerId, int seekFrame, object tag = null)
        {
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                return;
            }
            // tag is forwarded unchanged; the UpdateTotalFrame route never supplies it, so it
            // arrives as null from there.
            playerPreview.UpdateTotalFrame(seekFrame,tag);
        }

        /// <summary>暂停播放</summary>
        /// <param name="requestEntity">请求参数</param>
        /// <returns>执行结果</returns>
        [Route(Name = "Pause")]
        private ResponseEntity Pause(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PauseRequestEntity;
            // Unlike PauseMainPreview, there are no defaults here. Data must be a
            // PauseRequestEntity, and NotifyStatus and ExecFinish both come from it.
            var playerId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            if (!playerPreview.Pause(model.NotifyStatus, model.ExecFinish))
            {
                res.Msg = "Pause Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>
        /// Calls the Pause overload that takes no arguments, so notification and callback follow
        /// that overload's defaults. Returns false for an unknown id.
        /// </summary>
        internal bool Pause(string playerId)
        {
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                return false;
            }
            return playerPreview.Pause();
        }

        /// <summary>预览-停止</summary>
        /// <param name="requestEntity"></param>
        [Route(Name = "Stop")]
        private ResponseEntity Stop(RequestEntity requestEntity)
        {
            var r = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as StopRequestEntity;
            var playerId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                r.Msg = $"PlayerId:{playerId} Error.";
                return r;
            }
            // ExecFinish from the request is the only argument handed to Stop.
            if (!playerPreview.Stop(model.ExecFinish))
            {
                r.Msg = "Stop Fail .";
            }
            else
            {
                r.Code = 1;
            }
            return r;
        }

        /// <summary>预览-重置</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "PreReset")]
        private ResponseEntity PreReset(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PreResetRequestEntity;
            var playerId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // Resets the player without any arguments from the request apart from the id used for
            // lookup.
            if (!playerPreview.PreReset())
            {
                res.Msg = "PreReset .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>预览-上一帧</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "UpFrame")]
        private ResponseEntity UpFrame(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as UpFrameRequestEntity;
            var playerId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // The request's ExecFinish is passed to UpFrame unchanged; only the bool result
            // decides Code.
            if (!playerPreview.UpFrame(model.ExecFinish))
            {
                res.Msg = "UpFrame Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>预览-下一帧</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "NextFrame")]
        private ResponseEntity NextFrame(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as NextFrameRequestEntity;
            var playerId = model.PlayerId;
            if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{playerId} Error.";
                return res;
            }
            // Mirrors UpFrame in the other direction, passing ExecFinish through and mapping the
            // bool result to Code.
            if (!playerPreview.NextFrame(model.ExecFinish))
            {
                res.Msg = "NextFrame Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>预览-切换全屏</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SwitchFullScreen")]
        private ResponseEntity SwitchFullScreen(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PreviewFullScreenRequestEntity;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            // Sends the window handle, size and a frame together, whereas SendFullScreenBound
            // sends only width and height.
            if (!playerPreview.SwitchFullScreen(model.WndHanle, model.Width, model.Height, model.Frame))
            {
                res.Msg = "SwitchFullScreen Fail .";
            }
            else
            {
                res.Code = 1;
            }
            return res;
        }

        /// <summary>预览-声音</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetVolume")]
        private ResponseEntity SetVolume(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PreviewVolumeRequestEntity;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            var r = playerPreview.SetVolume(model.Volume);
            if (!r)
            {
                res.Msg = "SetVolume Fail .";
            }
            else
            {
                res.Code = 1;
            }
            // Data is set to the SetVolume result on both success and failure, so it always
            // matches Code.
            res.Data = r;
            return res;
        }

        [Route(Name = "AddPreviewEvent")]
        private ResponseEntity AddPreviewEvent(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as AddPreviewEvent;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            // Registers three handlers for one Source on the chosen player. RemovePreviewEvent
            // passes only Source back to the player.
            playerPreview.AddPreviewEvent(model.Source, model.StatusChange, model.ProgressChanged, model.CommandCompleted);
            res.Code = 1;
            return res;
        }

        [Route(Name = "AddMainPreviewEvent")]
        private ResponseEntity AddMainPreviewEvent(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as AddPreviewEvent;
            // There is no id lookup and no null check. This needs the main player created and Data
            // to be an AddPreviewEvent; otherwise it throws NullReferenceException.
            _playerMainPreviewController.AddPreviewEvent(model.Source, model.StatusChange, model.ProgressChanged, model.CommandCompleted);
            res.Code = 1;
            return res;
        }

        [Route(Name = "MainPreviewStatus")]
        private ResponseEntity MainPreviewStatus(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };

            var ctrl = _playerMainPreviewController;
            // Throws NullReferenceException while the main player is not created, unlike the
            // internal PlayerStatus, which falls back to Stop for a missing player.
            res.Data = ctrl.Status;
            res.Code = 1;
            return res;
        }

        [Route(Name = "RemovePreviewEvent")]
        private ResponseEntity RemovePreviewEvent(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as RemovePreviewEvent;
            if (!_dicPreviewController.TryGetValue(model.PlayerId, out PreviewController playerPreview))
            {
                res.Msg = $"PlayerId:{model.PlayerId} Error.";
                return res;
            }
            // Only Source identifies what to remove; it is the same field AddPreviewEvent uses
            // when registering.
            playerPreview.RemovePreviewEvent(model.Source);
            res.Code = 1;
            return res;
        }

        /// <summary>预览-物料</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "PreviewMaterial")]
        private ResponseEntity PreviewMaterial(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 0 };
            var model = requestEntity.Data as PreviewMaterialEntity;
            // A null model leaves Code 0 with no Msg; the player's PreviewMaterial call has no
            // result to check.
            if (model != null)
            {
                var playerId = model.PlayerId;
                if (!_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
                {
                    res.Msg = $"PlayerId:{playerId} Error.";
                    return res;
                }
                playerPreview.PreviewMaterial(model.Material);
                res.Code = 1;
            }
            return res;
        }

        /// <summary>
        /// Always answers Code 1. A wrong Data type and an unknown id are both ignored, and tag is
        /// left null.
        /// </summary>
        [Route(Name = "UpdateTotalFrame")]
        private ResponseEntity UpdateTotalFrame(RequestEntity requestEntity)
        {
            var model = requestEntity.Data as PreviewUpdateTotalFrameEntity;
            if (model != null)
            {
                UpdateTotalFrame(model.PlayerId, model.SeekFrame);
            }
            return new ResponseEntity { Code = 1 };
        }

        public bool SetMainPreviewAspectRatio(int width, int height, int ratioX, int ratioY)
        {
            // Calls the main player's SetAspectRatio without a request object. This throws
            // NullReferenceException while the main player is not created, where the
            // SetAspectRatio route would return Code 0 for an unknown id.
            return GetPlayerMainPreviewController().SetAspectRatio(width, height, ratioX, ratioY);
        }
        internal PreviewController GetPlayerMainPreviewController()
        {
            // Returns the cached main controller, which is null before Create runs with
            // EPort.GetPlayerMainPreview.
            return _playerMainPreviewController;
        }

        private ModulesStatusMergeController ModulesStatusController
        {
            // Looked up again on each access through GetController. The as cast yields null for a
            // missing or differently typed controller, and the ?. calls in Play and
            // PlayMainPreview tolerate that.
            get => GetController("ModulesStatus") as ModulesStatusMergeController;
        }

        /// <summary>获取当前帧索引</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetCurrentFrameIndex")]
        public ResponseEntity GetCurrentFrameIndex(RequestEntity requestEntity)
        {
            // Starts at Code 1 and Data 0, so an unknown id cannot be told apart from a player
            // sitting at frame 0.
            var res = new ResponseEntity { Code = 1, Data = 0 };
            var playerId = requestEntity.Data.ToString();
            if (_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                var frame = playerPreview.GetCurrentFrame();
                res.Data = frame;
            }
            return res;
        }

        /// <summary>获取当前帧索引</summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetCppCurrentFrame")]
        public ResponseEntity GetCppCurrentFrame(RequestEntity requestEntity)
        {
            // Uses the same defaults as GetCurrentFrameIndex; only the player method called
            // differs, GetCppCurrentFrame instead of GetCurrentFrame.
            var res = new ResponseEntity { Code = 1, Data = 0 };
            var playerId = requestEntity.Data.ToString();
            if (_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                var frame = playerPreview.GetCppCurrentFrame();
                res.Data = frame;
            }
            return res;
        }

        /// <summary>
        /// Plain-argument form of the GetCurrentFrameIndex route. It returns 0 for an unknown id,
        /// with the same ambiguity as the route.
        /// </summary>
        internal int GetCurrentFrameIndex(string playerId)
        {
            if (_dicPreviewController.TryGetValue(playerId, out PreviewController playerPreview))
            {
                return playerPreview.GetCurrentFrame();
            }
            return 0;
        }
    }
}
