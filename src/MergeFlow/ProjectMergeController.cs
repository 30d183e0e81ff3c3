/*
 * Serves as the project-level request handler: each named request in the API table maps to a
 * private method that takes a RequestEntity and returns a ResponseEntity. Most edit handlers read
 * a typed payload from Data, ask an operation helper such as MedisOper, TextOper, AudioOper or
 * TrackOper to build a command, and push that command onto the shared undo/redo control. Create,
 * save and restore work through the project file and restore controllers, pause main preview
 * playback and dispose the undo/redo control. Every status change raised by those commands and
 * controllers enters OnProjectOperChangeEvent. That method updates the preview or material
 * counters for four statuses and then forwards each event to the single callback set through
 * SetProjectOperEvent. Sibling controllers for preview, registration and material are looked up
 * through GetController each time they are used.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Preview;
using SelneTro.Bridge.SingleFlow.Project;
using SelneTro.DependencyInjection;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.RatioModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Audio;
using SelneTro.Bridge.SingleFlow.Project.AspectRatio;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.Media.Filters;
using SelneTro.Bridge.SingleFlow.Project.Media.Effects;
using SelneTro.Bridge.SingleFlow.Project.Track;
using SelneTro.Models.JsonModels;
using Media = SelneTro.Bridge.SingleFlow.Project.Media;

namespace SelneTro.Bridge.MergeFlow
{
    /// <summary>
    /// 合并的项目流程的控制器
    /// </summary>
    class ProjectMergeController : BaseMergeController
    {
        /// <summary>
        /// 撤销重做命令执行
        /// </summary>
        private IURControl _unreControl;

        /// <summary>
        /// 素材状态改变事件
        /// </summary>
        private Action<ProjectOperEntity> _onMaterialStatusChangeEvent;

        /// <summary>
        /// 还原项目控制器
        /// </summary>
        private SingleFlow.Project.RestoreProjectController _restoreProjectController;

        /// <summary>
        /// 项目文件控制器
        /// </summary>
        private SingleFlow.Project.ProjectFileController _projectFileController;
        /// <summary>
        /// .ctor
        /// </summary>
        public ProjectMergeController() : base()
        {
            // The undo/redo control is resolved once from the application services here. Every
            // edit handler pushes onto this one instance, and CreateProject, SaveProject and
            // RestoreProject dispose it.
            _unreControl = ApplicationServiceExtensions.GetService<IURControl>(Application.Current);
            // Both file-level controllers get OnProjectOperChangeEvent as their callback. Statuses
            // they raise therefore go through the same local handling and forwarding as the
            // statuses raised by undoable commands.
            _restoreProjectController = new SingleFlow.Project.RestoreProjectController(OnProjectOperChangeEvent);
            _projectFileController = new ProjectFileController(OnProjectOperChangeEvent);
        }

        #region Override
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void InitApi()
        {            
            // Each key is a request name and each value is the handler invoked for it. The handler
            // methods are private, so this table is the only way outside code reaches them.
            _dicApi["CreateProject"] = CreateProject;
            _dicApi["IsNewProject"] = IsNewProject;
            _dicApi["ProjectChanged"] = ProjectChanged;
            _dicApi["SaveProject"] = SaveProject;
            _dicApi["RestoreProject"] = RestoreProject;
            _dicApi["MaterialAddFromMaterial"] = MaterialAddFromMaterial;
            _dicApi["BatchPasteClips"] = BatchPasteClips;
            _dicApi["MaterialBatchDelete"] = MaterialBatchDelete;
            _dicApi["SetProjectOperEvent"] = SetProjectOperEvent;
            _dicApi["SwitchMedisReverse"] = SwitchMedisReverse;
            _dicApi["SetMedisSpeedReverse"] = SetMedisSpeedReverse;
            _dicApi["SetMediaPicBscEffect"] = SetMediaPicBscEffect;
            _dicApi["SetMediaPicRotation"] = SetMediaPicRotation;
            _dicApi["SetMedisBscAudio"] = SetMedisBscAudio;
            _dicApi["TrimMedia"] = TrimMedia;
            _dicApi["MediaFullTrim"] = MediaFullTrim;
            _dicApi["SetMedisMute"] = SetMedisMute;
            _dicApi["MedisCropEdit"] = MedisCropEdit;
            _dicApi["MedisCropDelete"] = MedisCropDelete;
            _dicApi["MediaFullSplit"] = MediaFullSplit;
            _dicApi["BatchSplit"] = BatchSplit;
            _dicApi["AnimationTrim"] = AnimationTrim;
            _dicApi["AnimationMove"] = AnimationMove;
            _dicApi["TextTrim"] = TextTrim;
            _dicApi["TextMove"] = TextMove;
            _dicApi["AudioTrim"] = AudioTrim;
            _dicApi["MediaMove"] = MediaMove;
            _dicApi["TransitionMove"] = TransitionMove;
            _dicApi["AudioMove"] = AudioMove;
            _dicApi["TransitionApplyAll"] = TransitionApplyAll;
            _dicApi["MediaEffectApplyAll"] = MediaEffectApplyAll;
            _dicApi["MedisEffectDelete"] = MedisEffectDelete;
            _dicApi["MedisVisualEffectDelete"] = MedisVisualEffectDelete;
            _dicApi["MedisMotionDelete"] = MedisMotionDelete;
            _dicApi["AnimationEdit"] = AnimationEdit;
            _dicApi["TextEdit"] = TextEdit;
            _dicApi["TransitionEdit"] = TransitionEdit;
            _dicApi["AudioEdit"] = AudioEdit;
            _dicApi["SetAudioSpeedReverse"] = SetAudioSpeedReverse;
            _dicApi["AddEmptyTrack"] = AddEmptyTrack;
            _dicApi["DeleteEmptyTrack"] = DeleteEmptyTrack;
            // The four undo/redo entries act on the same _unreControl that every edit handler
            // below pushes its command onto.
            _dicApi["CanUndo"] = CanUndo;
            _dicApi["CanRedo"] = CanRedo;
            _dicApi["Undo"] = Undo;
            _dicApi["Redo"] = Redo;
            _dicApi["DeleteProjectFile"] = DeleteProjectFile;
            _dicApi["SetAspectRatio"] = SetAspectRatio;
            _dicApi["GetProjectTotalTime"] = GetProjectTotalTime;
            _dicApi["AutoSaveProject"] = AutoSaveProject;
            _dicApi["CanSpeed"] = CanSpeed;
        }

        #endregion

        /// <summary>
        /// 是否可以设置视频速度
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private ResponseEntity CanSpeed(RequestEntity entity)
        {
            // The response starts as Fail, but both return paths below overwrite Code with
            // Success. The answer is therefore carried only in Data.
            var rps = new ResponseEntity() {Code = CodeDef.Fail};
            // The type pattern does not match a null Data or any other type. Either case answers
            // Success with Data false instead of reporting an error.
            if (!(entity.Data is CanSpeedEntity data))
            {
                rps.Code = CodeDef.Success;
                rps.Data = false;
                return rps;
            }

            rps.Code = CodeDef.Success;
            // The actual decision comes from Unitity.CheckMediaCanSetSpeed, which is given the
            // clip content and the requested speed from the payload.
            rps.Data = data != null && Unitity.CheckMediaCanSetSpeed(data.ClipContent, data.Speed);

            return rps;
        }

        #region 创建项目
        /// <summary>
        /// 创建项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity CreateProject(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity
            {
                Code = CodeDef.Success
            };
            // Main preview playback is paused first, because the steps below replace the project,
            // clear the native preview project and reset the timeline.
            PlayerMainPause();
            // A null payload, or one that is not an AspectRatioModel, falls back to a default
            // AspectRatioModel. This means both the file controller and the AfterChangeAspectRatio
            // event below always receive a ratio.
            var aspectRatio = requestEntity.Data as AspectRatioModel;
            if (aspectRatio == null)
            {
                aspectRatio = new AspectRatioModel();
            }
            // Whatever the file controller's CreateProject returns is passed back as Data. Code
            // stays Success no matter what that value is.
            var createProjectRelust = _projectFileController.CreateProject(aspectRatio);
            result.Data = createProjectRelust;
            // The preview controller's main project is cleared after the new project has been
            // created through the file controller.
            ClearCppProject();

            // The undo/redo control is disposed on every project switch, here and in
            // RestoreProject, and after a save. Commands recorded for the previous project are not
            // carried into the new one.
            _unreControl.Dispose();           

            // Two events are raised in this order: AfterCreateProject, then AfterChangeAspectRatio
            // with the ratio chosen above. OnProjectOperChangeEvent has no local case for either
            // one, so both are only forwarded to the registered callback.
            OnProjectOperChangeEvent(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterCreateProject
            });

            OnProjectOperChangeEvent(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterChangeAspectRatio,
                AspectRatio = aspectRatio
            });

            // The new project starts empty, so the main preview's total frame count is set to 0.
            NotifyPreviewTotalFrame(0);

            // Null is passed as the material list. The returned Task is not awaited here, while
            // RestoreProject blocks on the same call with the project's material list.
            RestExtMaterial(null);

            // The registration controller's operation state is reset only if that controller can
            // be found.
            RegisterController?.ResetOperate();
            return result;
        }
        #endregion

        #region 检查项目
        /// <summary>
        /// 检查项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity IsNewProject(RequestEntity requestEntity)
        {
            // The file controller's IsNewProject answer is returned as Data, and Code is always
            // Success.
            return new ResponseEntity
            {
                Code = CodeDef.Success,
                Data = _projectFileController.IsNewProject(),
            };
        }
        #endregion

        #region 项目是否已改变
        /// <summary>
        /// 项目是否已改变
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity ProjectChanged(RequestEntity requestEntity)
        {
            // The file controller's change flag is returned as Data. SetProjectChanged below sets
            // the same flag from code outside the request table.
            return new ResponseEntity
            {
                Code = CodeDef.Success,
                Data = _projectFileController.ProjectChanged(),
            };
        }

        /// <summary>
        /// 设置为项目已改变
        /// </summary>
        internal void SetProjectChanged()
        {
            // Marks the project as changed through the file controller. The null-conditional call
            // skips the work if the field holds no controller.
            _projectFileController?.SetProjectChanged(); 
        }
        #endregion

        #region 保存项目
        /// <summary>
        /// 保存项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SaveProject(RequestEntity requestEntity)
        {
            // Playback is paused before the project state is read and written out.
            PlayerMainPause();
            ResponseEntity result = new ResponseEntity
            {
                Code = CodeDef.Success
            };
            // The extended material data is gathered from the material controller at save time, so
            // it is written together with the project.
            var extMaterials = MaterialMergeController.GetAllMediaExtMaterial();
            // Data carries the target file path as text. The IsSaveAs flag on the request decides
            // whether SaveAsProject or SaveProject receives it, and that call's result becomes
            // Data.
            var projectFilePath = requestEntity.Data.ToString();
            if (!requestEntity.IsSaveAs)
                result.Data = _projectFileController.SaveProject(projectFilePath, extMaterials);
            else
                result.Data = _projectFileController.SaveAsProject(projectFilePath, extMaterials);

            // The undo/redo control is disposed after either save path, just as it is when a
            // project is created or restored.
            _unreControl.Dispose();


            return result;
        }
        #endregion

        #region 还原项目
        /// <summary>
        /// 还原项目
        /// </summary>
        private ResponseEntity RestoreProject(RequestEntity requestEntity)
        {
            PlayerMainPause();
            ResponseEntity result = new ResponseEntity
            {
                Code = CodeDef.Success
            };
            // The payload is a Tuple of the project path and a flag marking an import. Both are
            // passed unchanged to OpenProject.
            var arg = requestEntity.Data as Tuple<string, bool>;
            var path = arg.Item1;
            var isImportProject = arg.Item2;
            // A null or empty path skips all restore work and reports the same failure text as a
            // project that cannot be opened.
            if (!string.IsNullOrEmpty(path))
            {
                //释放之前的数据内存
                _unreControl.Dispose();
                // A null result means the project could not be opened. The method then returns
                // Fail after the undo/redo control has already been disposed, but before the
                // registration reset, material reset, preview clear and timeline events below.
                var playerProject = _restoreProjectController.OpenProject(path, isImportProject);
                if (playerProject == null)
                {
                    result.Code = CodeDef.Fail;
                    result.Msg = "Failed to open project. The related project file configuration is corrupted.";
                    return result;
                }

                // The registration state is reset only after the project has opened successfully.
                RegisterController?.ResetOperate();

                // A project without a stored aspect ratio gets a default one, so the
                // AfterChangeAspectRatio event below always carries a ratio.
                if (playerProject.AspectRatio == null)
                {
                    playerProject.AspectRatio = new AspectRatioModel();
                }
                // Wait blocks this request until the material controller finishes resetting its
                // extended material data from the project's material list. That happens before the
                // preview is cleared and the timeline is rebuilt.
                RestExtMaterial(playerProject.MaterialModelList).Wait();

                // The order is: clear the native preview project, send CleanStoryTimeline, send
                // the project's aspect ratio, then hand the log to the restore controller. Both
                // events here are forwarded to the callback without local handling.
                ClearCppProject();

                OnProjectOperChangeEvent(new ProjectOperEntity
                {
                    Status = ProjectOperStatus.CleanStoryTimeline,
                });

                OnProjectOperChangeEvent(new ProjectOperEntity
                {
                    Status = ProjectOperStatus.AfterChangeAspectRatio,
                    AspectRatio = playerProject.AspectRatio
                });

                // Only the first operation log entry is passed on, together with the project
                // version. FirstOrDefault gives null when the log is empty. An AfterRestoreProject
                // status raised back through OnProjectOperChangeEvent resets the preview total
                // frame to 0.
                _restoreProjectController.RestoreProject(playerProject._OperationLogs.FirstOrDefault(), playerProject.Version);
            }
            else
            {
                result.Code = CodeDef.Fail;
                result.Msg = "Failed to open project. The related project file configuration is corrupted.";
            }
            return result;
        }
        #endregion

        #region 素材添加
        /// <summary>
        /// 素材批量添加
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MaterialAddFromMaterial(RequestEntity requestEntity)
        {
            // This response is Success from the start, so the caller cannot tell whether anything
            // was added.
            var result = new ResponseEntity();
            result.Code = CodeDef.Success;            

            // The batch helper builds the add command from the BatchMaterialAddEntity payload. A
            // null command means nothing is recorded for undo.
            var cmd = BatchMaterialOperController.AddMaterial(requestEntity.Data as BatchMaterialAddEntity, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            return result;
        }
        #endregion

        #region 批量粘贴
        /// <summary>
        /// 批量粘贴轨道文件
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private ResponseEntity BatchPasteClips(RequestEntity request)
        {
            var rps = new ResponseEntity();
            rps.Code = CodeDef.Success;

            // Pasting follows the same pattern as batch add: the helper builds one command for the
            // whole BatchPasteClipEntity, and the command is pushed only when it is not null.
            var cmd = BatchMaterialOperController.BatchPasteClips(request.Data as BatchPasteClipEntity, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            return rps;
        }
        #endregion

        #region 批量删除
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MaterialBatchDelete(RequestEntity requestEntity)
        {
            var result = new ResponseEntity();
            result.Code = CodeDef.Success;
            var entity = requestEntity.Data as MaterialBatchDeleteEntity;

            // The main preview's current frame is read before the delete and handed to the batch
            // delete command along with the five lists of clips to remove.
            int seekFrame = (PreviewController?.GetPlayerMainPreviewController()).GetCurrentFrame();
            var cmd = BatchMaterialOperController.MaterialBatchDelete(entity.Medias, entity.Texts, entity.Animations, entity.Audios, entity.Transitions, OnProjectOperChangeEvent, seekFrame);
            // Unlike add and paste, the delete command is pushed without a null check.
            _unreControl.Push(cmd);
            return result;
        }
        #endregion

        #region 反转素材
        /// <summary>
        /// 切换素材反转方向
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SwitchMedisReverse(RequestEntity requestEntity)
        {
            var result = new ResponseEntity();
            // The response becomes Success once the command is pushed.
            result.Code = CodeDef.Fail;
            // The AddClipContent payload is passed straight to SwitchClipReverse, and the
            // resulting command is pushed without a null check.
            var cmd = Media.MedisOper.SwitchClipReverse(requestEntity.Data as AddClipContent, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 素材速度
        /// <summary>
        /// 设置视频速度
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SetMedisSpeedReverse(RequestEntity requestEntity)
        {
            // This is the only command handler whose Code stays Fail when the helper returns no
            // command. Success is set only inside the null check.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var editInfo = requestEntity.Data as MedisSpeedReverseEntity;

            // The clip, its source and destination models, the speed and the reverse flag all go
            // to one helper, so speed and reverse change together as a single undoable command.
            var cmd = Media.MedisOper.SetMedisSpeedReverse(editInfo.ClipContent, editInfo.SrcModel, editInfo.DestModel, editInfo.Speed,
                editInfo.Reverse, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
                result.Code = CodeDef.Success;
            }

            return result;
        }
        #endregion

        #region 素材基础特效

        /// <summary>
        /// 设置素材基础特效
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SetMediaPicBscEffect(RequestEntity requestEntity)
        {
            // The response is Success whether or not the helper produced a command, because Code
            // is set after the null check.
            var result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as MedisBscEffectEntity;

            // Both the source and the changed property models are handed to the helper, so the
            // command holds the values before and after the edit.
            var cmd = Media.MedisOper.SetMediaPicBscEffect(entity.ClipContent, entity.SrcPropertiesModel,
                entity.ChangePropertiesModel, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 设置媒体预览画面旋转方向
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SetMediaPicRotation(RequestEntity requestEntity)
        {
            // Rotation uses the same source and changed property pattern as the basic effect. Its
            // command is pushed without a null check.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as MediaPicRotationEntity;
            var cmd = Media.MedisOper.SetMediaPicRotation(entity.ClipContent, entity.SrcPropertiesModel, entity.ChangePropertiesModel, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 设置素材基础音频参数
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SetMedisBscAudio(RequestEntity requestEntity)
        {
            // The basic audio settings follow the source and changed property pattern, and the
            // command is pushed without a null check.
            ResponseEntity result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as MedisBscAudioEntity;

            var cmd = Media.MedisOper.SetMedisBscAudio(entity.ClipContent, entity.SrcPropertiesModel,
                entity.ChangePropertiesModel, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 修剪素材

        /// <summary>
        /// 修剪素材
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity TrimMedia(RequestEntity requestEntity)
        {
            // The response is Success even when TrimMedia returns no command, for example when the
            // helper decides nothing needs to change.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as MedisTrimEntity;
            // TrimLeft and TrimRight from the payload are passed unchanged. The helper interprets
            // them for the clip's left and right edges.
            var cmd = Media.MedisOper.TrimMedia(entity.ClipContent, entity.TrimLeft, entity.TrimRight, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 素材全片段修剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MediaFullTrim(RequestEntity requestEntity)
        {
            // The response follows the same null-checked pattern as TrimMedia.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as MediaFullTrimEntity;
            // The full trim takes explicit In and Out values for the clip, while TrimMedia takes
            // left and right changes.
            var cmd = Media.MedisOper.MediaFullTrim(entity.ClipContent, entity.In, entity.Out, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 素材静音
        /// <summary>
        /// 设置素材静音
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SetMedisMute(RequestEntity requestEntity)
        {
            // The Mute value from the payload is handed to the helper, and the command is pushed
            // without a null check.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as MedisMuteEntity;

            var cmd = Media.MedisOper.SetMedisMute(entity.ClipContent, entity.Mute, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 素材裁剪

        /// <summary>
        /// 编辑素材裁剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MedisCropEdit(RequestEntity requestEntity)
        {
            // The crop edit command receives the properties before and after the edit, and it is
            // pushed without a null check.
            var result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as MedisCropEditEntity;
            var cmd = Media.MedisOper.MedisCropEdit(entity.ClipContent, entity.SrcEditProperties, entity.DesEditProperties, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);

            result.Code = CodeDef.Success;
            return result;
        }
        /// <summary>
        /// 素材删除裁剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MedisCropDelete(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            // Data is cast straight to AddClipContent here, with no wrapper entity. The command is
            // pushed without a null check.
            var cmd = Media.MedisOper.MedisCropDelete(requestEntity.Data as AddClipContent, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 分割素材

        /// <summary>
        /// 素材全片段分割
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MediaFullSplit(RequestEntity requestEntity)
        {
            // The clip is split once for each entry in SplitTimes, all through one command.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as MediaFullSplitEntity;
            // All split points go into a single command, so one Undo reverses the whole full
            // split.
            var cmd = Media.MedisOper.MediaFullSplit(entity.ClipContent, entity.SplitTimes, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 所有片段
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity BatchSplit(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as BatchSplitEntity;
            // BatchSplitCommand is constructed directly instead of through a helper, so a command
            // always exists and is always pushed. One SplitTime is applied across the media,
            // audio, text and animation lists.
            var cmd = new BatchSplitCommand(entity.Medias, entity.Audios, entity.Texts, entity.Animations, entity.SplitTime, OnProjectOperChangeEvent);
            _unreControl.Push(cmd);
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 动画

        /// <summary>
        /// 动画修剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AnimationTrim(RequestEntity requestEntity)
        {
            // AnimationTrim and TextTrim share the AnimationTextTrimEntity payload, which carries
            // the left and right edge changes.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as AnimationTextTrimEntity;
            // The left and right changes go to AnimationOper, and the result is pushed only when
            // it is not null.
            var cmd = AnimationOper.AnimationTrim(entity.ClipContent, entity.LeftChanged, entity.RightChanged, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 动画移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AnimationMove(RequestEntity requestEntity)
        {
            // Moves take a destination time and a destination track id. Media moves below use an
            // index instead.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as AnimationTextMoveEntity;
            // The animation move command is pushed only when the helper returns one, and Code is
            // Success either way.
            var cmd = AnimationOper.AnimationMove(entity.ClipContent, entity.DestTime, entity.DesTrackId, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 文本

        /// <summary>
        /// 文本修剪操作
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity TextTrim(RequestEntity requestEntity)
        {
            // The text trim uses the same payload type and null-checked push as AnimationTrim, but
            // goes through TextOper.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as AnimationTextTrimEntity;
            var cmd = TextOper.TextTrim(entity.ClipContent, entity.LeftChanged, entity.RightChanged, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 文本移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity TextMove(RequestEntity requestEntity)
        {
            // The text move uses the same AnimationTextMoveEntity payload as AnimationMove.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as AnimationTextMoveEntity;
            // The destination time and track id are passed unchanged to TextOper.TextMove.
            var cmd = TextOper.TextMove(entity.ClipContent, entity.DestTime, entity.DesTrackId, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 音频
        /// <summary>
        /// 音频修剪
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AudioTrim(RequestEntity requestEntity)
        {
            // The audio trim reads its clip from AudioClipContent, while the other trims read from
            // ClipContent.
            var result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as AudioTrimEntity;

            // The fourth argument is always false from this handler. The left and right changes
            // are passed as received.
            var cmd = AudioOper.AudioTrim(entity.AudioClipContent, entity.LeftChanged, entity.RightChanged, false, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 素材移动
        /// <summary>
        /// 素材移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MediaMove(RequestEntity requestEntity)
        {
            // The media move places the clip by ToIndex rather than by a time or track.
            var result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as MediaMoveEntity;
            // A null command leaves the undo/redo stack unchanged, and the response is still
            // Success.
            var cmd = Media.MedisOper.MediaMove(entity.ClipContent, entity.ToIndex, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 转场移动
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity TransitionMove(RequestEntity requestEntity)
        {
            // A transition moves by index, like media, through the same MedisOper helper.
            var result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as TransitionMoveEntity;
            // The transition content and target index are handed over unchanged.
            var cmd = Media.MedisOper.TransitionMove(entity.TransitionContent, entity.ToIndex, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 移动音频片段
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AudioMove(RequestEntity requestEntity)
        {
            // An audio move sets a new BeginTime only. No track or index is passed.
            var result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as AudioMoveEntity;

            // The audio move command is pushed when the helper returns one.
            var cmd = AudioOper.AudioMove(entity.AudioClipContent, entity.BeginTime, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 转场全部应用
        /// <summary>
        /// 转场全部应用
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity TransitionApplyAll(RequestEntity requestEntity)
        {
            // The transition in Material is applied to every clip in Medias as one command, so one
            // Undo reverts them all.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as TransitionApplyAllEntity;
            var cmd = Media.MedisOper.TransitionApplyAll(entity.Material, entity.Medias, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 媒体效果全部应用
        /// <summary>
        /// 媒体效果全部应用
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MediaEffectApplyAll(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };

            var entity = requestEntity.Data as MediaEffectApplyAllEntity;
            // Media effects are applied to all listed clips through a single command, just as the
            // transition apply-all is.
            var cmd = Media.MedisOper.MediaEffectApplyAll(entity.Material, entity.Medias, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 素材滤镜删除
        /// <summary>
        /// 删除素材滤镜
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MedisEffectDelete(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            // The payload is cast inline and only its ClipContent is used. The helper decides
            // which filter data to remove.
            var cmd = Media.MedisOper.MedisEffectDelete((requestEntity.Data as MedisEffectDeleteEntity).ClipContent, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 删除素材效果
        /// <summary>
        /// 删除素材效果
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MedisVisualEffectDelete(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            // The visual effect removal follows the same inline-cast, null-checked pattern as the
            // filter removal above.
            var cmd = Media.MedisOper.MedisVisualEffectDelete((requestEntity.Data as MedisVisualEffectDeleteEntity).ClipContent, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 删除运动效果
        /// <summary>
        /// 删除运动效果
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity MedisMotionDelete(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            // The motion effect removal also passes only the clip content.
            var cmd = Media.MedisOper.MedisMotionDelete((requestEntity.Data as MedisMotionDeleteEntity).ClipContent, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;

            return result;
        }
        #endregion

        #region 动画编辑
        /// <summary>
        /// 动画编辑
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AnimationEdit(RequestEntity requestEntity)
        {
            // Animation, text, transition and audio edits all pass the properties before and after
            // the change, so the command can restore the old values.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as AnimationEditEntity;
            // The animation edit command is pushed only when the helper returns one.
            var cmd = AnimationOper.AnimationEdit(entity.ClipContent, entity.SrcEditProperties,
                entity.DesEditProperties, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 文本编辑
        /// <summary>
        /// 文本编辑
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity TextEdit(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as TextEditEntity;
            // The text edit uses the same before and after property pattern through TextOper.
            var cmd = TextOper.TextEdit(entity.ClipContent, entity.SrcEditProperties, entity.DesEditProperties, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion
        #region 转场编辑

        /// <summary>
        /// Edits a transition with the same source and destination property pattern, pushing the
        /// command only when MedisOper returns one.
        /// </summary>
        private ResponseEntity TransitionEdit(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as TransitionEditEntity;

            var cmd = Media.MedisOper.TransitionEdit(entity.ClipContent, entity.SrcEditProperties, entity.DesEditProperties, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 音频编辑   
        /// <summary>
        /// 音频编辑
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AudioEdit(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as AudioEditEntity;

            // The audio edit goes through AudioOper with the properties before and after the
            // change.
            var cmd = AudioOper.AudioEdit(entity.ClipContent, entity.SrcEditProperties,
                entity.DesEditProperties, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        /// <summary>
        /// 设置音频速度
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SetAudioSpeedReverse(RequestEntity requestEntity)
        {
            // Unlike SetMedisSpeedReverse, this audio variant reports Success even when no command
            // is built.
            var result = new ResponseEntity { Code = CodeDef.Fail };
            var entity = requestEntity.Data as AudioSpeedReverseEntity;

            // Only the speed and reverse flag are passed here. No source or destination models are
            // given.
            var cmd = AudioOper.SetAudioSpeedReverse(entity.ClipContent, entity.Speed,
                entity.Reverse, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 添加删除空轨道

        #region 添加空轨道
        /// <summary>
        /// 添加空轨道
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AddEmptyTrack(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };

            // Track operations need no payload. The helper works out which empty track to add.
            var cmd = TrackOper.AddEmptyTrack(OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }
        #endregion

        #region 删除空轨道
        /// <summary>
        /// 删除空轨道
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity DeleteEmptyTrack(RequestEntity requestEntity)
        {
            var result = new ResponseEntity { Code = CodeDef.Fail };
            // The helper decides which empty track to remove. A null command leaves the undo
            // history unchanged.
            var cmd = TrackOper.DeleteEmptyTrack(OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }
            result.Code = CodeDef.Success;
            return result;
        }

        #endregion
        #endregion

        #region 撤销重做
        /// <summary>
        /// 是否可以撤销
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity CanUndo(RequestEntity requestEntity)
        {
            // Data is a nullable bool: null if the undo/redo control field is null, otherwise its
            // CanUndo answer.
            return new ResponseEntity
            {
                Code = CodeDef.Success,
                Data = _unreControl?.CanUndo(),
            };
        }

        /// <summary>
        /// 是否可以重做
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity CanRedo(RequestEntity requestEntity)
        {
            // The redo check mirrors CanUndo on the same control.
            return new ResponseEntity
            {
                Code = CodeDef.Success,
                Data = _unreControl?.CanRedo(),
            };
        }

        /// <summary>
        /// 撤销操作
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity Undo(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity
            {
                Code = CodeDef.Success
            };

            // Success is returned whether or not anything was undone. Callers are expected to
            // check CanUndo first.
            _unreControl?.Undo();
            return result;
        }

        /// <summary>
        /// 重做操作
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity Redo(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity
            {
                Code = CodeDef.Success
            };

            // Success is likewise returned whether or not a redo happened.
            _unreControl?.Redo();
            return result;
        }

        #endregion

        #region 删除项目文件
        /// <summary>
        /// 删除项目文件
        /// </summary>
        /// <returns></returns>
        private ResponseEntity DeleteProjectFile(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity();
            result.Code = CodeDef.Success;
            // The file controller deletes the project file. The undo/redo history and preview
            // state are left as they are.
            _projectFileController.DeleteProjectFile();
            return result;
        }
        #endregion

        #region 设置画幅比

        /// <summary>
        /// Changes the aspect ratio as an undoable command. CreateProject and RestoreProject, by
        /// contrast, only raise AfterChangeAspectRatio directly.
        /// </summary>
        private ResponseEntity SetAspectRatio(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity();
            result.Code = CodeDef.Success;
            // A payload that is not an AspectRatioModel reaches the helper as null. Whether a
            // command comes back depends on the helper.
            var cmd = AspectRatioOper.SetAspectRatio(requestEntity.Data as AspectRatioModel, OnProjectOperChangeEvent);
            if (cmd != null)
            {
                _unreControl.Push(cmd);
            }

            return result;
        }

        #endregion

        #region 获取总时长

        /// <summary>
        /// 获取总时长
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity GetProjectTotalTime(RequestEntity requestEntity)
        {
            // The total duration comes straight from the file controller.
            return new ResponseEntity
            {
                Code = CodeDef.Success,
                Data = _projectFileController.GetProjectTotalTime()
            };
        }
        #endregion

        #region 自动保存项目
        /// <summary>
        /// 自动保存项目
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity AutoSaveProject(RequestEntity requestEntity)
        {
            var result = new ResponseEntity
            {
                Code = CodeDef.Success,
            };
            // The auto save gathers extended material data just as SaveProject does, but it does
            // not pause playback, take a path or dispose the undo/redo control.
            var extMaterials = MaterialMergeController.GetAllMediaExtMaterial();
            result.Data = _projectFileController.AutoSaveProject(extMaterials);
            return result;
        }
        #endregion

        #region 设置项目调用事件
        /// <summary>
        /// 设置素材移动事件
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        private ResponseEntity SetProjectOperEvent(RequestEntity requestEntity)
        {
            var result = new ResponseEntity();
            result.Code = CodeDef.Success;

            // Only one callback is kept, so a later call replaces the earlier one. Until it is
            // set, events get local handling only.
            var set = requestEntity.Data as ProjectOperEventEntity;
            _onMaterialStatusChangeEvent = set.OnProjectOperEvent;
            return result;
        }

        /// <summary>
        /// 素材移动事件
        /// </summary>
        /// <param name="projectOper">项目操作</param>
        private void OnProjectOperChangeEvent(ProjectOperEntity projectOper)
        {
            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (projectOper.Status)
            {
                // Only these four statuses get local handling. Every other status skips the switch
                // and is just forwarded.
                case ProjectOperStatus.MaterialSelectCounter:
                    NotifyMaterialSelectCounter(projectOper);
                    break;
                case ProjectOperStatus.AfterRestoreProject:
                    OnAfterRestoreProjectEvent(projectOper);
                    break;
                case ProjectOperStatus.UpdateSeekFrame:
                    OnUpdateSeekFrameEvent(projectOper);
                    break;
                case ProjectOperStatus.UpdateTotalSeekFrame:
                    OnUpdateTotalSeekFrameEvent(projectOper);
                    break;

            }
            // Forwarding happens after the local handling, so the subscriber sees each event after
            // the preview and material counters have been updated.
            _onMaterialStatusChangeEvent?.Invoke(projectOper);
        }

        /// <summary>
        /// 更新跳转帧
        /// </summary>
        /// <param name="medisStatus"></param>
        private void OnUpdateSeekFrameEvent(ProjectOperEntity medisStatus)
        {
            // SeekTime is used as a frame number, and ForcRefresh decides whether the preview
            // image is refreshed even without a frame change.
            PreviewSeekFrame(medisStatus.SeekTime, medisStatus.ForcRefresh);
        }

        /// <summary>
        /// 更新总跳转帧
        /// </summary>
        /// <param name="medisStatus"></param>
        private void OnUpdateTotalSeekFrameEvent(ProjectOperEntity medisStatus)
        {
            // For this status the same SeekTime field carries the new total frame count instead of
            // a position.
            NotifyPreviewTotalFrame(medisStatus.SeekTime);
        }

        /// <summary>
        /// 项目还原后的回调
        /// </summary>
        /// <param name="projectOper">项目操作</param>
        private void OnAfterRestoreProjectEvent(ProjectOperEntity projectOper)
        {
            // After a restore the total frame count is reset to 0, the same value CreateProject
            // sets.
            NotifyPreviewTotalFrame(0);
        }

        /// <summary>
        /// 通知预览
        /// </summary>
        /// <param name="seekFrame">跳转帧</param>
        private void NotifyPreviewTotalFrame(int seekFrame)
        {
            // PreviewController is dereferenced without a null check here, unlike in
            // PreviewSeekFrame and PlayerMainPause.
            PreviewController.UpdateMainPreviewTotalFrame(seekFrame);
        }

        /// <summary>
        /// 通知素材统计
        /// </summary>
        /// <param name="projectOper"></param>
        private void NotifyMaterialSelectCounter(ProjectOperEntity projectOper)
        {
            // The material is taken from ClipContent first and from the audio clip's data only
            // when ClipContent is null.
            MaterialModel material = null;
            if (projectOper.ClipContent != null)
            {
                material = projectOper.ClipContent.RawModel;
            }
            else if (projectOper.AudioClipContent != null)
            {
                material = projectOper.AudioClipContent.ClipData.RawModel;
            }
            // Events that carry neither clip kind are ignored without notifying the material
            // controller.
            if (material == null)
            {
                return;
            }
            // Tag must hold a boxed bool for this status, because it is unboxed directly when
            // passed to the material controller.
            MaterialMergeController?.NotifyMaterialSelectCounter(material, (bool)projectOper.Tag);
        }

        /// <summary>
        /// 重置素材扩展模型数据
        /// </summary>
        /// <param name="materials">素材集合</param>
        private async Task RestExtMaterial(List<MaterialModel> materials)
        {
            // Resetting is delegated to the material controller, with the list passed on
            // unchanged, including the null that CreateProject sends.
            await MaterialMergeController?.RestExtMaterial(materials);
        }

        /// <summary>
        /// 执行预览
        /// </summary>
        /// <param name="seekFrame">跳转帧</param>
        /// <param name="forcRefresh">强制刷新图片</param>
        private void PreviewSeekFrame(int seekFrame, bool forcRefresh = false)
        {
            // If the preview controller cannot be found, the seek is skipped without any error.
            PreviewController?.SeekFrame(seekFrame,forcRefresh);
        }

        /// <summary>
        /// 清除cpp项目数据
        /// </summary>
        private void ClearCppProject()
        {
            // This looks up the preview controller directly, in the same way the PreviewController
            // property does, and clears its main project if found.
            var previewController = GetController(ControllerTypeDef.Preview) as PreviewMergeController;
            previewController?.ClearMainProject();
        }

        /// <summary>
        /// 添加文本动画轨道
        /// </summary>
        private void AddTextAnimationTrack()
        {
            // This track command is executed on the spot and finished with AfterExecuteCmd, but it
            // is never pushed onto _unreControl, so it cannot be undone.
            var addTrackCommand = SingleFlow.Project.Track.TrackOper.AddEmptyTrack(OnProjectOperChangeEvent);
            addTrackCommand.Execute();
            addTrackCommand.AfterExecuteCmd();
        }

        /// <summary>
        /// 暂停预览播放
        /// </summary>
        private void PlayerMainPause()
        {
            // Both lookups are null-conditional, so the pause is skipped when no preview
            // controller or main player exists.
            var plm = PreviewController?.GetPlayerMainPreviewController();
            plm?.Pause(true);
        }

        /// <summary>
        /// 通知界面预览
        /// </summary>
        /// <param name="lineItems"></param>
        /// <param name="updateSelectionEdit"></param>
        internal void SelectedPreview(List<ITimeLineItem> lineItems, bool updateSelectionEdit = false)
        {

            // The method groups the given timeline items into one selection by kind: media clips,
            // text or material clips, and audio clips.
            var selectionInfo = new SelectionEneity
            {
                UpdateSelectionEdit = updateSelectionEdit
            };
            foreach (var lineItem in lineItems)
            {
                // Null entries in the list are skipped. Items whose ContentData is not of the
                // expected type for their kind are dropped in the switch.
                if (lineItem == null)
                {
                    continue;
                }
                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (lineItem.TimeLineItemType)
                {
                    case Models.Model.EnumType.TimeLineItemType.MediaClip:
                        if (lineItem.ContentData is AddClipContent clip)
                        {
                            selectionInfo.AddClips.Add(clip);
                        }
                        break;
                    // Material clips and text clips both go into TextAnimationClips.
                    case Models.Model.EnumType.TimeLineItemType.MaterialClip:
                    case Models.Model.EnumType.TimeLineItemType.TextClip:
                        if (lineItem.ContentData is AddClipContent txtclip)
                        {
                            selectionInfo.TextAnimationClips.Add(txtclip);
                        }
                        break;
                    // Audio clips must carry AudioClipContent, not AddClipContent, to be included.
                    case Models.Model.EnumType.TimeLineItemType.AudioClip:
                        if (lineItem.ContentData is AudioClipContent audClip)
                        {
                            selectionInfo.AudioClips.Add(audClip);
                        }
                        break;
                }
            }

            // The selection is sent only to the registered callback and does not go through
            // OnProjectOperChangeEvent, so it gets no local handling.
            _onMaterialStatusChangeEvent?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = selectionInfo
            });
        }
        #region Controller
        /// <summary>
        /// 注册控制器
        /// </summary>
        private RegisterMergeController RegisterController
        {
            get
            {
                // Each read performs a new lookup. The as cast gives null if no registration
                // controller of that type is registered.
                return GetController(ControllerTypeDef.Register) as RegisterMergeController;
            }
        }

        /// <summary>
        /// 预览控制器
        /// </summary>
        private PreviewMergeController PreviewController
        {
            get
            {
                // The preview lookup is repeated on every access, so any handler that reads this
                // property several times performs several lookups.
                return GetController(ControllerTypeDef.Preview) as PreviewMergeController;
            }
        }

        /// <summary>
        /// 画幅控制器
        /// </summary>
        private RatioMergeController RatioMergeController
        {
            get
            {
                // Like the other properties, this yields null when the aspect ratio controller is
                // missing or has another type.
                return GetController(ControllerTypeDef.AspectRatio) as RatioMergeController;
            }
        }

        /// <summary>
        /// 素材控制器
        /// </summary>
        private MaterialMergeController MaterialMergeController
        {
            get
            {
                // The material controller found here supplies the extended material data for saves
                // and receives the selection counters and material resets.
                return GetController(ControllerTypeDef.Material) as MaterialMergeController;
            }
        }

        #endregion
        #endregion
    }
}
