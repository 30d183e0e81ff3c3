/*
 * Routes requests for the professional track editor, registered under the route name PTProject,
 * onto edit operations, project file handling and a separate template mode. Most edit routes pause
 * the timeline player, ask an operation class or command factory for a command, push it onto the
 * active undo/redo controller, and set Code to 1 only when a command came back. Sub-controllers
 * and operations are handed NotifyTrackEvent as their callback, and it forwards to whichever
 * dispatcher is current. EnterTemplateModel and ExitTemplateModel swap that dispatcher together
 * with the undo/redo controller, so the two always change as a pair.
 */
using SelneTro.Bll.Model.FileProcessing;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.ClipAnimation;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Effect;
using SelneTro.Bridge.Models.ProfessionalEntity.Filter;
using SelneTro.Bridge.Models.ProfessionalEntity.Image;
using SelneTro.Bridge.Models.ProfessionalEntity.Project;
using SelneTro.Bridge.Models.ProfessionalEntity.SystemTempConfig;
using SelneTro.Bridge.Models.ProfessionalEntity.Template;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.Models.ProfessionalEntity.Transition;
using SelneTro.Bridge.Models.ProfessionalEntity.Video;
using SelneTro.Bridge.Models.ProfessionalEntity.keyFrame;
using SelneTro.OperationFlow.ProfessionalTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.AspectRatio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.ClipAnimation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MultiSelect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Project;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.OperationFlow.ProfessionalTrack.PropertyEdit.PropertyEditCacheController;
using SelneTro.OperationFlow.ProfessionalTrack.Template;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace SelneTro.Bridge.FlowController.ProfessionalTrack
{
    /// <summary>
    /// 专业剪辑按轨道划分专业剪辑模块
    /// </summary>
    [Route(Name = "PTProject")]
    internal class ProjectMergeController : BaseController
    {
        /// <summary>
        /// Player port used in template mode, the Preview port. Template seeks, template
        /// total-frame updates and RestPlayerView all target this id and never _playerId.
        /// </summary>
        private readonly string _templatePlayerId = EPort.Preview.ToString();
        /// <summary>
        /// Player port of the professional timeline. Pausing, seeking, clearing, total-frame
        /// updates and every GetCurrentFrameIndex call go to this id. So edits that take a frame
        /// index read the timeline player's position even while template mode is active.
        /// </summary>
        private readonly string _playerId = EPort.ProfessionalBatchProcessor.ToString();

        #region 字段

        /// <summary>
        /// Callback stored by the SetTemplateTrackEvent route. OnTemplateEvent forwards every event
        /// it does not consume itself to this delegate. It is null until that route runs, and it is
        /// cleared again if the route receives data that is not a
        /// RegisterProfessionalTrackEventEntity.
        /// </summary>
        private Func<ProfessionalTrackEventEntity, Task> _templateTrackEvent;
        /// <summary>
        /// Undo/redo controller that edit routes push to and that CanUndo, CanRedo, Undo and Redo
        /// consult. It always refers to one of the two instances below. It starts as the timeline
        /// one and is reassigned only by EnterTemplateModel and ExitTemplateModel.
        /// </summary>
        private IURControl _unreControl;
        /// <summary>
        /// Undo/redo history for the timeline, bound to the ProfessionalBatchProcessor port. It
        /// stays untouched while template mode is active, so timeline history is still there after
        /// ExitTemplateModel.
        /// </summary>
        private IURControl _professionalTrackUnreControl;
        /// <summary>
        /// Undo/redo history for template mode, bound to the Preview port. EnterTemplateModel calls
        /// Dispose on it on every entry.
        /// </summary>
        private IURControl _templateUnreControl;
        /// <summary>
        /// Callback stored by the ProfessionalTrackEvent route. It receives every event that
        /// NotifyProfessionalTrackEvent does not handle itself, for example OnCreateProject and
        /// PreviewChanged.
        /// </summary>
        private Func<ProfessionalTrackEventEntity, Task> _professionalTrackEvent;
        /// <summary>
        /// Dispatcher that NotifyTrackEvent calls: NotifyProfessionalTrackEvent outside template
        /// mode and OnTemplateEvent inside it. Changing it without also changing _unreControl would
        /// send events to one mode and undo history to the other.
        /// </summary>
        private Func<ProfessionalTrackEventEntity, Task> _currentTrackEvent;

        #endregion 字段

        #region 依赖控制器

        /// <summary>
        /// 项目文件控制器
        /// </summary>
        private readonly ProjectFileController _projectFileController;

        /// <summary>
        /// 还原项目控制器
        /// </summary>
        private readonly RestoreProjectController _restoreProjectController;

        /// <summary>
        /// 属性编辑控制器
        /// </summary>
        private readonly PropertyEditController _propertyEditController;

        /// <summary>
        /// 模板控制器
        /// </summary>
        private readonly TemplateController _templateController;

        public ProjectMergeController()
        {
            // Professional mode is the starting state, matching the choice of _unreControl a few
            // lines below.
            _currentTrackEvent = NotifyProfessionalTrackEvent;
            
            //容器
            var container = Application.Current.GetService<IPCContainer>();
            //撤销重做
            _professionalTrackUnreControl = new URControl(container, EPort.ProfessionalBatchProcessor);//专业轨
            // The second URControl is tied to the Preview port, the same port as
            // _templatePlayerId. This keeps template edits in a history separate from timeline
            // edits.
            _templateUnreControl = new URControl(container, EPort.Preview);//合成模板
            // The default matches _currentTrackEvent, which is set to the professional dispatcher
            // at the top of the constructor.
            _unreControl = _professionalTrackUnreControl; //默认为专业轨

            //依赖控制器注入
            _projectFileController = new ProjectFileController(NotifyTrackEvent);
            // All four sub-controllers receive NotifyTrackEvent rather than a fixed handler.
            // Whatever they raise is routed by the value _currentTrackEvent holds at that moment,
            // so switching modes later needs no re-wiring here.
            _restoreProjectController = new RestoreProjectController(NotifyTrackEvent);            
            _propertyEditController = new PropertyEditController(NotifyTrackEvent);
            _templateController = new TemplateController(NotifyTrackEvent);
        }

        /// <summary>
        /// 获取美摄播放器ID的帧位置
        /// </summary>
        /// <returns></returns>
        private int GetCurrentFrameIndex()
        {
            // Always reads the timeline player, not the template player. This value is the frame
            // index passed to keyframe-aware edits such as location, text, crop and colour
            // changes.
            return PreviewController.GetCurrentFrameIndex(_playerId);
        }

        #endregion 依赖控制器

        #region 通知美摄神经元支持专业剪辑操作事件

        /*----------在初始化时，注入合成模块/专业剪辑模块通知专业剪辑事件------*/
        /// <summary>
        /// 注入合成模块/专业剪辑模块通知专业剪辑事件
        /// </summary>
        /// <returns></returns>
        private async Task RestExtMaterial(List<MaterialModel> materials)
        {
            // Forwards the list to the Material controller. CreateProject passes null here, and
            // OpenProject passes the material list stored in the opened project.
            await MaterialMergeController?.RestExtMaterial(materials);
        }

        private async Task NotifyTrackEvent(ProfessionalTrackEventEntity trackEvent)
        {
            // Single entry point for everything the sub-controllers and operation classes raise.
            // It reads _currentTrackEvent on every call, so an event raised after a mode switch
            // reaches the new mode's dispatcher.
            await _currentTrackEvent?.Invoke(trackEvent);
        }

        /*----------在初始化时，注入合成模块/专业剪辑模块通知专业剪辑事件------*/

        internal async Task NotifyProfessionalTrackEvent(ProfessionalTrackEventEntity projectOper)
        {
            // Four event types are consumed here and never reach the registered callback:
            // selection counting, post-restore reset, plain seek, and total-frame-and-seek. Every
            // other type falls through to _professionalTrackEvent.
            switch (projectOper.EventType)
            {
                case ProfessionalTrackEventType.NotifySelectChanged:
                    NotifyMaterialSelectCounter(projectOper);
                    break;
                case ProfessionalTrackEventType.OnAfterRestoreProject:
                    OnAfterRestoreProjectEvent();
                    break;
                case ProfessionalTrackEventType.UpdateSeekFrameEvent:
                    //刷新预览显示
                    OnUpdateSeekFrameEvent(projectOper);
                    break;
                case ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent:
                    OnUpdateTotalSeekFrameEvent(projectOper);
                    break;
                default:
                    await _professionalTrackEvent?.Invoke(projectOper);
                    break;
            }            
        }

        /// <summary>
        /// 更新总进度条和帧Index，如果在刷新过程中关闭进度条和刷新。tag不为Null。
        /// </summary>
        /// <param name="operEntity"></param>
        private void OnUpdateTotalSeekFrameEvent(ProfessionalTrackEventEntity operEntity)
        {
            // EventData is expected to be a PreviewSeekEntity. Its SeekTime and Tag go to
            // UpdateTotalFrame on the timeline player unchanged.
            var data = operEntity.EventData as PreviewSeekEntity;
            NotifyPreviewTotalFrame(data.SeekTime, data.Tag);
        }

        /// <summary>
        /// 预览刷新指针位置
        /// </summary>
        /// <param name="operEntity"></param>
        private void OnUpdateSeekFrameEvent(ProfessionalTrackEventEntity operEntity)
        {
            // SeekTime and ForcRefresh are handed straight to Seek on the timeline player.
            var data = operEntity.EventData as PreviewSeekEntity;
            PreviewSeekFrame(data.SeekTime, data.ForcRefresh);
        }

        /// <summary>
        /// 预览刷新指针位置
        /// </summary>
        /// <param name="seekFrame"></param>
        /// <param name="forcRefresh"></param>
        private void PreviewSeekFrame(int seekFrame, bool forcRefresh = false)
        {
            // The null-conditional call means nothing happens when no Preview controller is
            // registered.
            PreviewController?.Seek(_playerId, seekFrame, forcRefresh);
        }

        /// <summary>
        /// Forwards to UpdateTotalFrame on the timeline player. The value called seekFrame here
        /// fills the same argument slot as a PreviewSeekEntity's SeekTime. CreateProject and
        /// OnAfterRestoreProjectEvent both call this with 0.
        /// </summary>
        private void NotifyPreviewTotalFrame(int seekFrame, object tag = null)
        {
            PreviewController.UpdateTotalFrame(_playerId, seekFrame, tag);
        }

        private void OnAfterRestoreProjectEvent()
        {
            // After a project restore, the timeline player's total-frame update is issued with 0
            // and no tag. This is the same reset that CreateProject performs for a new project.
            NotifyPreviewTotalFrame(seekFrame: 0, tag: null);
        }

        #endregion 通知美摄神经元支持专业剪辑操作事件

        #region 清空专业剪辑工程

        private void ClearCppProject()
        {
            // Clears only the timeline player's engine project. RestPlayerView does the same for
            // the template player.
            PreviewController?.ClearProject(_playerId);
        }

        private void PlayerPause()
        {
            // Pauses only while the player reports Play, so calling this on a paused or stopped
            // player does nothing. Editing routes call it first so that frame indices read
            // afterwards come from a stopped playhead.
            if (PreviewController.PlayerStatus(_playerId) == PlayStatus.Play)
            {
                PreviewController.Pause(_playerId);
            }
        }

        #endregion 清空专业剪辑工程

        /// <summary>
        /// 剪辑统计，统计被多次使用的素材
        /// </summary>
        /// <param name="projectOper"></param>
        private void NotifyMaterialSelectCounter(ProfessionalTrackEventEntity projectOper)
        {
            // EventData is expected to be a MaterialSelectCounterEntity. Its MaterialModel
            // property is cast a second time, and anything that is not a MaterialModel ends the
            // method without notifying anyone.
            var data = projectOper.EventData as MaterialSelectCounterEntity;
            var material = data.MaterialModel as MaterialModel;
            if (material == null)
            {
                return;
            }
            // IsAdd is passed along with the material to the Material controller, which does the
            // actual counting.
            MaterialMergeController?.NotifyMaterialSelectCounter(material, data.IsAdd);
        }

        #region Controller

        /// <summary>
        /// 预览控制器
        /// </summary>
        private PreviewMergeController PreviewController
        {
            get
            {
                // Resolved by name on every access and never cached. The as cast yields null when
                // nothing is registered under the name or when it maps to a different controller
                // type.
                var mergeController = GetController("Preview");
                return mergeController as PreviewMergeController;
            }
        }

        /// <summary>
        /// 资源注册控制器
        /// </summary>
        private RegisterMergeController RegisterController
        {
            get
            {
                // Looked up freshly on each access. CreateProject and OpenProject call
                // ResetOperate on it only when it resolves.
                var mergeController = GetController("Register");
                return mergeController as RegisterMergeController;
            }
        }

        /// <summary>
        /// 素材控制器
        /// </summary>
        private MaterialMergeController MaterialMergeController
        {
            get
            {
                // Looked up freshly on each access. Besides the material counter, the save routes
                // and RestExtMaterial go through it.
                var mergeController = GetController("Material");
                return mergeController as MaterialMergeController;
            }
        }

        #endregion Controller

        #region 动画轨

        /// <summary>
        /// 设置动画位置和缩放
        /// </summary>
        /// <param name="requestEntity">MedisLocationScaleEntity</param>
        /// <returns></returns>
        [Route(Name = "SetAnimationLocationScale")]
        private ResponseEntity SetAnimationLocationScale(RequestEntity requestEntity)
        {
            // Pausing comes first, so GetCurrentFrameIndex below reads a stopped playhead.
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var locationEntity = requestEntity.Data as MedisLocationScaleEntity;
            // Both the source and the changed property models are passed, together with the
            // current frame. When AnimationOper returns no command, nothing is pushed and Code
            // stays 0.
            var cmd = AnimationOper.SetAnimationLocationScale(locationEntity.ClipContent, locationEntity.SrcPropertiesModel, locationEntity.ChangePropertiesModel, NotifyTrackEvent, GetCurrentFrameIndex());
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 裁剪动画轨道媒体
        /// </summary>
        /// <param name="requestEntity">ClipTrimEntity</param>
        /// <returns></returns>
        [Route(Name = "AnimationTrim")]
        private ResponseEntity AnimationTrim(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            // ID and TrackId locate the clip, and TrimLeft and TrimRight are handed to
            // AnimationOper unchanged. Code reports only whether a command was produced.
            var cmd = AnimationOper.AnimationTrim(clipTrimEntity.ID, clipTrimEntity.TrackId, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 移动动画轨道媒体
        /// </summary>
        /// <param name="requestEntity">ClipMoveEntity</param>
        /// <returns></returns>
        [Route(Name = "AnimationMove")]
        private ResponseEntity AnimationMove(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            // ID and TrackId locate the clip, while Time and DesTrackId give its new position and
            // track. The same argument order is used by the audio, text, motion, filter, effect
            // and media move routes.
            var cmd = AnimationOper.AnimationMove(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        #endregion 动画轨

        #region 音频

        /// <summary>
        /// 音频编辑
        /// </summary>
        /// <param name="requestEntity">ClipAudioEditEntity</param>
        /// <returns></returns>
        [Route(Name = "AudioEdit")]
        private ResponseEntity AudioEdit(RequestEntity requestEntity)
        {
            // Unlike the audio trim and move routes, this one does not pause the player. Code
            // becomes 1 whenever Data is a ClipAudioEditEntity, even if AudioOper returns no
            // command and nothing is pushed.
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var audioEntity = requestEntity.Data as ClipAudioEditEntity;
            if (audioEntity != null)
            {
                var cmd = AudioOper.AudioEdit(audioEntity.ClipContent, audioEntity.SrcPropertiesModel, audioEntity.ChangePropertiesModel, NotifyTrackEvent);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                }
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 裁剪音频
        /// </summary>
        /// <param name="requestEntity">ClipTrimEntity</param>
        /// <returns></returns>
        [Route(Name = "AudioTrim")]
        public ResponseEntity AudioTrim(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            // Public rather than private, but it follows the same pause, build and push sequence
            // as the private routes. Code is set before the push.
            var cmd = AudioOper.AudioTrim(clipTrimEntity.ID, clipTrimEntity.TrackId, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        /// <summary>
        /// 移动音频
        /// </summary>
        /// <param name="requestEntity">ClipMoveEntity</param>
        /// <returns></returns>
        [Route(Name = "AudioMove")]
        public ResponseEntity AudioMove(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            var cmd = AudioOper.AudioMove(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        /// <summary>
        /// 设置音频倒放和速度
        /// </summary>
        /// <param name="requestEntity">ClipSpeedReverseEditEntity</param>
        /// <returns></returns>
        [Route(Name = "SetAudioSpeedReverse")]
        private ResponseEntity SetAudioSpeedReverse(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var model = requestEntity.Data as ClipSpeedReverseEditEntity;
            // Speed and Reverse travel together in one command and are pushed as a single entry.
            // SetAudioSpeed and SetAudioReverse below each send only one of the two.
            var cmd = AudioOper.SetAudioSpeedReverse(model.ID, model.TrackId, model.Speed, model.Reverse, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        /// <summary>
        /// 设置音频速度
        /// </summary>
        /// <param name="requestEntity">ClipSpeedEditEntity</param>
        /// <returns></returns>
        [Route(Name = "SetAudioSpeed")]
        private ResponseEntity SetAudioSpeed(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var model = requestEntity.Data as ClipSpeedEditEntity;
            // Only the speed is passed. The reverse state is left to AudioOper.
            var cmd = AudioOper.SetAudioSpeed(model.ID, model.TrackId, model.Speed, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        /// <summary>
        /// 设置音频倒放
        /// </summary>
        /// <param name="requestEntity">ClipReverseEditEntity</param>
        /// <returns></returns>
        [Route(Name = "SetAudioReverse")]
        private ResponseEntity SetAudioReverse(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var model = requestEntity.Data as ClipReverseEditEntity;
            // No value is sent here, only the clip's ID and TrackId, so what the reverse becomes
            // is decided by AudioOper.
            var cmd = AudioOper.SetAudioReverse(model.ID, model.TrackId, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        #endregion 音频

        #region 素材媒体信息编辑

        /// <summary>
        /// 裁剪主区中的媒体
        /// </summary>
        /// <param name="requestEntity">未定义</param>
        [Route(Name = "TrimMainTrackMedia")]
        private ResponseEntity TrimMainTrackMedia(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            // Main-track trims carry no TrackId: MainTrackOper receives only the clip ID and the
            // two trim values. MainTrackTextTrim makes the same call.
            var cmd = MainTrackOper.TrimMainTrackMedia(clipTrimEntity.ID, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 移动主区媒体
        /// </summary>
        /// <param name="requestEntity">未定义</param>
        [Route(Name = "MoveMainTrackMedia")]
        private ResponseEntity MoveMainTrackMedia(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            // Only the clip ID, Time and DesTrackId are passed. The entity's TrackId is not used
            // for a main-track move.
            var cmd = MainTrackOper.MoveMedia(clipMoveEntity.ID, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);            
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        #endregion 素材媒体信息编辑

        #region 动作

        /// <summary>
        /// 裁剪动作轨道媒体
        /// </summary>
        /// <param name="requestEntity">ClipTrimEntity</param>
        [Route(Name = "TrimTrackMotion")]
        private ResponseEntity TrimTrackMotion(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity();
            // Motion routes report Code 1 even when MotionOper returns no command. A caller cannot
            // tell a refused trim from an applied one by Code alone.
            response.Code = 1;
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            var cmd = MotionOper.TrimTrackMotion(clipTrimEntity.ID, clipTrimEntity.TrackId, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }

            return response;
        }

        /// <summary>
        /// 移动动作轨道媒体
        /// </summary>
        /// <param name="requestEntity">未定义</param>
        [Route(Name = "MoveTrackMotion")]
        private ResponseEntity MoveTrackMotion(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity();
            // Same as TrimTrackMotion: Code is fixed at 1, and only the push depends on whether a
            // command came back.
            response.Code = 1;
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            var cmd = MotionOper.MoveTrackMotion(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }

            return response;
        }

        #endregion 动作

        #region 预览编辑按钮页开关

        /// <summary>
        /// 预览编辑页开关
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SwitchPreviewEditView")]
        private ResponseEntity SwitchPreviewEditView(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            // Data must be a boxed bool. The unboxing cast throws for anything else, null
            // included.
            var show = (bool)requestEntity.Data;
            // The async overload is called without await. The route answers before the edit view
            // has switched, and any exception inside that task is not seen by this method.
            SwitchPreviewEditView(show);
            return response;
        }

        /// <summary>
        /// 预览编辑页开关转场或画中画
        /// </summary>
        /// <param name="showEditView"></param>
        /// <returns></returns>
        private async Task SwitchPreviewEditView(bool showEditView)
        {
            // NotifyTrackEvent is passed so the preview edit controller reports through the
            // current mode's dispatcher.
            await PreviewEditController.SwitchPreviewEditView(showEditView, NotifyTrackEvent);
        }

        /// <summary>
        /// 更新预览编辑
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "UpdatePreviewEdit")]
        private ResponseEntity UpdatePreviewEdit(RequestEntity requestEntity)
        {
            var model = requestEntity.Data as PtUpdatePreviewEditEntity;
            if (model != null)
            {
                // Forwards the frame, the single selected id and the screenshot. Code is 1 even
                // when Data is not a PtUpdatePreviewEditEntity and nothing is done.
                PreviewEditController.UpdatePreviewEdit(model.CurrentFrameIndex, NotifyTrackEvent, model.SingleSelectedId, model.Screenshot);
            }
            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 更新预览编辑Tab切换
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "UpdateSwitchPreviewEditView")]
        private ResponseEntity UpdateSwitchPreviewEditView(RequestEntity requestEntity)
        {
            var model = requestEntity.Data as PtUpdatePreviewEditEntity;
            if (model != null)
            {
                // The literal true passed here is what separates this route from
                // UpdatePreviewEdit: it also switches the edit tab to ShowEditView. The returned
                // task is not awaited, so the response goes back before the tab has switched.
                PreviewEditController.UpdateSwitchPreviewEditView(model.CurrentFrameIndex, NotifyTrackEvent, model.SingleSelectedId, model.Screenshot, true, model.ShowEditView);
            }
            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 预览截图
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = nameof(TakePlayViewScreenshot))]
        private ResponseEntity TakePlayViewScreenshot(RequestEntity requestEntity)
        {
            int? index = null;
            if (requestEntity.Data != null)
            {
                // A non-null Data must be a boxed int. When Data is null, index stays null and is
                // sent as EventData unchanged.
                index = (int)requestEntity.Data;
            }
            // The screenshot request is an event; this route just forwards it through the current
            // mode's dispatcher and answers without waiting for it.
            NotifyTrackEvent(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.TakePlayerVeiwScreenshotProfessional, EventData = index });
            return new ResponseEntity { Code = 1 };
        }

        #endregion 预览编辑按钮页开关

        #region 通知事件处理

        [Route(Name = nameof(ProfessionalTrackEvent))]
        private ResponseEntity ProfessionalTrackEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            var opertion = requestEntity.Data as RegisterProfessionalTrackEventEntity;
            // Replaces any earlier callback. Null or mistyped Data clears it, leaving
            // NotifyProfessionalTrackEvent with nothing to forward unhandled events to.
            _professionalTrackEvent = opertion?.OnTrackEvent;
            return response;
        }

        #endregion 通知事件处理

        #region 工程

        /// <summary>
        /// 创建工程
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CreateProject")]
        private ResponseEntity CreateProject(RequestEntity requestEntity)
        {
            // This route never sets Code to 0. Response.Data carries the result of the project
            // file controller's CreateProject.
            ResponseEntity response = new ResponseEntity() { Code = 1 };

            PlayerPause();
            //仅支持设定画幅
            var aspectRatio = requestEntity.Data as AspectRatioModel;
            // Missing or mistyped Data falls back to a default AspectRatioModel, so a project is
            // always created with some ratio. That same object is later sent with OnCreateProject.
            if (aspectRatio == null)
            {
                aspectRatio = new AspectRatioModel();
            }
            // The project is created in the file controller first. The steps that follow reset the
            // edit view, the property editor, the player, history and materials around it.
            response.Data = _projectFileController.CreateProject(aspectRatio);
            // Not awaited, so the edit view closes in the background while the reset continues.
            // The empty list passed on the next line clears the property editor.
            SwitchPreviewEditView(false);
            UpdatePropertyEdit(new List<NotifyPropertyEditEntity>());
            // The timeline player's engine project is cleared before history is dropped and the
            // base tracks are added.
            ClearCppProject();

            // Calls Dispose on whichever undo/redo controller is active. In template mode that is
            // the template controller, not the timeline one.
            _unreControl.Dispose();
            // NotifyProfessionalTrackEvent does not consume OnCreateProject or PreviewChanged, so
            // in professional mode both reach the registered callback. The total-frame reset
            // between them goes straight to the player. Neither returned task is awaited.
            NotifyTrackEvent(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.OnCreateProject, EventData = aspectRatio });
            //更新预览时长
            NotifyPreviewTotalFrame(0);
            NotifyTrackEvent(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.PreviewChanged, EventData = 0 });
            // Not awaited. Null is handed to the Material controller as the new project's external
            // material list.
            RestExtMaterial(null);

            //重置操作次数
            RegisterController?.ResetOperate();

            //添加2个基础轨道
            IExecuteCommand execCmd = TrackOper.AddMediaTrack(NotifyTrackEvent);
            // The two base tracks are executed directly and then given AfterExecuteCmd. They are
            // never pushed onto _unreControl, so they are not part of the new project's undo
            // history.
            execCmd.Execute();
            execCmd.AfterExecuteCmd();

            // Executed directly in the same way, after the media track. Both base tracks therefore
            // exist by the time the response is returned.
            execCmd = TrackOper.AddAudioTrack(NotifyTrackEvent);
            execCmd.Execute();
            execCmd.AfterExecuteCmd();

            return response;
        }

        /// <summary>
        /// 打开工程文件
        /// </summary>
        /// <param name="requestEntity">OpenProjectEntity</param>
        /// <returns>ProjectManagementModel</returns>
        public async Task<ResponseEntity> OpenProject(RequestEntity requestEntity)
        {
            // This handler carries no Route attribute and returns a Task. Code stays 1 when Data
            // is not an OpenProjectEntity, even though nothing is opened in that case.
            PlayerPause();
            ResponseEntity result = new ResponseEntity() { Code = 1 };
            var openProjectEntity = requestEntity.Data as OpenProjectEntity;
            if (openProjectEntity != null)
            {
                string projectFileName = openProjectEntity.FileName;
                // A null or empty file name is rejected with Code 0 and the same message as a
                // failed restore. This happens before any project state is touched.
                if (string.IsNullOrEmpty(projectFileName))
                {
                    //工程配置损坏
                    result.Code = 0;
                    result.Msg = "Failed to open project. The related project file configuration is corrupted.";
                    return result;
                }
                // IsAutoSave is passed through to the restore controller. A null result is treated
                // as a corrupted configuration and leaves the current project as it was.
                var projectModel = await _restoreProjectController.OpenProject(projectFileName, openProjectEntity.IsAutoSave);
                if (projectModel == null)
                {
                    //工程配置损坏
                    result.Code = 0;
                    result.Msg = "Failed to open project. The related project file configuration is corrupted.";
                }
                else
                {
                    RegisterController?.ResetOperate();
                    // A project without a stored aspect ratio gets the default one. RestoreProject
                    // below therefore always receives a non-null AspectRatio.
                    if (projectModel.AspectRatio == null)
                    {
                        projectModel.AspectRatio = new AspectRatioModel();
                    }
                    // Wait blocks until the stored materials have been handed to the Material
                    // controller. They are in place before the player is cleared and the project
                    // restored.
                    RestExtMaterial(projectModel.MaterialModelList).Wait();
                    ClearCppProject();

                    // Dispose runs on the active undo/redo controller before the restore starts.
                    _unreControl.Dispose();

                    //还原工程设置
                    _restoreProjectController.SetCurrentProject(projectModel.Id);
                    // SetCurrentProject with the project Id runs first, so RestoreProject acts on
                    // the project just selected. Code stays 1 once RestoreProject returns.
                    _restoreProjectController.RestoreProject(projectModel);
                }
            }
            return result;
        }

        /// <summary>
        /// 新建工程
        /// </summary>
        /// <param name="requestEntity">Nil</param>
        /// <returns>bool</returns>
        [Route(Name = "IsNewProject")]
        private ResponseEntity IsNewProject(RequestEntity requestEntity)
        {
            // A pure query: no pause and no change to history. Data carries the file controller's
            // answer.
            return new ResponseEntity() { Code = 1, Data = _projectFileController.IsNewProject() };
        }


        /// <summary>
        /// 检测工程
        /// </summary>
        /// <param name="requestEntity">Nil</param>
        /// <returns>bool</returns>
        [Route(Name = "ProjectChanged")]
        private ResponseEntity ProjectChanged(RequestEntity requestEntity)
        {
            // Also a pure query. Data is whatever ProjectChanged reports for the current project.
            return new ResponseEntity() { Code = 1, Data = _projectFileController.ProjectChanged() };
        }

        /// <summary>
        /// 获取当前编辑工程信息
        /// </summary>
        /// <param name="requestEntity">Nil</param>
        /// <returns>ProjectManagementModel</returns>
        [Route(Name = "GetProjectInfo")]
        private ResponseEntity GetProjectInfo(RequestEntity requestEntity)
        {
            // Data is the current project's info object as the file controller returns it.
            return new ResponseEntity() { Code = 1, Data = _projectFileController.GetProjectInfo() };
        }

        /// <summary>
        /// 保存工程
        /// </summary>
        /// <param name="requestEntity">string</param>
        /// <returns>bool</returns>
        [Route(Name = "SaveProject")]
        private ResponseEntity SaveProject(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity { Code = 1 };
            // Data must be non-null, because its ToString() becomes the caption passed to
            // SaveProject.
            var saveCaption = requestEntity.Data.ToString();
            // All media external materials are collected from the Material controller at save time
            // and passed to SaveProject alongside the caption.
            var materialModelList = MaterialMergeController.GetAllMediaExtMaterial();
            response.Data = _projectFileController.SaveProject(saveCaption, materialModelList);
            // Dispose is called on the active undo/redo controller after saving. AutoSaveProject
            // skips this step, and it also skips the pause.
            _unreControl.Dispose();
            return response;
        }

        /// <summary>
        /// 另存为
        /// </summary>
        /// <param name="requestEntity">ProjectManagementModel</param>
        /// <returns>bool</returns>
        [Route(Name = "SaveAsProject")]
        private ResponseEntity SaveAsProject(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity { Code = 1 };
            // Data's ToString() is passed as the new project id. Like SaveProject, Data must not
            // be null.
            var newProjectId = requestEntity.Data.ToString();
            var materialModelList = MaterialMergeController.GetAllMediaExtMaterial();
            response.Data = _projectFileController.SaveAsProject(newProjectId, materialModelList);
            // Same sequence as SaveProject: pause, gather materials, save, then Dispose the active
            // undo/redo controller.
            _unreControl.Dispose();
            return response;
        }

        /// <summary>
        /// 自动保存工程
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AutoSaveProject")]
        private ResponseEntity AutoSaveProject(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 1 };
            var materialModelList = MaterialMergeController.GetAllMediaExtMaterial();
            // Runs without pausing and leaves the undo/redo controller alone. Only the material
            // list is gathered before saving.
            response.Data = _projectFileController.AutoSaveProject(materialModelList);
            return response;
        }

        /// <summary>
        /// 通过ID获取一个片段（为了获取文件路径）
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetClipContentById")]
        private ResponseEntity GetClipContent(RequestEntity requestEntity)
        {
            // Data's ToString() is the clip id. The file controller's result is returned as Data
            // with Code 1.
            var id = requestEntity.Data.ToString();
            return new ResponseEntity { Code = 1, Data = _projectFileController.GetClipContent(id) };
        }

        #endregion 工程

        #region 属性编辑

        /// <summary>
        /// 刷新属性编辑窗
        /// </summary>
        /// <returns></returns>
        [Route(Name = "UpdatePropertyEdit")]
        private ResponseEntity UpdatePropertyEdit(RequestEntity requestEntity)
        {
            // Data that is not a List<NotifyPropertyEditEntity> becomes null and is passed on as
            // null. CreateProject calls the private overload with an empty list instead.
            var lstPropertyEdit = requestEntity.Data as List<NotifyPropertyEditEntity>;
            UpdatePropertyEdit(lstPropertyEdit);
            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 属性编辑窗取消后刷新预览
        /// </summary>
        /// <returns></returns>
        [Route(Name = "ClearPropertyEditCacheEditPreview")]
        private ResponseEntity ClearPropertyEditCacheEditPreview(RequestEntity requestEntity)
        {
            // Nothing is changed here. The event goes through NotifyTrackEvent and, in
            // professional mode, on to the registered callback, because
            // NotifyProfessionalTrackEvent does not handle it.
            NotifyTrackEvent(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.ClearPropertyEditCacheEditPreview });
            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 刷新属性编辑窗
        /// </summary>
        /// <param name="lstPropertyEdit">NotifyPropertyEditEntity</param>
        private void UpdatePropertyEdit(List<NotifyPropertyEditEntity> lstPropertyEdit)
        {
            _propertyEditController?.UpdatePropertyEdit(lstPropertyEdit);
        }

        #endregion 属性编辑

        #region 撤销重做

        /// <summary>
        /// 是否能够撤消
        /// </summary>
        /// <param name="requestEntity">nil</param>
        /// <returns>bool</returns>
        [Route(Name = "CanUndo")]
        private ResponseEntity CanUndo(RequestEntity requestEntity)
        {
            // Data is a nullable bool taken from the active controller. The answer therefore
            // follows the current mode: template history in template mode, timeline history
            // otherwise.
            return new ResponseEntity() { Code = 1, Data = _unreControl?.CanUndo() };
        }

        /// <summary>
        /// 是否能够重做
        /// </summary>
        /// <param name="requestEntity">nil</param>
        /// <returns>bool</returns>
        [Route(Name = "CanRedo")]
        private ResponseEntity CanRedo(RequestEntity requestEntity)
        {
            // Like CanUndo, this reflects only the controller that _unreControl points to at the
            // moment.
            return new ResponseEntity() { Code = 1, Data = _unreControl?.CanRedo() };
        }

        /// <summary>
        /// 执行撤消命令
        /// </summary>
        /// <param name="requestEntity">nil</param>
        /// <returns>nil</returns>
        [Route(Name = "Undo")]
        private ResponseEntity Undo(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 1 };
            // Applies only to the active controller. Pausing first keeps playback from running
            // while the step is undone.
            _unreControl?.Undo();
            return response;
        }

        /// <summary>
        /// 执行重做命令
        /// </summary>
        /// <param name="requestEntity">nil</param>
        /// <returns>nil</returns>
        [Route(Name = "Redo")]
        private ResponseEntity Redo(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 1 };
            // Same as Undo: pause first, then step forward on the active controller only.
            _unreControl?.Redo();
            return response;
        }

        #endregion 撤销重做

        #region 模板

        /// <summary>
        /// 接收模板操作
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetTemplateTrackEvent")]
        private ResponseEntity SetTemplateTrackEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            var opertion = requestEntity.Data as RegisterProfessionalTrackEventEntity;
            // Replaces any earlier template callback. Null or mistyped Data clears it.
            _templateTrackEvent = opertion?.OnTrackEvent;
            return response;
        }

        /// <summary>
        /// 另存为模版
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SaveAsTemplate")]
        private ResponseEntity SaveAsTemplate(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var path = requestEntity.Data as string;

            // Code is 1 only when a non-null path string is given and TemplateController reports
            // success. The player is not paused and history is left as it is.
            if (path != null && _templateController.SaveAsTemplate(path))
            {
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 打开模版
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "OpenTemplate")]
        private ResponseEntity OpenTemplate(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var path = requestEntity.Data as string;
            if (path != null)
            {
                // The template player's project is cleared before opening, and only for a non-null
                // path. It stays cleared if OpenTemplate then fails.
                RestPlayerView();
                if (_templateController.OpenTemplate(path))
                {
                    response.Code = 1;
                }
            }

            return response;
        }

        /// <summary>
        /// 进入模版模式
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "EnterTemplateModel")]
        private ResponseEntity EnterTemplateModel(RequestEntity requestEntity)
        {
            //切换指针，切换到合成模块指针
            _currentTrackEvent = OnTemplateEvent;
            // Both fields are switched before TemplateController.EnterTemplateModel runs. Anything
            // it raises through NotifyTrackEvent already reaches OnTemplateEvent.
            _unreControl = _templateUnreControl;
            // Dispose is then called on the template controller on every entry. The timeline
            // controller is not touched, so its state survives a visit to template mode.
            _templateController.EnterTemplateModel();
            
            //清理合成模板的撤销重做
            _templateUnreControl.Dispose();

            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 退出模版模式
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "ExitTemplateModel")]
        private ResponseEntity ExitTemplateModel(RequestEntity requestEntity)
        {

            // ExitTemplateModel runs while template dispatch is still active, so events raised
            // during exit go to OnTemplateEvent. Only afterwards are the dispatcher and undo
            // controller switched back. Nothing is disposed on exit.
            _templateController.ExitTemplateModel();

            // Restores the same pair the constructor set up, professional dispatcher and timeline
            // history, in one step.
            _currentTrackEvent = NotifyProfessionalTrackEvent;
            _unreControl = _professionalTrackUnreControl;
            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 模板轨道刷新素材
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "LoadTemplateMaterialCategory")]
        private ResponseEntity LoadTemplateMaterialCategory(RequestEntity requestEntity)
        {
            object type = requestEntity.Data;
            // Data must be a boxed MaterialCategoryType. Anything else is ignored and Code is
            // still 1.
            if (type is MaterialCategoryType type2)
            {
                _templateController.LoadTemplateMaterialCategory(type2);
            }
            return new ResponseEntity() { Code = 1, Data = null };
        }

        /// <summary>
        /// 模板轨道刷新分类
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "LoadTemplateMaterialCategoryItems")]
        private ResponseEntity LoadTemplateMaterialCategoryItems(RequestEntity requestEntity)
        {
            LoadCategoryItemsEntity data = requestEntity.Data as LoadCategoryItemsEntity;
            // Type and CategoryName go to TemplateController. Null or mistyped Data is ignored,
            // and Code is still 1.
            if (data != null)
            {
                _templateController.LoadTemplateMaterialCategoryItems(data.Type, data.CategoryName);
            }
            return new ResponseEntity() { Code = 1, Data = null };
        }

        /// <summary>
        /// 获取模版中的媒体和文字，只要信息不要素材
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "LoadTemplateMediaTextSegments")]
        private ResponseEntity LoadTemplateMediaTextSegments(RequestEntity requestEntity)
        {
            // Returns whatever TemplateController provides as Data, with no pause and no change to
            // history.
            var data = _templateController.LoadTemplateMediaTextSegments();
            return new ResponseEntity() { Code = 1, Data = data };
        }

        /// <summary>
        /// 替换模板媒体
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "ReplaceTemplateMedia")]
        private ResponseEntity ReplaceTemplateMedia(RequestEntity requestEntity)
        {
            var model = requestEntity.Data as ReplaceTemplateMediaEntity;
            if (model != null)
            {
                // Runs without pausing. Id, Material and the two trim values go to
                // TemplateController, and Code is 1 whether or not a command came back.
                var cmd = _templateController.ReplaceTemplateMedia(model.Id, model.Material, model.TrimLeft, model.TrimRight);
                if (cmd != null)
                {
                    // Pushed onto the active controller, which is the template one whenever
                    // EnterTemplateModel has run last.
                    _unreControl.Push(cmd);
                }
            }
            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 模版内媒体裁剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TrimTemplateMedia")]
        private ResponseEntity TrimTemplateMedia(RequestEntity requestEntity)
        {
            var model = requestEntity.Data as TrimTemplateMediaEntity;
            if (model != null)
            {
                // The trim is described by InVal and Duration, unlike the TrimLeft/TrimRight pair
                // the timeline trim routes send.
                var cmd = _templateController.TrimTemplateMedia(model.ClipId, model.TrackId, model.InVal, model.Duration);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                }
            }
            return new ResponseEntity() { Code = 1 };
        }

        /// <summary>
        /// 复位播放器窗口
        /// </summary>
        private void RestPlayerView()
        {
            // Clears the Preview-port player used in template mode. The timeline player is left as
            // is.
            PreviewController?.ClearProject(_templatePlayerId);
        }

        /// <summary>
        /// 处理模板消息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private async Task OnTemplateEvent(ProfessionalTrackEventEntity entity)
        {
            // Template mode handles events differently. Total-and-seek and a plain seek are handled
            // only here, by the template player. Every other event goes to the template callback.
            if (entity.EventType == ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent)
            {
                // Unlike the professional dispatcher, this one does not consume selection-count or
                // post-restore events; those go on to the template callback.
                NotifyTemplatePreviewTotalAndSeek(entity);
            }
            else if (entity.EventType == ProfessionalTrackEventType.UpdateSeekFrameEvent)
            {
                NotifyTemplatePreviewSeek(entity);
            }
            else
            {
                // Every event type other than the two preview updates ends up here, including ones
                // raised by CreateProject or routes like TakePlayViewScreenshot while in template
                // mode.
                await _templateTrackEvent?.Invoke(entity);
            }
        }

        /// <summary>
        /// 模板预览同步指针时间
        /// </summary>
        private void NotifyTemplatePreviewSeek(ProfessionalTrackEventEntity operEntity)
        {
            var data = operEntity.EventData as PreviewSeekEntity;
            // A missing or mistyped EventData skips the seek. Otherwise SeekTime and ForcRefresh
            // go to the template player.
            if (data != null)
            {
                PreviewController?.Seek(_templatePlayerId, data.SeekTime, data.ForcRefresh);
            }
        }

        /// <summary>
        /// 模板预览更新总进度条和指针时间
        /// </summary>
        private void NotifyTemplatePreviewTotalAndSeek(ProfessionalTrackEventEntity operEntity)
        {
            var data = operEntity.EventData as PreviewSeekEntity;
            if (data != null)
            {
                // SeekTime goes to UpdateTotalFrame on the template player with no tag. The
                // timeline version passes Tag as well.
                PreviewController?.UpdateTotalFrame(_templatePlayerId, data.SeekTime);
            }
        }

        #endregion 模板

        #region 字幕

        /// <summary>
        /// 重置字幕
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "ResetText")]
        private ResponseEntity ResetText(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var textEdit = requestEntity.Data as TextEditEntity;
            if (textEdit != null)
            {
                // The current frame is passed so that reset values are applied at the playhead. In
                // template mode the open template's text is reset.
                var cmd = _unreControl == _templateUnreControl
                    ? _templateController.ResetText(textEdit.ClipContent, textEdit.DesEditProperties)
                    : TextOper.ResetText(GetCurrentFrameIndex(), textEdit.ClipContent, textEdit.SrcEditProperties, textEdit.DesEditProperties, NotifyTrackEvent);
                // A push and Code 1 happen only when a command came back. The template branch
                // receives neither NotifyTrackEvent nor the source properties.
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                    response.Code = 1;
                }
            }
            return response;
        }

        /// <summary>
        /// 设置文本位置和缩放
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetTextLocationScale")]
        private ResponseEntity SetTextLocationScale(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var textEdit = requestEntity.Data as MedisLocationScaleEntity;
            // Same shape as SetAnimationLocationScale but through TextOper. The frame index is
            // read after the pause and passed last.
            var cmd = TextOper.SetTextLocationScale(textEdit.ClipContent, textEdit.SrcPropertiesModel, textEdit.ChangePropertiesModel, NotifyTrackEvent, GetCurrentFrameIndex());
            if (cmd != null)
            {

                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 裁剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TextTrim")]
        private ResponseEntity TextTrim(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            if (clipTrimEntity != null)
            {
                // ID, TrackId and both trim values go to TextOper. Nothing is pushed when it
                // returns no command.
                var cmd = TextOper.TextTrim(clipTrimEntity.ID, clipTrimEntity.TrackId, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                    response.Code = 1;
                }
            }
            return response;
        }

        /// <summary>
        /// 主区字幕裁剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MainTrackTextTrim")]
        private ResponseEntity MainTrackTextTrim(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            if (clipTrimEntity != null)
            {
                // Main-track text is trimmed with the same MainTrackOper call as main-track media,
                // keyed only by clip ID. The entity's TrackId is not passed.
                var cmd = MainTrackOper.TrimMainTrackMedia(clipTrimEntity.ID, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                    response.Code = 1;
                }
            }
            return response;
        }

        /// <summary>
        /// 字幕移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TextMove")]
        private ResponseEntity TextMove(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            // Same argument order as the other move routes. Nothing is pushed when TextOper
            // returns no command.
            var cmd = TextOper.TextMove(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 主区字幕移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MainTrackTextMove")]
        private ResponseEntity MainTrackTextMove(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            if (clipMoveEntity != null)
            {
                // Main-track text moves go through TextOper, while main-track text trims go
                // through MainTrackOper.
                var cmd = TextOper.MainTrackTextMove(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                    response.Code = 1;
                }
            }

            return response;
        }

        /// <summary>
        /// 字幕编辑
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TextEdit")]
        private ResponseEntity TextEdit(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var textEdit = requestEntity.Data as TextEditEntity;
            // Source and destination properties are both passed, with the current frame index
            // last, after the pause.
            var cmd = TextOper.TextEdit(textEdit.ClipContent, textEdit.SrcEditProperties, textEdit.DesEditProperties, NotifyTrackEvent, GetCurrentFrameIndex());
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        #endregion 字幕

        #region 轨道操作

        /// <summary>
        /// 添加素材轨
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AddMediaTrack")]
        private ResponseEntity AddMediaTrack(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            // Code is always 1. Unlike the base tracks in CreateProject, this track command is
            // pushed onto the active controller instead of being executed directly.
            var cmd = TrackOper.AddMediaTrack(NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            return response;
        }
        /// <summary>
        /// 添加音频轨
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AddAudioTrack")]
        private ResponseEntity AddAudioTrack(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            // Same as AddMediaTrack: Code 1 regardless, and the command is pushed onto the active
            // controller.
            var cmd = TrackOper.AddAudioTrack(NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            return response;
        }

        /// <summary>
        /// 删除空轨道（包括主区）
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "DeleteEmptyTrack")]
        private ResponseEntity DeleteEmptyTrack(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var trackIDs = requestEntity.Data as string[];
            // Data must be a string array of track ids. Anything else returns Code 0 without
            // calling TrackOper.
            if (trackIDs != null)
            {
                var cmd = TrackOper.DeleteEmptyTrack(trackIDs, NotifyTrackEvent);
                if (cmd != null)
                {
                    response.Code = 1;
                    _unreControl.Push(cmd);
                }
            }
            return response;
        }

        /// <summary>
        /// 获取轨道最大个数
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetMaterialTrackMaxCount")]
        private ResponseEntity GetMaterialTrackMaxCount(RequestEntity requestEntity)
        {
            // A static limit read from TrackLogic, with no pause and no history involvement.
            int maxCount = TrackLogic.GetMaterialTrackMaxCount();
            return new ResponseEntity() { Code = 1, Data = maxCount };
        }

        /// <summary>
        /// 获取音频轨道最大个数
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetAudioTrackMaxCount")]
        private ResponseEntity GetAudioTrackMaxCount(RequestEntity requestEntity)
        {
            // The audio-track counterpart of GetMaterialTrackMaxCount, also read statically.
            int maxCount = TrackLogic.GetAudioTrackMaxCount();
            return new ResponseEntity() { Code = 1, Data = maxCount };
        }

        /// <summary>
        /// 是否能删除空轨道（包括主区）
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CanDeleteEmptyTrack")]
        private ResponseEntity CanDeleteEmptyTrack(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 1 };
            // A TrackLogic is created for each call and disposed by the using block once the check
            // returns.
            using (TrackLogic logic = new TrackLogic())
            {
                response.Data = logic.CanDeleteEmptyTrack();
            }
            return response;
        }

        /// <summary>
        /// 删除所有选中的轨道
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "DeleteSelectedTrack")]
        private ResponseEntity DeleteSelectedTrack(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var trackId = requestEntity.Data as string;
            // Takes one track id string. Other Data returns Code 0, and the player is not paused
            // on any path.
            if (trackId != null)
            {
                var cmd = TrackOper.DeleteSelectedTrack(trackId, NotifyTrackEvent);
                if (cmd != null)
                {
                    response.Code = 1;
                    _unreControl.Push(cmd);
                }
            }

            return response;
        }

        /// <summary>
        /// 锁定轨道
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "LockTrack")]
        private ResponseEntity LockTrack(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var track = requestEntity.Data as LockTrackEntity;
            if (track != null)
            {
                // The current frame is passed to LockTrack, read without pausing first. IsLocked
                // is passed on unchanged.
                var cmd = TrackOper.LockTrack(GetCurrentFrameIndex(), track.TrackId, track.IsLocked, NotifyTrackEvent);
                if (cmd != null)
                {
                    response.Code = 1;
                    _unreControl.Push(cmd);
                }
            }

            return response;
        }

        /// <summary>
        /// 主区素材是否能放到附加轨中
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CheckMainTrackCanMoveToAttachTrack")]
        private ResponseEntity CheckMainTrackCanMoveToAttachTrack(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var trackEntity = requestEntity.Data as ClipMoveEntity;
            // Code is inverted compared with the other routes. 1 means the move is not allowed,
            // and Msg then carries the translated limit message; 0 means it is allowed. Data must
            // be a ClipMoveEntity.
            if (!Unitity.CheckMainTrackCanMoveToAttachTrack(
                    trackEntity.ID,
                    trackEntity.Time, trackEntity.DesTrackId))
            {
                response.Code = 1;
                response.Msg = Translation.LanguageExtend._T("TimeLineView_Track_limit_Message");
            }
            return response;
        }

        #endregion 轨道操作

        #region 改变画幅比例
        /// <summary>
        /// 设置画幅比例
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetAspectRatio")]
        private ResponseEntity SetAspectRatio(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            // Null or mistyped Data is passed to AspectRatioOper as null. Only a returned command
            // sets Code 1.
            var cmd = AspectRatioOper.SetAspectRatio(requestEntity.Data as AspectRatioModel, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        #endregion 改变画幅比例

        #region 添加素材
        /// <summary>
        /// 添加素材
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MaterialAddFromMaterial")]
        private ResponseEntity MaterialAddFromMaterial(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            // Data is cast to MaterialsAddEntity and passed even when null. Unitity decides
            // whether a command results.
            var cmd = Unitity.MaterialAddFromMaterial(requestEntity.Data as MaterialsAddEntity, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }
        #endregion 添加素材

        #region 批量分割
        /// <summary>
        /// 批量分割
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "BatchSplit")]
        private ResponseEntity BatchSplit(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            // Same pattern for splitting: the possibly null BatchSplitClipEntity is passed on, and
            // a returned command is pushed.
            var cmd = Unitity.BatchSplit(requestEntity.Data as BatchSplitClipEntity, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        /// <summary>
        /// 是否能显示分割按钮
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = nameof(CanShowSplit))]
        private ResponseEntity CanShowSplit(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0, Data = false };
            object dataObj = requestEntity.Data;
            // Data must be a boxed int track id. Anything else answers Code 0 with Data false.
            // Here the track id is an int, whereas the other routes carry track ids as strings.
            if (dataObj is int trackId)
            {
                response.Data = Unitity.CanShowSplit(trackId);
                response.Code = 1;
            }
            return response;
        }
        #endregion 批量分割

        #region 批量删除
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "BatchDelete")]
        private ResponseEntity BatchDelete(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var list = requestEntity.Data as List<DeleteClipEntity>;
            // The frame index is read through the request-style overload on the
            // ProfessionalBatchProcessor port, the same player GetCurrentFrameIndex reads.
            int currentFrameIndex = 0;
            //获取出现时间
            var currentFramerIndexResponse = PreviewController.GetCurrentFrameIndex(new RequestEntity
            {
                Data = EPort.ProfessionalBatchProcessor.ToString()
            });
            // When that response is not a success, the delete proceeds with frame 0.
            if (currentFramerIndexResponse.IsSuccess())
            {
                currentFrameIndex = (int)currentFramerIndexResponse.Data;
            }

            // A null list, from Data that is not a List<DeleteClipEntity>, is still passed to
            // Unitity.BatchDelete.
            var cmd = Unitity.BatchDelete(list, currentFrameIndex, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }
        #endregion 批量删除

        #region 素材变速
        /// <summary>
        /// 素材是否能够变速
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CanSpeed")]
        private ResponseEntity CanSpeed(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 1, Data = false };
            var canSpeedEntity = requestEntity.Data as CanSpeedEntity;
            // Code is always 1, and the initial false is overwritten by Unitity.CanSpeed's answer.
            // Data must be a CanSpeedEntity.
            response.Data = Unitity.CanSpeed(canSpeedEntity.ID, canSpeedEntity.TrackId, canSpeedEntity.Speed);
            return response;
        }
        #endregion 素材变速

        #region 动画

        /// <summary>
        /// 设置自定义动画和关键帧
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetCustomAnimationKeyFrame")]
        private ResponseEntity SetCustomAnimationKeyFrame(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var editEntity = requestEntity.Data as EditCustomAnimationKeyFrameEntity;
            if (editEntity != null)
            {
                // The factory's result is pushed without a null check. Code becomes 1 whenever
                // Data is an EditCustomAnimationKeyFrameEntity.
                var commond = CommonCommandFactory.CreateEditClipCustomAnimationKeyFrameCommand(
                    GetCurrentFrameIndex(), editEntity.ClipContent, editEntity.SrcProperties,
                    editEntity.DestProperties, NotifyTrackEvent);

                _unreControl.Push(commond);
                response.Code = 1;
            }
            return response;
        }
        /// <summary>
        /// 动画界面-添加clip动画属性修改命令
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetClipAnimation")]
        private ResponseEntity SetClipAnimation(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity { Code = 1 };
            var entity = requestEntity.Data as EditClipAnimationPropertiesEntity;
            if (entity != null)
            {
                // Built directly with new, so there is always a command to push. Code is 1 from
                // the start, even for mistyped Data.
                var command = new EditClipAnimationCommand(
                    GetCurrentFrameIndex(), entity.ClipContent, entity.SrcProperties, entity.DestProperties, NotifyTrackEvent);

                _unreControl.Push(command);
            }
            return response;
        }

        #endregion 动画

        #region 阴影控件控制

        /// <summary>
        /// 阴影控件置于顶2层
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = nameof(ShadowControlBringToFront))]
        private ResponseEntity ShadowControlBringToFront(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            // Data is fixed at 0. requestEntity.Data is forwarded untouched as EventData, and the
            // event is routed by the current mode like any other.
            response.Data = 0;
            //发布指示阴影控件应该置顶
            NotifyTrackEvent(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SetShadowControlToFront,
                EventData = requestEntity.Data
            });
            return response;
        }

        #endregion 阴影控件控制

        #region 转场

        #region 普通模式

        /// <summary>
        /// 转场移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TransitionMove")]
        private ResponseEntity TransitionMove(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            // Data is cast to MoveTransitionEntity and passed even when null. TransOper decides
            // whether a command results.
            var cmd = TransOper.TransitionMove(requestEntity.Data as MoveTransitionEntity, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }


            return response;
        }

        /// <summary>
        /// 编辑转场
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TransitionEdit")]
        private ResponseEntity TransitionEdit(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var transitionEdit = requestEntity.Data as TransitionEditEntity;
            if (transitionEdit != null)
            {
                // Source and destination properties go to TransOper, and a returned command is
                // pushed.
                var cmd = TransOper.TransitionEdit(transitionEdit.ClipContent, transitionEdit.SrcEditProperties, transitionEdit.DesEditProperties, NotifyTrackEvent);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                }
                // Code 1 follows a well-typed Data, not a produced command, the same as AudioEdit.
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 转场应用到全部
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TransitionApplyToAll")]
        private ResponseEntity TransitionApplyToAll(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var data = requestEntity.Data as TransitionApplyToAllEntity;
            if (data == null)
            {
                return response;
            }
            // Runs without pausing, unlike TransitionMove and TransitionEdit. The factory builds
            // the command and a single Push records it.
            var cmd = TransitionCommandFactory.BuildTransitionApplyToAllCmd(data, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 转场应用到选中
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TransitionApplyToSelected")]
        private ResponseEntity TransitionApplyToSelected(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var data = requestEntity.Data as TransitionApplyToSelectedEntity;
            if (data == null)
            {
                return response;
            }
            // Same as TransitionApplyToAll but through the apply-to-selected factory method. Null
            // Data returns Code 0 before the factory is called.
            var cmd = TransitionCommandFactory.BuildTransitionApplyToSelectedCmd(data, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        #endregion

        #endregion 转场

        #region 滤镜

        /// <summary>
        /// 裁剪滤镜轨道媒体
        /// </summary>
        /// <param name="requestEntity">ClipTrimEntity</param>
        [Route(Name = "TrimTrackFilter")]
        private ResponseEntity TrimTrackFilter(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            // Same trim pattern as the other tracks, through FilterOper. Code is 1 only when a
            // command came back.
            var cmd = FilterOper.TrimTrackFilter(clipTrimEntity.ID, clipTrimEntity.TrackId, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        /// <summary>
        /// 移动滤镜轨道媒体
        /// </summary>
        /// <param name="requestEntity">未定义</param>
        [Route(Name = "MoveTrackFilter")]
        private ResponseEntity MoveTrackFilter(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity();
            // Code is fixed at 1, as in the motion and effect move routes. Only the push depends
            // on FilterOper's result.
            response.Code = 1;
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            var cmd = FilterOper.MoveTrackFilter(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }

            return response;
        }

        /// <summary>
        /// 滤镜应用到全部
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "FilterApplyToAll")]
        private ResponseEntity FilterApplyToAll(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var data = requestEntity.Data as FilterApplyToAllEntity;
            if (data == null)
            {
                return response;
            }
            // The filter apply routes use EffectCommandFactory, not a filter-specific factory, and
            // they run without pausing.
            var cmd = EffectCommandFactory.BuildEffectApplyToAllCmd(data, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 滤镜应用到选中
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "FilterApplyToSelected")]
        private ResponseEntity FilterApplyToSelected(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var data = requestEntity.Data as FilterApplyToSelectedEntity;
            if (data == null)
            {
                return response;
            }
            // The selected-clips counterpart. Null Data returns Code 0 before the factory is
            // reached.
            var cmd = EffectCommandFactory.BuildEffectApplyToSelectedCmd(data, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }


            return response;
        }

        #endregion 滤镜

        #region 素材

        #region 素材

        /// <summary>
        /// 素材设置位置和缩放Controller层
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMedisLocationScale")]
        private ResponseEntity SetMedisLocationScale(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var medisEntity = requestEntity.Data as MedisLocationScaleEntity;
            // Same shape as the animation and text location routes, through MedisOper, with the
            // frame read after the pause.
            var cmd = MedisOper.SetMedisLocationScale(medisEntity.ClipContent, medisEntity.SrcPropertiesModel, medisEntity.ChangePropertiesModel, NotifyTrackEvent, GetCurrentFrameIndex());
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        /// <summary>
        /// 素材裁剪控制层
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MediaTrim")]
        private ResponseEntity MediaTrim(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            var cmd = MedisOper.MediaTrim(clipTrimEntity.ID, clipTrimEntity.TrackId, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 媒體图形编辑控制层
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MediaCropEdit")]
        private ResponseEntity MediaCropEdit(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var model = requestEntity.Data as CropEditEntity;
            // The frame index is read before MedisCropEdit, which receives the CropEditEntity as
            // it is, null included.
            var index = GetCurrentFrameIndex();
            var cmd = MedisOper.MedisCropEdit(model, index, NotifyTrackEvent);

            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 素材移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MediaMove")]
        private ResponseEntity MediaMove(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            var cmd = MedisOper.MediaMove(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }
            return response;
        }

        /// <summary>
        /// 设置素材倒放，速度控制层
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMediaSpeedReverse")]
        private ResponseEntity SetMediaSpeedReverse(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var model = requestEntity.Data as ClipSpeedReverseEditEntity;
            IExecuteCommand cmd = null;
            // A TrackId equal to "Track1" selects MainTrackOper, and any other id selects
            // MedisOper. The comparison is an exact, case-sensitive string match.
            if (model.TrackId == "Track1")
            {
                //主区
                cmd = MainTrackOper.SetMediaSpeedReverse(model.ID, model.TrackId, model.Speed, model.Reverse, NotifyTrackEvent);
            }
            else
            {
                //素材区
                cmd = MedisOper.SetMediaSpeedReverse(model.ID, model.TrackId, model.Speed, model.Reverse, NotifyTrackEvent);
            }
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }

            return response;
        }

        /// <summary>
        /// 设置素材速度
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMediaSpeed")]
        private ResponseEntity SetMediaSpeed(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };

            IExecuteCommand cmd = null;
            ClipSpeedEditEntity model = requestEntity.Data as ClipSpeedEditEntity;
            // The same "Track1" split as SetMediaSpeedReverse, with only the speed passed.
            if (model.TrackId == "Track1")
            {
                //主区
                cmd = MainTrackOper.SetMediaSpeed(model.ID, model.TrackId, model.Speed, NotifyTrackEvent);
            }
            else
            {
                cmd = MedisOper.SetMediaSpeed(model.ID, model.TrackId, model.Speed, NotifyTrackEvent);
            }

            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }

            return response;
        }

        /// <summary>
        /// 素材-反转
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = nameof(SetMediaReverse))]
        private ResponseEntity SetMediaReverse(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            IExecuteCommand cmd = null;
            var model = requestEntity.Data as ClipReverseEditEntity;
            // The same "Track1" split again. Only the clip ID and TrackId are sent, and the
            // resulting reverse state is left to the operation class.
            if (model.TrackId == "Track1")
            {
                //主区
                cmd = MainTrackOper.SetMediaReverse(model.ID, model.TrackId, NotifyTrackEvent);
            }
            else
            {
                //素材区
                cmd = MedisOper.SetMediaReverse(model.ID, model.TrackId, NotifyTrackEvent);
            }
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }

            return response;
        }

        /// <summary>
        /// 素材-静音
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = nameof(SetMediaMute))]
        private ResponseEntity SetMediaMute(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var model = requestEntity.Data as ClipMuteEntity;
            // There is no "Track1" branch here: mute always goes through MedisOper, whichever
            // track the clip is on.
            var cmd = MedisOper.SetMediaMute(model.ID, model.TrackId, model.Mute, NotifyTrackEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        /// <summary>
        /// 设置素材音频属性
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetClipAudioProperties")]
        private ResponseEntity SetClipAudioProperties(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var audioEntity = requestEntity.Data as ClipAudioEditEntity;
            // Source and changed audio property models go to MedisOper. This route pauses first,
            // unlike AudioEdit.
            var cmd = MedisOper.SetClipAudioProperties(audioEntity.ClipContent, audioEntity.SrcPropertiesModel, audioEntity.ChangePropertiesModel, NotifyTrackEvent);
            if (cmd != null)
            {
                response.Code = 1;
                _unreControl.Push(cmd);
            }

            return response;
        }

        #endregion 素材

        #region 视频

        /// <summary>
        /// 调色视频--基本
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetVideoBasicProperties")]
        private ResponseEntity SetVideoBasicProperties(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var basicEntity = requestEntity.Data as EditVideoBasicPropertiesEntity;
            if (basicEntity == null)
            {
                return response;
            }
            // The factory receives the current frame first, read after the pause. It is followed
            // by the clip and both property sets.
            var cmd = VideoCommandFactory.BuildEditVideoBasicPropertiesCmd(
                GetCurrentFrameIndex(),
                basicEntity.ClipContent,
                basicEntity.SrcProperties,
                basicEntity.DestProperties,
                NotifyTrackEvent);

            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        /// <summary>
        /// 调色视频--色彩
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetVideoColorProperties")]
        private ResponseEntity SetVideoColorProperties(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var basicEntity = requestEntity.Data as EditVideoColorPropertiesEntity;
            if (basicEntity == null)
            {
                return response;
            }
            // Same as the basic video route but through the colour factory method.
            var cmd = VideoCommandFactory.BuildEditVideoColorPropertiesCmd(
                GetCurrentFrameIndex(),
                basicEntity.ClipContent,
                basicEntity.SrcProperties,
                basicEntity.DestProperties,
                NotifyTrackEvent);

            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        #endregion 视频

        #region 图片

        /// <summary>
        /// 编辑画面-图片编辑-基本-主区图片
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMainImageBasicProperties")]
        private ResponseEntity SetMainImageBasicProperties(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var basicEntity = requestEntity.Data as EditImageBasicPropertiesEntity;
            if (basicEntity == null)
            {
                return response;
            }
            // Main-track and attach-track images use separate factory methods with identical
            // arguments. Nothing here checks which track the clip is on; the route chosen decides.
            var cmd = ImageCommandFactory.BuildEditMainTrackImageBasicPropertiesCmd(
                GetCurrentFrameIndex(),
                basicEntity.ClipContent,
                basicEntity.SrcProperties,
                basicEntity.DestProperties,
                NotifyTrackEvent);

            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        /// <summary>
        /// 编辑画面-图片编辑-基本-附加轨图片
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetAttachImageBasicProperties")]
        private ResponseEntity SetAttachImageBasicProperties(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var basicEntity = requestEntity.Data as EditImageBasicPropertiesEntity;
            if (basicEntity == null)
            {
                return response;
            }

            // The attach-track counterpart of SetMainImageBasicProperties, with the same null
            // check and frame handling.
            var cmd = ImageCommandFactory.BuildEditAttachTrackImageBasicPropertiesCmd(
                GetCurrentFrameIndex(),
                basicEntity.ClipContent,
                basicEntity.SrcProperties,
                basicEntity.DestProperties,
                NotifyTrackEvent);

            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        /// <summary>
        /// 图片编辑-色彩
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetImageColorProperties")]
        private ResponseEntity SetImageColorProperties(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var basicEntity = requestEntity.Data as EditImageColorPropertiesEntity;
            if (basicEntity == null)
            {
                return response;
            }
            // Image colour has a single route for both main-track and attach-track images.
            var cmd = ImageCommandFactory.BuildEditImageColorPropertiesCmd(
                GetCurrentFrameIndex(),
                basicEntity.ClipContent,
                basicEntity.SrcProperties,
                basicEntity.DestProperties,
                NotifyTrackEvent);

            if (cmd != null)
            {
                _unreControl.Push(cmd);
                response.Code = 1;
            }

            return response;
        }

        #endregion 图片

        #region 效果轨
        /// <summary>
        /// 裁剪效果轨道媒体
        /// </summary>
        /// <param name="requestEntity">ClipTrimEntity</param>
        [Route(Name = "TrimTrackEffect")]
        private ResponseEntity TrimTrackEffect(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var clipTrimEntity = requestEntity.Data as ClipTrimEntity;
            if (clipTrimEntity != null)
            {
                // ID, TrackId and both trim values go to EffectOper. Code is 1 only when a command
                // came back.
                var cmd = EffectOper.TrimTrackEffect(clipTrimEntity.ID, clipTrimEntity.TrackId, clipTrimEntity.TrimLeft, clipTrimEntity.TrimRight, NotifyTrackEvent);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                    response.Code = 1;
                }
            }

            return response;
        }

        /// <summary>
        /// 移动效果轨道媒体
        /// </summary>
        /// <param name="requestEntity">未定义</param>
        [Route(Name = "MoveTrackEffect")]
        private ResponseEntity MoveTrackEffect(RequestEntity requestEntity)
        {
            PlayerPause();
            ResponseEntity response = new ResponseEntity();
            // Code is fixed at 1. Null or mistyped Data is ignored, and only the push depends on
            // EffectOper's result.
            response.Code = 1;

            var clipMoveEntity = requestEntity.Data as ClipMoveEntity;
            if (clipMoveEntity != null)
            {
                var cmd = EffectOper.MoveTrackEffect(clipMoveEntity.ID, clipMoveEntity.TrackId, clipMoveEntity.Time, clipMoveEntity.DesTrackId, NotifyTrackEvent);
                if (cmd != null)
                {
                    _unreControl.Push(cmd);
                }
            }

            return response;
        }
        #endregion 效果轨

        #endregion 素材

        #region 主区复制粘贴
        [Route(Name = "CopyPaste")]
        private ResponseEntity CopyPaste(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity() { Code = 0 };
            var data = requestEntity.Data as List<CopyPasteContent>;
            if (data != null)
            {
                // The timeline player's frame is read directly, without a pause first. It is the
                // same player GetCurrentFrameIndex reads.
                var cmd = new CopyPasteCommand(PreviewController.GetCurrentFrameIndex(_playerId), data, NotifyTrackEvent);
                // The constructor always yields an object, so HasCommand decides. When nothing was
                // produced, nothing is pushed and Code stays 0.
                if (cmd != null && cmd.HasCommand)
                {
                    _unreControl.Push(cmd);
                    response.Code = 1;
                }
            }
            return response;
        }

        /// <summary>
        /// 获取切片粘连
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetSliceRelational")]
        private ResponseEntity GetSliceRelational(RequestEntity requestEntity)
        {
            // The value is shared through SystemTempConfig.Instance. It is neither held in this
            // controller nor recorded in undo history.
            return new ResponseEntity()
            {
                Code = 1,
                Data = SystemTempConfig.Instance.GetSliceRelational()
            };
        }

        /// <summary>
        /// 设置切片粘连
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetSliceRelational")]
        private ResponseEntity SetSliceRelational(RequestEntity requestEntity)
        {
            // Data must be a boxed bool. The value is written straight to SystemTempConfig and
            // cannot be undone through _unreControl.
            bool value = (bool)requestEntity.Data;
            SystemTempConfig.Instance.SetSliceRelational(value);
            return new ResponseEntity() { Code = 1 };
        }

        #endregion 主区复制粘贴
    }
}
