/*
 * Handles the named project requests: creating, saving, auto-saving and restoring a project,
 * timeline edits, and undo/redo. Edit handlers cast the request data to a request-specific entity
 * and pass its fields to an operation helper together with OnProjectOperChangeEvent. Any command
 * the helper returns is pushed onto the shared undo/redo control. OnProjectOperChangeEvent handles
 * a few statuses itself, such as preview seeks, total-frame updates and material selection counts,
 * and then forwards every status to the external handler that SetProjectOperEvent installs.
 * Sibling controllers (Preview, Register, Material, AspectRatio) are looked up by name on each
 * access, so any of them can be null.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Bridge.Preview;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Audio;
using SelneTro.Bridge.SingleFlow.Project.AspectRatio;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Bridge.SingleFlow.Project.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.Bridge.FlowController.SimpleTrack
{
    /// <summary>
    /// The handler methods below are private and carry Route names, so they are reached by name
    /// under this "Project" route rather than called directly.
    /// </summary>
    [Route(Name = "Project")]
    internal class ProjectMergeController : BaseController
    {
        /// <summary>
        /// Undo/redo control resolved once in the constructor and never reassigned. Every edit
        /// handler pushes commands into it, and create, save and restore call Dispose on this same
        /// instance, so later Push, Undo and Redo calls still go to it.
        /// </summary>
        IURControl _unreControl;
        /// <summary>
        /// External handler installed by SetProjectOperEvent. It stays null until then, and because
        /// it is invoked with ?., events raised before that call only get the local handling in
        /// OnProjectOperChangeEvent.
        /// </summary>
        Action<ProjectOperEntity> _onMaterialStatusChangeEvent;
        /// <summary>
        /// Opens project files and replays their operation log. It reports progress through the
        /// same OnProjectOperChangeEvent callback as the edit commands.
        /// </summary>
        RestoreProjectController _restoreProjectController;
        /// <summary>
        /// Creates, saves, auto-saves and deletes the project file and answers the new, changed and
        /// total-time queries. Its status events also go through OnProjectOperChangeEvent.
        /// </summary>
        ProjectFileController _projectFileController;
        /// <summary>
        /// Construction needs a running WPF Application, because the undo/redo control is resolved
        /// from Application.Current through GetService.
        /// </summary>
        public ProjectMergeController() 
        {
            // If the service is not registered, every handler that calls Push, Dispose or Undo on
            // this field fails, apart from the ?. calls in CanUndo, CanRedo, Undo and Redo.
            _unreControl = System.Windows.Application.Current.GetService<IURControl>();
            // Both sub-controllers get the same callback, so restore and file events reach the
            // preview and the external handler by the same path as edit commands.
            _restoreProjectController = new RestoreProjectController(OnProjectOperChangeEvent);
            _projectFileController = new ProjectFileController(OnProjectOperChangeEvent);  
        }

        /// <summary>
        /// 新建项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CreateProject")]
        ResponseEntity CreateProject(RequestEntity requestEntity)
        {
            // Code is 1 from the start and no path changes it, so the caller gets success even
            // when the register controller is missing.
            var response = new ResponseEntity() 
            {
                Code = 1
            };

            //暂停预览
            PlayerMainPause();

            //外部传入的数据
            var aspectRatio = requestEntity.Data as AspectRatioModel;
            // Missing data, or data that is not an AspectRatioModel, falls back to a default
            // model. That one instance is used both for the new project file and for the
            // SetAspectRatio event below.
            if (aspectRatio == null)
            {
                aspectRatio = new AspectRatioModel();
            }


            // The preview's main project is cleared before the new project file is created, so the
            // preview holds nothing from the previous project when the timeline events arrive.
            ClearCppProject();//先清除C#工程
            // Data carries whatever the file controller's CreateProject returns, passed through
            // unchanged.
            response.Data = _projectFileController.CreateProject(aspectRatio);
            // Dispose runs after creation and before any event for the new project is raised.
            _unreControl.Dispose();
            //先给个初始化的时间轴标尺，因为后面收到通知才接受。
            this.OnProjectOperChangeEvent(new ProjectOperEntity() { Status = ProjectOperStatus.ProjectTimeLineChange });
            //后加载比例数据
            this.OnProjectOperChangeEvent(new ProjectOperEntity() { Status = ProjectOperStatus.SetAspectRatio, AspectRatio = aspectRatio });
            
            // A new project is empty, so the preview's total frame count is set to 0 directly
            // instead of waiting for an UpdateTotalSeekFrame event.
            this.NotifyPreviewTotalFrame(0);
            //通知素材加载
            RestExtMaterial(null);

            //回接CefSharp端操作记录
            var regController = this.RegisterController;
            // Without a register controller the method returns early; only the reset of the
            // external operation record is skipped, and the project is already created.
            if (regController == null)
            {
                return response;
            }

            // Resets the operation record kept on the external side so it starts empty for the new
            // project.
            regController.ResetOperate();
            return response;
        }

        /// <summary>
        /// 是否是新创建项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "IsNewProject")]
        ResponseEntity IsNewProject(RequestEntity requestEntity)
        {
            // Pass-through: Data is the file controller's answer and Code is always 1.
            return new ResponseEntity() { Code = 1, Data = _projectFileController.IsNewProject() };
        }

        /// <summary>
        /// 项目是否变化
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "ProjectChanged")]
        ResponseEntity ProjectChanged(RequestEntity requestEntity)
        {
            // Pass-through of the file controller's changed flag, so the caller can decide whether
            // to prompt before closing or opening another project.
            return new ResponseEntity() { Code = 1, Data = _projectFileController.ProjectChanged() };
        }

        /// <summary>
        /// 设置项目已改变
        /// </summary>
        internal void SetProjectChanged()
        {
            // Lets other code mark the project dirty from outside the request routes. The ?. only
            // matters if the field is null, and the constructor always sets it.
            _projectFileController?.SetProjectChanged();
        }

        /// <summary>
        /// 保存项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SaveProject")]
        ResponseEntity SaveProject(RequestEntity requestEntity)
        {
            //暂停预览
            PlayerMainPause();

            // Code is 1 on both branches; the outcome of the save travels in Data, not in Code.
            var response = new ResponseEntity()
            {
                Code = 1
            };


            // The full media material list is collected at save time, so the saved file lists the
            // materials as they are at this moment.
            var materials = MaterialMergeController.GetAllMediaExtMaterial();
            // Data must be non-null, because its ToString() is used as the target path for both a
            // save and a save-as.
            string saveFilePath = requestEntity.Data.ToString();

            //是否被另存
            if (!requestEntity.IsSaveAs)
            {
                //保存素材列表
                response.Data = _projectFileController.SaveProject(saveFilePath, materials);
            }
            else 
            {
                // Save-as writes to the new path through a separate method of the file controller,
                // receiving the same material list.
                response.Data = _projectFileController.SaveAsProject(saveFilePath, materials);
            }
            
            
            //防止外部运载的时候操作记录积压
            _unreControl.Dispose();

            // The undo/redo control has already been disposed by this point, after the file was
            // written.
            return response;
        }

        /// <summary>
        /// 还愿项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "RestoreProject")]
        ResponseEntity RestoreProject(RequestEntity requestEntity)
        {
            //暂停预览
            PlayerMainPause();

            // Code starts at 1 and is set to 0 only on the two failure branches below.
            ResponseEntity response = new ResponseEntity()
            {
                Code = 1
            };

            // Data must be a Tuple<string, bool>. Any other type makes the as-cast yield null, and
            // reading Item1 then throws.
            var tupFile = requestEntity.Data as Tuple<string, bool>;
            // Item1 is the project file path; a null or empty path goes to the failure branch
            // without touching the undo control.
            var restoreFilePath = tupFile.Item1;
            // Item2 is passed to OpenProject as its isUnCompress argument.
            var isUnCompress = tupFile.Item2;

            // Only a non-empty path reaches the open step. For example, ("", true) returns Code 0
            // with the corrupted-file message.
            if (!string.IsNullOrEmpty(restoreFilePath))
            {
                // Dispose runs before the open attempt, so it happens even when OpenProject then
                // returns null.
                _unreControl.Dispose();

                // A null model is treated as a corrupted file; nothing on the timeline or preview
                // has been cleared at that point.
                var projectModel = _restoreProjectController.OpenProject(restoreFilePath, isUnCompress);

                if (projectModel != null)
                {
                    // The external operation record is reset only when the file opened, and it is
                    // skipped silently if no register controller exists.
                    var regController = this.RegisterController;
                    if (regController != null)
                    {
                        regController.ResetOperate();
                    }

                    //目前存的都默认 16:9 屏幕，此版本为老版本，只需取兼容数据
                    if (projectModel?.AspectRatio == null)
                    {
                        // Files saved without an aspect ratio get the default model, so the
                        // SetAspectRatio event below always carries a value.
                        projectModel.AspectRatio = new AspectRatioModel();
                    }

                    //再加载素材
                    RestExtMaterial(projectModel.MaterialModelList).Wait();

                    //加载时间轴素材
                    ClearCppProject();//先清除C#工程
                    //先给个初始化的时间轴标尺，因为后面收到通知才接受。
                    this.OnProjectOperChangeEvent(new ProjectOperEntity() { Status = ProjectOperStatus.ProjectTimeLineReStore });
                    //后加载比例数据
                    this.OnProjectOperChangeEvent(new ProjectOperEntity() { Status = ProjectOperStatus.SetAspectRatio, AspectRatio = projectModel.AspectRatio });
                    // Material is reset first and the timeline afterwards. The timeline restore
                    // status and the aspect ratio are sent before replaying, and only the first
                    // operation log entry (null if the list is empty) is replayed, together with
                    // the file's version.
                    _restoreProjectController.RestoreProject(projectModel._OperationLogs.FirstOrDefault(), projectModel.Version);
                }
                else 
                {
                    //2.1.3前的文件损坏抛异常
                    response.Code = 0;
                    // Failure after a path was given: OpenProject returned null. The message
                    // matches the empty-path branch, so the caller cannot tell the two cases
                    // apart.
                    response.Msg = "Failed to open project. The related project file configuration is corrupted.";
                }
            }
            else
            {
                //2.1.3前的文件损坏抛异常
                response.Code = 0;
                // Empty-path failure; unlike the branch above, the undo control was not disposed
                // here.
                response.Msg = "Failed to open project. The related project file configuration is corrupted.";
            }

            return response;
        }

        /// <summary>
        /// 从素材库导入素材到项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MaterialAddFromMaterial")]
        ResponseEntity MaterialAddFromMaterial(RequestEntity requestEntity)
        {
            // Code is 1 whether or not the helper produced a command.
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;

            // The add helper gets the whole batch entity, or null if Data is of another type, and
            // returns at most one command for the batch.
            var express = BatchMaterialOperController.AddMaterial(requestEntity.Data as BatchMaterialAddEntity, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            return response;
        }

        /// <summary>
        /// 素材批量从项目中删除
        /// 媒体为单位，就算是媒体下包含的多轨道片段也是一个操作
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MaterialBatchDelete")]
        ResponseEntity MaterialBatchDelete(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;

            // Data must be a MaterialBatchDeleteEntity; its five lists are passed separately
            // below.
            var deleteMedia = requestEntity.Data as MaterialBatchDeleteEntity;
            // The main player's current frame is read before deleting and handed to the delete
            // command.
            int currentFrame = (this.PreviewController?.GetPlayerMainPreviewController()).GetCurrentFrame();
            // All five kinds of item (media, text, animation, audio, transition) are removed
            // through one command, so a single Undo restores the whole batch.
            var materialBatchDelete = BatchMaterialOperController.MaterialBatchDelete(deleteMedia.Medias, deleteMedia.Texts, deleteMedia.Animations, deleteMedia.Audios, deleteMedia.Transitions, OnProjectOperChangeEvent, currentFrame);
            // Pushed without a null check, unlike most handlers here.
            _unreControl.Push(materialBatchDelete);

            return response;
        }

        /// <summary>
        /// 切换媒体倒放
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SwitchMedisReverse")]
        ResponseEntity SwitchMedisReverse(RequestEntity requestEntity)
        {
            // Code becomes 1 once a command is pushed; a clip that is gone gives none and Code 0.
            var response = new ResponseEntity() { Code = 0 };

            // The helper receives the clip content and returns the command, or null when it
            // produces none.
            var express = MedisOper.SwitchClipReverse(requestEntity.Data as AddClipContent, OnProjectOperChangeEvent);
            _unreControl.Push(express);
            if (express != null)
                response.Code = 1;
            return response;
        }

        /// <summary>
        /// 设置媒体速度
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMedisSpeedReverse")]
        ResponseEntity SetMedisSpeedReverse(RequestEntity requestEntity)
        {
            // Unlike most handlers, Code stays 0 when the helper yields no command, so the caller
            // can tell that nothing changed.
            var response = new ResponseEntity() { Code = 0 };

            // Data must be a MedisSpeedReverseEntity; speed and reverse travel together with both
            // the source and destination models.
            var _medisSpeed = requestEntity.Data as MedisSpeedReverseEntity;
            var express = MedisOper.SetMedisSpeedReverse(_medisSpeed.ClipContent, _medisSpeed.SrcModel, _medisSpeed.DestModel, _medisSpeed.Speed, _medisSpeed.Reverse, OnProjectOperChangeEvent);
            if (express != null)
            {
                _unreControl.Push(express);
                response.Code = 1;
            }
            return response;
        }

        /// <summary>
        /// 图片视频的快捷调节
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMediaPicBscEffect")]
        ResponseEntity SetMediaPicBscEffect(RequestEntity requestEntity)
        {
            // Code is forced to 1 below even when no command was produced.
            var resp = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MedisBscEffectEntity;
            // The command receives both the source and the changed property models for the clip.
            var express = MedisOper.SetMediaPicBscEffect(_param.ClipContent, _param.SrcPropertiesModel, _param.ChangePropertiesModel, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            resp.Code = 1;
            return resp;
        }
        /// <summary>
        /// 图片视频的快捷调节
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMediaPicRotation")]
        ResponseEntity SetMediaPicRotation(RequestEntity requestEntity)
        {
            // Same shape as SetMediaPicBscEffect, but the result is pushed without a null check.
            var resp = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MediaPicRotationEntity;
            var express = MedisOper.SetMediaPicRotation(_param.ClipContent, _param.SrcPropertiesModel, _param.ChangePropertiesModel, OnProjectOperChangeEvent);
            _unreControl.Push(express);

            resp.Code = 1;
            return resp;
        }
        /// <summary>
        /// 设置音频音效设置
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMedisBscAudio")]
        ResponseEntity SetMedisBscAudio(RequestEntity requestEntity)
        {
            // Audio settings of a media clip, given as source and changed property models; the
            // result is pushed without a null check and Code is then 1.
            var resp = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MedisBscAudioEntity;
            var express = MedisOper.SetMedisBscAudio(_param.ClipContent, _param.SrcPropertiesModel, _param.ChangePropertiesModel, OnProjectOperChangeEvent);
            _unreControl.Push(express);

            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 媒体裁剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TrimMedia")]
        ResponseEntity TrimMedia(RequestEntity requestEntity)
        {
            // Code ends at 1 regardless of the helper's result.
            var resp = new ResponseEntity() { Code = 0 };

            var _trimMedia = requestEntity.Data as MedisTrimEntity;
            // TrimLeft and TrimRight are passed as given; the helper decides what an unchanged
            // edge means.
            var express = MedisOper.TrimMedia(_trimMedia.ClipContent, _trimMedia.TrimLeft, _trimMedia.TrimRight, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 全部修剪下当前媒体用户裁剪到的区域
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MediaFullTrim")]
        ResponseEntity MediaFullTrim(RequestEntity requestEntity)
        {
            // Trims the clip to the In and Out points carried in the request; a null result is
            // simply not pushed.
            var resp = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MediaFullTrimEntity;
            var express = MedisOper.MediaFullTrim(_param.ClipContent, _param.In, _param.Out, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            resp.Code = 1;
            return resp;
        }


        /// <summary>
        /// 素材的静音设置
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetMedisMute")]
        ResponseEntity SetMedisMute(RequestEntity requestEntity)
        {
            // The mute flag is forwarded as-is and the result is pushed without a null check.
            var resp = new ResponseEntity() { Code = 0 };

            var _medisMute = requestEntity.Data as MedisMuteEntity;
            var express = MedisOper.SetMedisMute(_medisMute.ClipContent, _medisMute.Mute, OnProjectOperChangeEvent);
            _unreControl.Push(express);
            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 媒体裁剪裁剪修改
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MedisCropEdit")]
        ResponseEntity MedisCropEdit(RequestEntity requestEntity)
        {
            // Crop edit: the command receives both the source and the destination edit properties.
            var response = new ResponseEntity() { Code = 0 };

            var _InpropertiesModel = requestEntity.Data as MedisCropEditEntity;
            var express = MedisOper.MedisCropEdit(_InpropertiesModel.ClipContent, _InpropertiesModel.SrcEditProperties, _InpropertiesModel.DesEditProperties, OnProjectOperChangeEvent);
            _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 媒体裁剪的删除
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MedisCropDelete")]
        ResponseEntity MedisCropDelete(RequestEntity requestEntity)
        {
            // Data must be an AddClipContent; the crop of that clip is removed by the returned
            // command.
            var response = new ResponseEntity() { Code = 0 };

            var contentBase = requestEntity.Data as AddClipContent;
            var express = MedisOper.MedisCropDelete(contentBase, OnProjectOperChangeEvent);
            _unreControl.Push(express);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// Splits one clip at every time in SplitTimes through a single command, so one Undo
        /// reverts all the cuts; the result is pushed without a null check and Code is 1.
        /// </summary>
        [Route(Name = "MediaFullSplit")]
        ResponseEntity MediaFullSplit(RequestEntity requestEntity)
        {
            var resp = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MediaFullSplitEntity;
            var express = MedisOper.MediaFullSplit(_param.ClipContent, _param.SplitTimes, OnProjectOperChangeEvent);
            _unreControl.Push(express);

            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 批量全部分割
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "BatchSplit")]
        ResponseEntity BatchSplit(RequestEntity requestEntity)
        {
            // Code ends at 1 because the command below is always constructed.
            var resp = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as BatchSplitEntity;
            // The command is built directly instead of through an operation helper. It splits
            // media, audio, text and animation items at one SplitTime and is never null.
            var express = new BatchSplitCommand(_param.Medias, _param.Audios, _param.Texts, _param.Animations, _param.SplitTime, OnProjectOperChangeEvent);
            _unreControl.Push(express);

            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 动画修剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AnimationTrim")]
        ResponseEntity AnimationTrim(RequestEntity requestEntity)
        {
            // Animation and text trims share AnimationTextTrimEntity; only the helper differs
            // (AnimationOper here, TextOper in TextTrim).
            var response = new ResponseEntity() { Code = 0 };

            var _animationTrim = requestEntity.Data as AnimationTextTrimEntity;
            // LeftChanged and RightChanged are passed through unchanged to the animation helper.
            var express = AnimationOper.AnimationTrim(_animationTrim.ClipContent, _animationTrim.LeftChanged, _animationTrim.RightChanged, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 动画移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AnimationMove")]
        ResponseEntity AnimationMove(RequestEntity requestEntity)
        {
            // Moves an animation clip to DestTime on track DesTrackId; both come straight from the
            // request.
            var response = new ResponseEntity() { Code = 0 };

            var _animationMove = requestEntity.Data as AnimationTextMoveEntity;
            // A null command means the helper produced no move, and nothing is pushed.
            var express = AnimationOper.AnimationMove(_animationMove.ClipContent, _animationMove.DestTime, _animationMove.DesTrackId, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 文本修剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TextTrim")]
        ResponseEntity TextTrim(RequestEntity requestEntity)
        {
            // Same entity and flow as AnimationTrim, routed to the text helper.
            var response = new ResponseEntity() { Code = 0 };

            var _animationTrim = requestEntity.Data as AnimationTextTrimEntity;
            // The variable name is shared with AnimationTrim; the clip here is a text clip.
            var express = TextOper.TextTrim(_animationTrim.ClipContent, _animationTrim.LeftChanged, _animationTrim.RightChanged, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 文本移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TextMove")]
        ResponseEntity TextMove(RequestEntity requestEntity)
        {
            // Text move takes the same AnimationTextMoveEntity fields as AnimationMove.
            var response = new ResponseEntity() { Code = 0 };

            var _animationMove = requestEntity.Data as AnimationTextMoveEntity;
            var express = TextOper.TextMove(_animationMove.ClipContent, _animationMove.DestTime, _animationMove.DesTrackId, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 音频修剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AudioTrim")]
        ResponseEntity AudioTrim(RequestEntity requestEntity)
        {
            // Audio trims use AudioClipContent rather than ClipContent.
            var response = new ResponseEntity() { Code = 0 };

            var _audioTrim = requestEntity.Data as AudioTrimEntity;
            // The fourth argument is fixed to false on this route.
            var express = AudioOper.AudioTrim(_audioTrim.AudioClipContent, _audioTrim.LeftChanged, _audioTrim.RightChanged, false, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 按固定规律重新排序一个媒体片段
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MediaMove")]
        ResponseEntity MediaMove(RequestEntity requestEntity)
        {
            // Reorders a media clip to position ToIndex rather than to a time; the helper works
            // out the rest of the order.
            var response = new ResponseEntity() { Code = 0 };

            var _mediaMove = requestEntity.Data as MediaMoveEntity;
            // A null command means no move took place, and Code is still 1.
            var express = MedisOper.MediaMove(_mediaMove.ClipContent, _mediaMove.ToIndex, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 过滤转场媒体
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TransitionMove")]
        ResponseEntity TransitionMove(RequestEntity requestEntity)
        {
            // Transitions are reordered by index like media clips, using TransitionContent.
            var response = new ResponseEntity() { Code = 0 };

            var _transitionMove = requestEntity.Data as TransitionMoveEntity;
            var express = MedisOper.TransitionMove(_transitionMove.TransitionContent, _transitionMove.ToIndex, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }
        /// <summary>
        /// 音频移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AudioMove")]
        ResponseEntity AudioMove(RequestEntity requestEntity)
        {
            // Audio moves by a new BeginTime instead of an index.
            var response = new ResponseEntity() { Code = 0 };

            var _audioMove = requestEntity.Data as AudioMoveEntity;
            var express = AudioOper.AudioMove(_audioMove.AudioClipContent, _audioMove.BeginTime, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 转场全应用
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TransitionApplyAll")]
        ResponseEntity TransitionApplyAll(RequestEntity requestEntity)
        {
            // Applies one transition material to every clip in Medias through a single command, so
            // one Undo reverts them all.
            var response = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as TransitionApplyAllEntity;
            var express = MedisOper.TransitionApplyAll(_param.Material, _param.Medias, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 媒体效果全应用
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MediaEffectApplyAll")]
        ResponseEntity MediaEffectApplyAll(RequestEntity requestEntity)
        {
            // Same all-clips pattern as TransitionApplyAll, for a media effect material.
            var response = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MediaEffectApplyAllEntity;
            var express = MedisOper.MediaEffectApplyAll(_param.Material, _param.Medias, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 媒体效果删除
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MedisEffectDelete")]
        ResponseEntity MedisEffectDelete(RequestEntity requestEntity)
        {
            // Removes the effect from one clip; a null command is not pushed.
            var response = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MedisEffectDeleteEntity;
            var express = MedisOper.MedisEffectDelete(_param.ClipContent, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 媒体动画删除
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "MedisMotionDelete")]
        ResponseEntity MedisMotionDelete(RequestEntity requestEntity)
        {
            // Removes the motion from one clip, with the same null handling as MedisEffectDelete.
            var response = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as MedisMotionDeleteEntity;
            var express = MedisOper.MedisMotionDelete(_param.ClipContent, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 动画特效
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AnimationEdit")]
        ResponseEntity AnimationEdit(RequestEntity requestEntity)
        {
            // Edit commands get both the source and the destination property sets; the same
            // pattern repeats in TextEdit, TransitionEdit and AudioEdit.
            var response = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as AnimationEditEntity;
            var express = AnimationOper.AnimationEdit(_param.ClipContent, _param.SrcEditProperties, _param.DesEditProperties, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 文本素材
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TextEdit")]
        ResponseEntity TextEdit(RequestEntity requestEntity)
        {
            // Text properties are edited through TextOper with source and destination sets.
            var response = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as TextEditEntity;
            var express = TextOper.TextEdit(_param.ClipContent, _param.SrcEditProperties, _param.DesEditProperties, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 过滤转场
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "TransitionEdit")]
        ResponseEntity TransitionEdit(RequestEntity requestEntity)
        {
            // Transition properties are edited through MedisOper rather than a separate transition
            // helper.
            var response = new ResponseEntity() { Code = 0 };

            var _param = requestEntity.Data as TransitionEditEntity;
            var express = MedisOper.TransitionEdit(_param.ClipContent, _param.SrcEditProperties, _param.DesEditProperties, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 编辑音频属性
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AudioEdit")]
        ResponseEntity AudioEdit(RequestEntity requestEntity)
        {
            // Audio properties are edited through AudioOper with source and destination sets.
            var response = new ResponseEntity() { Code = 0 };

            var param = requestEntity.Data as AudioEditEntity;
            var express = AudioOper.AudioEdit(param.ClipContent, param.SrcEditProperties, param.DesEditProperties, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 音频速度倒放
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetAudioSpeedReverse")]
        ResponseEntity SetAudioSpeedReverse(RequestEntity requestEntity)
        {
            // Audio speed and reverse are set together; unlike SetMedisSpeedReverse, Code becomes
            // 1 even without a command.
            var response = new ResponseEntity() { Code = 0 };

            var param = requestEntity.Data as AudioSpeedReverseEntity;
            var express = AudioOper.SetAudioSpeedReverse(param.ClipContent, param.Speed, param.Reverse, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 添加空白轨道
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AddEmptyTrack")]
        ResponseEntity AddEmptyTrack(RequestEntity requestEntity)
        {
            // Takes no request data; the helper decides where the empty track goes.
            var response = new ResponseEntity() { Code = 0 };

            var commandBase = TrackOper.AddEmptyTrack(OnProjectOperChangeEvent);

            if (commandBase != null)
                _unreControl.Push(commandBase);

            response.Code = 1;
            return response;
        }

        /// <summary>
        /// 删除空白轨道
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "DeleteEmptyTrack")]
        ResponseEntity DeleteEmptyTrack(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity()
            {
                Code = 0
            };

            // The helper's result is pushed as a command when it is not null.
            var tuple = TrackOper.DeleteEmptyTrack(OnProjectOperChangeEvent);
            if (tuple != null)
                _unreControl.Push(tuple);

            response.Code = 1;
            return response;
        }



        /// <summary>
        /// 能否撤销
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CanUndo")]
        ResponseEntity CanUndo(RequestEntity requestEntity)
        {
            // Data is a nullable bool because of ?.; it is null only if the undo/redo control is
            // missing.
            return new ResponseEntity() { Code = 1, Data = _unreControl?.CanUndo() };
        }

        /// <summary>
        /// 是否能重做
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CanRedo")]
        ResponseEntity CanRedo(RequestEntity requestEntity)
        {
            // Same shape as CanUndo, for redo.
            return new ResponseEntity() { Code = 1, Data = _unreControl?.CanRedo() };
        }

        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "Undo")]
        ResponseEntity Undo(RequestEntity requestEntity)
        {
            // Code is 1 whether or not there was anything to undo; callers check CanUndo first.
            var response = new ResponseEntity() { Code = 1 };

            _unreControl?.Undo();

            return response;
        }

        /// <summary>
        /// 重做
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "Redo")]
        ResponseEntity Redo(RequestEntity requestEntity)
        {
            // Same as Undo: Code 1 regardless of redo availability.
            var response = new ResponseEntity() { Code = 1 };

            _unreControl?.Redo();

            return response;
        }

        /// <summary>
        /// 删除原项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "DeleteProjectFile")]
        ResponseEntity DeleteProjectFile(RequestEntity requestEntity)
        {
            var response = new ResponseEntity();
            response.Code = 1;
            // No pause and no undo change; only the file controller acts.
            _projectFileController.DeleteProjectFile();
            return response;
        }

        /// <summary>
        /// 设置项目比例
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetAspectRatio")]
        ResponseEntity SetAspectRatio(RequestEntity requestEntity)
        {
            var response = new ResponseEntity();
            response.Code = 1;

            // Data may be null if it is not an AspectRatioModel, and it is passed to the helper
            // as-is. Code is 1 either way.
            var express = AspectRatioOper.SetAspectRatio(requestEntity.Data as AspectRatioModel, OnProjectOperChangeEvent);
            if (express != null)
                _unreControl.Push(express);
            return response;
        }

        /// <summary>
        /// 获取C#端总时长
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "GetProjectTotalTime")]
        ResponseEntity GetProjectTotalTime(RequestEntity requestEntity)
        {
            // Pass-through of the file controller's total time, with Code always 1.
            return new ResponseEntity() { Code = 1, Data = _projectFileController.GetProjectTotalTime() };
        }

        /// <summary>
        /// 自动保存程序
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "AutoSaveProject")]
        ResponseEntity AutoSaveProject(RequestEntity requestEntity)
        {
            // Unlike SaveProject, the auto-save neither pauses the preview nor touches the
            // undo/redo control.
            ResponseEntity response = new ResponseEntity() { Code = 1 };
            // The same full material list as a manual save is gathered each time.
            var materials = MaterialMergeController.GetAllMediaExtMaterial();
            response.Data = _projectFileController.AutoSaveProject(materials);
            return response;
        }

        /// <summary>
        /// 设置外部Cef操作事件
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "SetProjectOperEvent")]
        ResponseEntity SetProjectOperEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;

            // Data must be a ProjectOperEventEntity. Each call replaces the previous handler, and
            // a null OnProjectOperEvent turns forwarding off.
            var controller = requestEntity.Data as ProjectOperEventEntity;
            _onMaterialStatusChangeEvent = controller.OnProjectOperEvent;

            return response;
        }

        /// <summary>
        /// The single callback given to every helper, command and sub-controller. A status is first
        /// handled locally and then, whatever its kind, forwarded to the external handler, so local
        /// preview updates happen before the external side sees the event.
        /// </summary>
        void OnProjectOperChangeEvent(ProjectOperEntity projectOper)
        {
            // Only four statuses get local handling; SetAspectRatio and all unlisted statuses go
            // straight to the forward step below.
            switch (projectOper.Status)
            {
                case ProjectOperStatus.MaterialSelectCounter:
                    this.NotifyMaterialSelectCounter(projectOper);
                    break;
                case ProjectOperStatus.AfterRestoreProject:
                    this.OnAfterRestoreProjectEvent(projectOper);
                    break;
                case ProjectOperStatus.UpdateSeekFrame:
                    this.OnUpdateSeekFrameEvent(projectOper);
                    break;
                case ProjectOperStatus.UpdateTotalSeekFrame:
                    OnUpdateTotalSeekFrameEvent(projectOper);
                    break;
                case ProjectOperStatus.SetAspectRatio:
                    break;
            }

            // Forwarding happens for every status, including those with a local case.
            _onMaterialStatusChangeEvent?.Invoke(projectOper);
        }

        /// <summary>
        /// SeekTime is used as the frame to seek to, and ForcRefresh is passed on.
        /// </summary>
        void OnUpdateSeekFrameEvent(ProjectOperEntity medisStatus)
        {
            this.PreviewSeekFrame(medisStatus.SeekTime, medisStatus.ForcRefresh);
        }


        /// <summary>
        /// For UpdateTotalSeekFrame the entity's SeekTime holds the new total frame count, not a
        /// seek position.
        /// </summary>
        void OnUpdateTotalSeekFrameEvent(ProjectOperEntity medisStatus)
        {
            this.NotifyPreviewTotalFrame(medisStatus.SeekTime);
        }

        /// <summary>
        /// After a restore the total frame count is reset to 0, whatever the entity carries.
        /// </summary>
        void OnAfterRestoreProjectEvent(ProjectOperEntity medisStatus)
        {
            this.NotifyPreviewTotalFrame(0);
        }

        /// <summary>
        /// Unlike PreviewSeekFrame, this has no null guard, so a missing preview controller throws
        /// here.
        /// </summary>
        void NotifyPreviewTotalFrame(int seekFrame)
        {
            this.PreviewController.UpdateMainPreviewTotalFrame(seekFrame);
        }

        /// <summary>
        /// The material comes from ClipContent when that is set, otherwise from the raw model of
        /// the audio clip's data, and nothing is sent when neither gives one.
        /// </summary>
        void NotifyMaterialSelectCounter(ProjectOperEntity projectOper)
        {
            MaterialModel medis = null;
            if (projectOper.ClipContent != null)
            {
                medis = projectOper.ClipContent.RawModel;
            }
            else if (projectOper.AudioClipContent != null) 
            {
                medis = projectOper.AudioClipContent.ClipData.RawModel;
            }

            if (medis == null)
            {
                return;
            }

            // Tag must hold a boxed bool, for example Tag = true for a selection. Any other value
            // makes the cast throw.
            this.MaterialMergeController?.NotifyMaterialSelectCounter(medis, (bool)projectOper.Tag);
        }

        /// <summary>
        /// RestoreProject blocks on this with Wait(), so materials are loaded before the timeline
        /// is restored. CreateProject does not wait, so its response can return before the reset
        /// finishes.
        /// </summary>
        async Task RestExtMaterial(List<MaterialModel> materials)
        {
            await this.MaterialMergeController?.RestExtMaterial(materials);
        }

        /// <summary>
        /// forcRefresh defaults to false; seeks from events pass the entity's ForcRefresh.
        /// </summary>
        void PreviewSeekFrame(int seekFrame, bool forcRefresh = false)
        {
            this.PreviewController?.SeekFrame(seekFrame, forcRefresh);
        }

        /// <summary>
        /// Does nothing if no "Preview" controller is registered; this is the same lookup the
        /// PreviewController property performs.
        /// </summary>
        void ClearCppProject()
        {
            (this.GetController("Preview") as PreviewMergeController)?.ClearMainProject();
        }

        /// <summary>
        /// Runs the add-track command at once through Execute and AfterExecuteCmd without pushing
        /// it, so this change is not on the undo stack.
        /// </summary>
        void AddTextAnimationTrack()
        {
            var express = TrackOper.AddEmptyTrack(OnProjectOperChangeEvent);
            express.Execute();
            express.AfterExecuteCmd();
        }

        /// <summary>
        /// Pausing is skipped quietly when either the preview controller or its main player is
        /// missing.
        /// </summary>
        void PlayerMainPause()
        {
            var previewController = this.PreviewController?.GetPlayerMainPreviewController();
            if (previewController == null)
                return;

            previewController.Pause();
        }

        /// <summary>
        /// Splits timeline items into video clips, title/subtitle clips and audio clips, skipping
        /// nulls, other types and content of the wrong type, and sends them in one selection event.
        /// An empty list still sends an empty selection.
        /// </summary>
        internal void SelectedPreview(List<ITimeLineItem> lineItems, bool updateSelectionEdit = false)
        {
            SelectionEneity able = new SelectionEneity() { UpdateSelectionEdit = updateSelectionEdit };

            foreach (var timeLineItem in lineItems)
            {
                if (timeLineItem == null)
                {
                    continue;
                }

                // Video items go to AddClips; title and subtitle items use the same AddClipContent
                // type but land in TextAnimationClips.
                if (timeLineItem.TimeLineItemType == TimeLineItemType.Video)
                {
                    var controller = timeLineItem.ContentData as AddClipContent;
                    if (controller != null)
                    {
                        able.AddClips.Add(controller);
                    }
                }
                else if (timeLineItem.TimeLineItemType == TimeLineItemType.Title || timeLineItem.TimeLineItemType == TimeLineItemType.Subtitle)
                {
                    var controller = timeLineItem.ContentData as AddClipContent;
                    if (controller != null)
                    {
                        able.TextAnimationClips.Add(controller);
                    }
                }
                else if (timeLineItem.TimeLineItemType == TimeLineItemType.Audio)
                {
                    var controller = timeLineItem.ContentData as AudioClipContent;
                    if (controller != null)
                    {
                        able.AudioClips.Add(controller);
                    }
                }
            }

            // The selection goes only to the external handler, bypassing OnProjectOperChangeEvent,
            // so no local status handling runs for it.
            this._onMaterialStatusChangeEvent?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.ProjectResSelect,
                Selection = able,
            });
        }

        /// <summary>
        /// 注册UR操作日志适配层
        /// </summary>
        RegisterMergeController RegisterController
        {
            // Looked up by name on every access and not cached; null if "Register" is missing or
            // of another type.
            get
            {
                return this.GetController("Register") as RegisterMergeController;
            }
        }

        PreviewMergeController PreviewController
        {
            // Lookup under "Preview" on each access; callers guard against null with ?. except
            // NotifyPreviewTotalFrame.
            get
            {
                return this.GetController("Preview") as PreviewMergeController;
            }
        }

        RatioMergeController RatioMergeController
        {
            // Lookup under "AspectRatio" on each access, returning null when absent.
            get
            {
                return this.GetController("AspectRatio") as RatioMergeController;
            }
        }

        MaterialMergeController MaterialMergeController
        {
            // Lookup under "Material" on each access. Save, auto-save and material reset go
            // through the MaterialMergeController type or this instance.
            get
            {
                return this.GetController("Material") as MaterialMergeController;
            }
        }
    }
}
