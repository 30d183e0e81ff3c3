/*
 * Keeps one PreviewController per player, keyed by the name of its EPort value, and exposes player
 * operations as named request handlers. Create must run for a port before any handler that looks
 * the player up, otherwise that handler returns Code 0 with a "PlayerId:… Error." message.
 * Preview0 is also kept as the main preview, which the main-preview handlers and the internal
 * helpers use without a lookup. Most handlers start from Code 0, call the controller and set Code
 * 1 only when it reports success, adding a failure Msg otherwise. Starting playback on the main
 * preview first asks the modules status controller to switch to the player view.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Preview;
using SelneTro.Communication;
using System;
using System.Collections.Generic;
using System.IO;

namespace SelneTro.Bridge.MergeFlow
{
    internal class PreviewMergeController : BaseMergeController
    {
        /// <summary>
        /// Keyed by EPort name such as "Preview0"; entries are added by Create and never removed
        /// here.
        /// </summary>
        private Dictionary<string, PreviewController> _dicPreviewController;
        /// <summary>
        /// Same instance as the "Preview0" entry; null until that port is created, and several
        /// members use it without a null check.
        /// </summary>
        private PreviewController _playerMainPreviewController;

        /// <summary>
        /// Looked up by name on each access; null if that controller is missing, hence the
        /// null-conditional calls at the call sites.
        /// </summary>
        private ModulesStatusMergeController ModulesStatusController => GetController("ModulesStatus") as ModulesStatusMergeController;
        public PreviewMergeController()
        {
            _dicPreviewController = new Dictionary<string, PreviewController>();
        }

        public override void InitApi()
        {
            // Maps request names to handlers; each key must match the name callers send.
            _dicApi["Create"] = Create;
            _dicApi["OpenMovie"] = OpenMovie;
            _dicApi["ResizeWin"] = ResizeWin;
            _dicApi["ClearProject"] = ClearProject;
            _dicApi["PrePlay"] = PrePlay;
            _dicApi["LoadProject"] = LoadProject;
            _dicApi["SaveProject"] = SaveProject;
            _dicApi["SetAspectRatio"] = SetAspectRatio;
            _dicApi["GetTotalFrame"] = GetTotalFrame;
            _dicApi["Seek"] = Seek;
            _dicApi["SeekMainPreview"] = SeekMainPreview;
            _dicApi["Play"] = Play;
            _dicApi["Pause"] = Pause;
            _dicApi["Stop"] = Stop;
            _dicApi["PreReset"] = PreReset;
            _dicApi["UpFrame"] = UpFrame;
            _dicApi["NextFrame"] = NextFrame;
            _dicApi["SwitchFullScreen"] = SwitchFullScreen;
            _dicApi["SetVolume"] = SetVolume;
            _dicApi["AddPreviewEvent"] = AddPreviewEvent;
            _dicApi["AddMainPreviewEvent"] = AddMainPreviewEvent;
            _dicApi["RemovePreviewEvent"] = RemovePreviewEvent;
            _dicApi["MainPreviewStatus"] = MainPreviewStatus;
            _dicApi["PauseMainPreview"] = PauseMainPreview;
            _dicApi["PlayMainPreview"] = PlayMainPreview;
            _dicApi["DragStartMainPreview"] = DragStartMainPreview;
            _dicApi["DragStartPreview"] = DragStartPreview;
            _dicApi["IsCommandComplete"] = IsCommandComplete;
            _dicApi["SendFullScreenBound"] = SendFullScreenBound;
        }

        /*新增预览窗口*/
        private ResponseEntity Create(RequestEntity requestEntity)
        {
            // Data must be a boxed EPort; the unboxing cast throws InvalidCastException for
            // anything else, including a string id.
            var playerType = (EPort)requestEntity.Data;
            var playerInfo = playerType.ToString();
            // Create is idempotent: repeated calls for the same port keep the first controller and
            // still answer with the id.
            if (!_dicPreviewController.ContainsKey(playerInfo))
            {
                PreviewController previewController = new PreviewController(playerType);
                _dicPreviewController[playerInfo] = previewController;
                
                // Only Preview0 becomes the main preview; other ports are reachable only through
                // their id.
                if (playerType == EPort.Preview0)
                {
                    _playerMainPreviewController = previewController;
                }
            }

            // The returned id is the enum name, e.g. EPort.Preview0 yields "Preview0", and it is
            // the PlayerId that later requests must send.
            return new ResponseEntity { Code = 1, Data = playerInfo };
        }

        /*开启预览窗口*/
        private ResponseEntity OpenMovie(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            // Data must be a PreviewOpenMovieRequestEntity; any other type makes the as-cast null
            // and the PlayerId read throws NullReferenceException, and the same holds for the
            // other handlers that read PlayerId straight after an as-cast.
            PreviewOpenMovieRequestEntity previewOpenMovieRequestEntity = requestEntity.Data as PreviewOpenMovieRequestEntity;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(previewOpenMovieRequestEntity.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + previewOpenMovieRequestEntity.PlayerId + " Error.";
                return response;
            }
            // Window handle, view size, full-screen bounds and profile pass straight through; a
            // false return keeps Code 0 with the failure Msg.
            if (!previewController.OpenMovie(previewOpenMovieRequestEntity.WndHanle, previewOpenMovieRequestEntity.ViewSize, previewOpenMovieRequestEntity.FullScreenBound, previewOpenMovieRequestEntity.Profile))
            {
                response.Msg = "OpenMovie Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        public bool ClearMainProject()
        {
            // Uses fixed arguments rather than request data and needs Preview0 to exist, since the
            // main controller is dereferenced directly.
            return _playerMainPreviewController.ClearProject(true, 9, "", "", true);
        }

        /// <summary>
        /// Public, unlike most handlers, and follows the same lookup-then-call pattern;
        /// SetMainPreviewAspectRatio does the same for the main preview without a lookup.
        /// </summary>
        public ResponseEntity SetAspectRatio(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            SetAspectRatioEntity setAspectRatioEntity = requestEntity.Data as SetAspectRatioEntity;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(setAspectRatioEntity.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + setAspectRatioEntity.PlayerId + " Error.";
                return response;
            }
            if (!previewController.SetAspectRatio(setAspectRatioEntity.Width, setAspectRatioEntity.Height, setAspectRatioEntity.RatioX, setAspectRatioEntity.RatioY))
            {
                response.Msg = "SetAspectRatio Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity ClearProject(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            ClearProjectEntity clearProjectEntity = requestEntity.Data as ClearProjectEntity;
            // Unlike most handlers, a wrong or missing Data type returns Code 0 with no Msg
            // instead of throwing.
            if(clearProjectEntity == null)
            {
                return response;
            }
            string playerid = clearProjectEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            // Track and alignment settings plus the replay flag come from the request;
            // ClearMainProject calls the same method with fixed values.
            if (!previewController.ClearProject(clearProjectEntity.AudioTrack, clearProjectEntity.AttachTrackCount,
                clearProjectEntity.Halign, clearProjectEntity.Valign, clearProjectEntity.Replay))
            {
                response.Msg = "ClearProject Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity PrePlay(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PrePlayEntity prePlayEntity = requestEntity.Data as PrePlayEntity;
            // Same silent Code 0 for a missing PrePlayEntity as in ClearProject.
            if(prePlayEntity == null)
            {
                return response;
            }
            string playerid = prePlayEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            // AutoPlay is forwarded as given; Code 1 means only that PrePlay returned true.
            if (!previewController.PrePlay(prePlayEntity.Width, prePlayEntity.Height, prePlayEntity.Position, prePlayEntity.AutoPlay))
            {
                response.Msg = "PrePlay Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity LoadProject(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            LoadCppProjectEntity loadCppProjectEntity = requestEntity.Data as LoadCppProjectEntity;
            string playerid = loadCppProjectEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }

            // A missing or empty file name, or a path that does not exist, answers Code 0 with no
            // Msg and no Data, so callers can tell it from a load that ran and failed, which sets
            // Data to false.
            if (string.IsNullOrEmpty(loadCppProjectEntity.FileName) || !File.Exists(loadCppProjectEntity.FileName))
            {
                return response;
            }

            // Data carries the raw result in both outcomes, so true pairs with Code 1 and false
            // with Code 0 plus the failure Msg.
            bool success = previewController.LoadProject(loadCppProjectEntity.FileName);
            response.Data = success;
            if (!success)
            {
                response.Msg = "LoadProject Fail .";
            }
            else
            {
                response.Code = 1;
            }

            return response;
        }

        private ResponseEntity SaveProject(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            SaveCppProjectEntity saveCppProjectEntity = requestEntity.Data as SaveCppProjectEntity;
            string playerid = saveCppProjectEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }

            // An empty file name returns Code 0 with no Msg; the file may be new or already exist.
            if (string.IsNullOrEmpty(saveCppProjectEntity.FileName))
            {
                return response;
            }

            // As in LoadProject, Data holds the raw success flag whichever branch follows.
            bool success = previewController.SaveProject(saveCppProjectEntity.FileName);
            response.Data = success;
            if (!success)
            {
                response.Msg = "SaveProject Fail .";
            }
            else
            {
                response.Code = 1;
            }

            return response;
        }

        private ResponseEntity GetTotalFrame(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            // The id is taken with ToString, so Data may be any object whose text is the id, for
            // example a boxed EPort.Preview0; null Data throws NullReferenceException.
            string playerid = requestEntity.Data.ToString();
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            // Code is 1 whenever the player exists; the frame count itself is not checked.
            response.Data = previewController.GetTotalFrame();

            response.Code = 1;
            return response;
        }

        private ResponseEntity ResizeWin(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PreviewResizeRequestEntity previewResizeRequestEntity = requestEntity.Data as PreviewResizeRequestEntity;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(previewResizeRequestEntity.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + previewResizeRequestEntity.PlayerId + " Error.";
                return response;
            }
            // ForcRefresh is forwarded to the controller unchanged.
            if (!previewController.ResizeWin(previewResizeRequestEntity.Width, previewResizeRequestEntity.Height, previewResizeRequestEntity.ForcRefresh))
            {
                response.Msg = "ResizeWin Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity SendFullScreenBound(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            FullScreenBoundEntity fullScreenBoundEntity = requestEntity.Data as FullScreenBoundEntity;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(fullScreenBoundEntity.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + fullScreenBoundEntity.PlayerId + " Error.";
                return response;
            }
            // Only width and height are sent; the controller's bool alone decides Code.
            if (!previewController.SendFullScreenBound(fullScreenBoundEntity.Width, fullScreenBoundEntity.Height))
            {
                response.Msg = "SendFullScreenBound Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity Seek(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PreviewSeekRequestEntity previewSeekRequestEntity = requestEntity.Data as PreviewSeekRequestEntity;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(previewSeekRequestEntity.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + previewSeekRequestEntity.PlayerId + " Error.";
                return response;
            }
            // No result is checked here, so Code is 1 whenever the player exists; the refresh flag
            // is always false on this path.
            previewController.Seek(previewSeekRequestEntity.Source, previewSeekRequestEntity.Frame, false);
            response.Code = 1;
            return response;
        }

        private ResponseEntity SeekMainPreview(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PreviewSeekRequestEntity previewSeekRequestEntity = requestEntity.Data as PreviewSeekRequestEntity;
            // Answers Code 1 even when no main preview exists, because the null-conditional call
            // then does nothing.
            _playerMainPreviewController?.Seek(previewSeekRequestEntity.Source, previewSeekRequestEntity.Frame, false);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// Internal entry for other controllers; an empty source string is passed, and forcRefresh
        /// defaults to false.
        /// </summary>
        internal void SeekFrame(int frame, bool forcRefresh = false)
        {
            _playerMainPreviewController?.Seek("", frame, forcRefresh);
        }

        internal ResponseEntity PauseMainPreview(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 1 };
            bool notifyStatus = true;
            Action execFinish = null;
            PauseRequestEntity pauseRequestEntity = requestEntity.Data as PauseRequestEntity;
            // Without a PauseRequestEntity the main preview still pauses, with status notification
            // on and no completion callback; Code is always 1.
            if (null != pauseRequestEntity)
            {
                notifyStatus = pauseRequestEntity.NotifyStatus;
                execFinish = pauseRequestEntity.ExecFinish;
            }
            _playerMainPreviewController?.Pause(notifyStatus, execFinish);
            return response;
        }

        internal ResponseEntity PlayMainPreview(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 1 };
            // Switches the modules status view to the player before playback starts; each call is
            // skipped when its target is missing.
            ModulesStatusController?.ShowPreviewPlayer();
            _playerMainPreviewController?.Play();
            return response;
        }

        internal ResponseEntity DragStartMainPreview(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 1 };
            _playerMainPreviewController?.DragStart();
            return response;
        }

        private ResponseEntity DragStartPreview(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            // Unlike Play, the as-cast yields null for a non-string Data, and
            // Dictionary.TryGetValue then throws ArgumentNullException.
            string playerid = requestEntity.Data as string;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            previewController.DragStart();

            response.Code = 1;
            return response;
        }

        private ResponseEntity IsCommandComplete(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            // Same ToString id rule as GetTotalFrame; Data carries the controller's completion
            // flag.
            string playerid = requestEntity.Data.ToString();
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            response.Data = previewController.IsCommandComplete();

            response.Code = 1;
            return response;
        }

        private ResponseEntity Play(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            // Direct cast: a non-string Data throws InvalidCastException, and a null Data passes
            // the cast but makes TryGetValue throw ArgumentNullException.
            var playerid = (string)requestEntity.Data;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            // Reference comparison spots the main player whatever id was sent, so Play with
            // "Preview0" behaves like PlayMainPreview.
            if (previewController == _playerMainPreviewController)
            {
                ModulesStatusController?.ShowPreviewPlayer();
            }
            previewController.Play();

            response.Code = 1;
            return response;
        }

        internal void UpdateMainPreviewTotalFrame(int seekFrame)
        {
            // Internal helper; a no-op until Preview0 exists.
            _playerMainPreviewController?.UpdateTotalFrame(seekFrame);
        }

        private ResponseEntity Pause(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PauseRequestEntity pauseRequestEntity = requestEntity.Data as PauseRequestEntity;
            string playerid = pauseRequestEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            // NotifyStatus and ExecFinish are forwarded as given, unlike PauseMainPreview, which
            // supplies defaults when Data is absent.
            if (!previewController.Pause(pauseRequestEntity.NotifyStatus, pauseRequestEntity.ExecFinish))
            {
                response.Msg = "Pause Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity Stop(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            StopRequestEntity stopRequestEntity = requestEntity.Data as StopRequestEntity;
            string playerid = stopRequestEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            // ExecFinish is handed to Stop; Code depends only on Stop's bool.
            if (!previewController.Stop(stopRequestEntity.ExecFinish))
            {
                response.Msg = "Stop Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity PreReset(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PreResetRequestEntity preResetRequestEntity = requestEntity.Data as PreResetRequestEntity;
            string playerid = preResetRequestEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            if (!previewController.PreReset())
            {
                response.Msg = "PreReset .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity UpFrame(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            UpFrameRequestEntity upFrameRequestEntity = requestEntity.Data as UpFrameRequestEntity;
            string playerid = upFrameRequestEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            // ExecFinish is forwarded; NextFrame below follows the same shape.
            if (!previewController.UpFrame(upFrameRequestEntity.ExecFinish))
            {
                response.Msg = "UpFrame Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity NextFrame(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            NextFrameRequestEntity nextFrameRequestEntity = requestEntity.Data as NextFrameRequestEntity;
            string playerid = nextFrameRequestEntity.PlayerId;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(playerid, out previewController))
            {
                response.Msg = "PlayerId:" + playerid + " Error.";
                return response;
            }
            if (!previewController.NextFrame(nextFrameRequestEntity.ExecFinish))
            {
                response.Msg = "NextFrame Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity SwitchFullScreen(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PreviewFullScreenRequestEntity previewFullScreenRequestEntity = requestEntity.Data as PreviewFullScreenRequestEntity;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(previewFullScreenRequestEntity.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + previewFullScreenRequestEntity.PlayerId + " Error.";
                return response;
            }
            // Frame is forwarded together with the window handle and size; Code is 1 only on
            // success.
            if (!previewController.SwitchFullScreen(previewFullScreenRequestEntity.WndHanle, previewFullScreenRequestEntity.Width,
                previewFullScreenRequestEntity.Height, previewFullScreenRequestEntity.Frame))
            {
                response.Msg = "SwitchFullScreen Fail .";
            }
            else
            {
                response.Code = 1;
            }
            return response;
        }

        private ResponseEntity SetVolume(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            PreviewVolumeRequestEntity previewVolumeRequestEntity = requestEntity.Data as PreviewVolumeRequestEntity;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(previewVolumeRequestEntity.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + previewVolumeRequestEntity.PlayerId + " Error.";
                return response;
            }

            // Data is set after both branches, so it holds the bool for success and failure alike.
            bool success = previewController.SetVolume(previewVolumeRequestEntity.Volume);
            if (!success)
            {
                response.Msg = "SetVolume Fail .";
            }
            else
            {
                response.Code = 1;
            }
            response.Data = success;
            return response;
        }

        private ResponseEntity AddPreviewEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            AddPreviewEvent addPreviewEvent = requestEntity.Data as AddPreviewEvent;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(addPreviewEvent.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + addPreviewEvent.PlayerId + " Error.";
                return response;
            }
            // Callbacks are registered under Source, the same key RemovePreviewEvent uses to take
            // them off.
            previewController.AddPreviewEvent(addPreviewEvent.Source, addPreviewEvent.StatusChange, addPreviewEvent.ProgressChanged, addPreviewEvent.CommandCompleted);
            response.Code = 1;
            return response;
        }

        private ResponseEntity AddMainPreviewEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            AddPreviewEvent addPreviewEvent = requestEntity.Data as AddPreviewEvent;
            // Skips the id lookup and the null check used by AddPreviewEvent, so it needs Preview0
            // to exist.
            _playerMainPreviewController.AddPreviewEvent(addPreviewEvent.Source, addPreviewEvent.StatusChange, addPreviewEvent.ProgressChanged, addPreviewEvent.CommandCompleted);
            response.Code = 1;
            return response;
        }

        private ResponseEntity MainPreviewStatus(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            var previewController = _playerMainPreviewController;
            // Reads Status straight from the main controller without a null check.
            response.Data = previewController.Status;
            response.Code = 1;
            return response;
        }

        private ResponseEntity RemovePreviewEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 0 };
            RemovePreviewEvent removePreviewEvent = requestEntity.Data as RemovePreviewEvent;
            PreviewController previewController = null;
            if (!_dicPreviewController.TryGetValue(removePreviewEvent.PlayerId, out previewController))
            {
                response.Msg = "PlayerId:" + removePreviewEvent.PlayerId + " Error.";
                return response;
            }
            // Only Source identifies what to remove; the player id just picks the controller.
            previewController.RemovePreviewEvent(removePreviewEvent.Source);
            response.Code = 1;
            return response;
        }

        public bool SetMainPreviewAspectRatio(int width, int height, int ratioX, int ratioY)
        {
            // Goes through the accessor but, like ClearMainProject, needs Preview0 to exist.
            return GetPlayerMainPreviewController().SetAspectRatio(width, height, ratioX, ratioY);
        }

        internal PreviewController GetPlayerMainPreviewController()
        {
            // Returns the main controller, or null when Preview0 has not been created.
            return _playerMainPreviewController;
        }
    }

}
