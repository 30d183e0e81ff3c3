/*
 * Adds one clip to the timeline and removes it again on undo. On the first Execute, with no clip
 * yet, the clip is created from the material through MediaLogic.AddByMaterial and stored. Every
 * later Execute reinserts that same clip object at its stored index, and a command built from an
 * existing clip starts on that reinsertion path. Undo deletes the clip and moves the playhead to
 * the begin time recorded when the clip was first created. AfterExecuteCmd turns the last Execute
 * or UnExecute into ProjectOperEntity notices for the callback, and it sends the add or delete
 * notice directly only when IsBatchUpdate is false.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 素材添加Command
    /// </summary>
    internal class MedisAddCommand : BaseCommand
    {
        /// <summary>
        /// 添加媒体文件信息
        /// </summary>
        private AddMediaEntity _stAddMedia;
        /// <summary>
        /// ClipContent信息
        /// </summary>
        private AddClipContent _addClipContent;
        /// <summary>
        /// 插入素材索引Index
        /// </summary>
        private int _index;
        /// <summary>
        /// 操作后执行方法
        /// </summary>
        Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// 执行方法Execute== Execute;UnExecute== UnExecute
        /// </summary>
        private string _executeType;
        /// <summary>
        /// 选择图层信
        /// </summary>
        public AddClipContent Selection;
        /// <summary>
        /// 项目操作
        /// </summary>
        private ProjectOperEntity _projectOper;
        /// <summary>
        /// 播放头跳转时间
        /// </summary>
        private int _seekFrame;
        /// <summary>
        /// 播放头跳转时间
        /// </summary>
        public int SeekFrame
        {
            // After Execute this is the clip's begin time. After UnExecute it is the begin time
            // recorded by FindUpClipBeginTime.
            get { return this._seekFrame; }
        }
        /// <summary>
        /// 持续时间
        /// </summary>
        public int Duration
        {
            get
            {
                int duration = 0;
                // Out is an inclusive frame, hence the + 1: In 10 and Out 19 give 10 frames. When
                // Out is set, In must also have a value. Without Out, the material's full length
                // in frames is used.
                if (_stAddMedia.Out.HasValue)
                {
                    duration = _stAddMedia.Out.Value - _stAddMedia.In.Value + 1;
                }
                else
                {
                    duration = _stAddMedia.Material.FpsLength;
                }
                return duration;
            }
        }
        /// <summary>
        /// 素材删除之前的时间起点
        /// </summary>
        private int _upBeginTime;
        /// <summary>
        /// 恢复素材
        /// </summary>
        private bool _restoreMedia;
        /// <summary>
        /// 项目操作
        /// </summary>
        public ProjectOperEntity ProjectOper
        {
            get { return this._projectOper; }
        }
        /// <summary>
        /// 构造Command
        /// </summary>
        /// <param name="afterExecCmd">命令执行后方法</param>
        /// <param name="in_stMaterial"></param>
        /// <param name="in_iIndex"></param>
        public MedisAddCommand(Action<ProjectOperEntity> afterExecCmd, MaterialModel in_stMaterial,
            List<AddFilterContent> in_lstEffectIds, EffectAttributeModel in_stAttributeInfo, float brightness,float saturation ,float contrast,
            string in_strLUT3D, int in_iIndex, double in_iSpeed, bool in_bReverse, string in_strType, int? in_iIn, int? in_iOut)
        {
            _index = in_iIndex;
            this._afterExecCmd = afterExecCmd;
            // Only this description is kept until Add runs; no clip exists until
            // MediaLogic.AddByMaterial builds one from it.
            this._stAddMedia = new AddMediaEntity()
            {
                Material = in_stMaterial,
                EffectIds = in_lstEffectIds,
                AttributeInfo = in_stAttributeInfo,
                Index = _index,
                Speed = in_iSpeed,
                Reverse = in_bReverse,
                In = in_iIn,
                Out = in_iOut,
                Type = in_strType,
                LUT3D = in_strLUT3D,
                Brightness = brightness,
                Saturation = saturation,
                Contrast = contrast,
            };
        }

        /// <summary>
        /// Defaults for a plain add: no effects or attributes, zero brightness, saturation and
        /// contrast, speed 1, not reversed, and no In or Out, so Duration falls back to the
        /// material's FpsLength.
        /// </summary>
        public MedisAddCommand(Action<ProjectOperEntity> afterExecCmd, MaterialModel in_stMaterial, int in_iIndex) : this(afterExecCmd,
            in_stMaterial, null, null, 0,0,0, null, in_iIndex,1, false, null, null, null)
        {
        }
        /// <summary>
        /// 构造Command
        /// </summary>
        /// <param name="in_stClipContent"></param>
        /// <param name="afterExecCmd">命令执行后方法</param>
        public MedisAddCommand(AddClipContent in_stClipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            // With a clip already supplied, Add skips AddByMaterial and calls InsertClip, so
            // FindUpClipBeginTime never runs and _upBeginTime stays 0 for the undo seek.
            _addClipContent = in_stClipContent;
            _index = in_stClipContent.Index;
            this._afterExecCmd = afterExecCmd;
            _stAddMedia = new AddMediaEntity()
            {
                Index = _index,
                Material = _addClipContent.RawModel,
            };
            // With _restoreMedia false, AfterExecuteCmd also sends the MaterialSelectCounter
            // notice.
            _restoreMedia = false;
        }
        /// <summary>
        /// 执行命令后执行方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            if (!_restoreMedia)
            {
                ProjectOperEntity projectOper = new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.MaterialSelectCounter,
                    ClipContent = this._addClipContent,
                    Tag = _executeType == "UnExecute" ? false : true,
                };
                _afterExecCmd?.Invoke(projectOper);
            }

            // Kept in ProjectOper even in batch mode, so the result stays readable when it is not
            // sent here.
            this._projectOper = new ProjectOperEntity()
            {
                Status = (_executeType == "UnExecute" ? ProjectOperStatus.MaterialDelete : ProjectOperStatus.MaterialAdd),
                ClipContent = this._addClipContent,
            };
            // IsBatchUpdate decides whether this per-clip notice is sent here. When it is true,
            // the notice is only stored in ProjectOper.
            if (!this.IsBatchUpdate)
            {
                _afterExecCmd?.Invoke(_projectOper);
            }            
        }
        /// <summary>
        /// Cpp通知，执行成功的相关方法
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {

        }
        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            // The clip object is created on the first Add only after this point, so
            // _addClipContent is read only after Add returns.
            _executeType = "Execute";
            var cmResult = Add();
            _seekFrame = _addClipContent.BeginTime;
            Selection = _addClipContent;
            return cmResult;
        }
        /// <summary>
        /// 撤销执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmResult = Delete();
            // The playhead goes back to where it was before the clip was added, not to where the
            // deleted clip started.
            _seekFrame = _upBeginTime;
            // A null Selection keeps the batch command from listing a deleted clip in AddClips.
            this.Selection = null;
            return cmResult;
        }
        /// <summary>
        /// 查找删除素材之前的时间起点,
        /// </summary>
        /// <param name="logicMedia"></param>        
        private void FindUpClipBeginTime(MediaLogic logicMedia)
        {
            // When the new clip is the last media, undo moves the playhead to the previous clip's
            // start. If no clip is found at the index before it, _upBeginTime keeps its current
            // value.
            if (logicMedia.IsLastMedia(_addClipContent.Index))
            {
                var upContentClip = logicMedia.FindByIndex(_addClipContent.Index - 1);
                if (upContentClip != null)
                {
                    this._upBeginTime = upContentClip.BeginTime;
                }
            }
            else
            {
                // When clips follow, they shift back into this slot on deletion, so the clip's own
                // begin time stays the right seek point.
                this._upBeginTime = _addClipContent.BeginTime;
            }
        }

        /// <summary>
        /// 添加素材执行
        /// </summary>
        private CommandModel Add()
        {
            CommandModel cmModel = new CommandModel();
            using (var logicMedia = new MediaLogic())
            {
                if (_addClipContent == null)
                {
                    // AddByMaterial returns the created clip together with the command model for
                    // the add. The clip is cached so that redo reinserts the same object.
                    var result = logicMedia.AddByMaterial(_stAddMedia);
                    _addClipContent = result.Item1;
                    // Runs while logicMedia still holds the state right after the add, and it
                    // depends on _addClipContent having just been set.
                    FindUpClipBeginTime(logicMedia);
                    cmModel = result.Item2;
                }
                else
                {
                    // The redo path puts the cached clip back at the index chosen when the command
                    // was built.
                    cmModel = logicMedia.InsertClip(_addClipContent, _stAddMedia.Index);
                }
            }
            return cmModel;
        }
        /// <summary>
        /// 删除素材执行
        /// </summary>
        private CommandModel Delete()
        {
            CommandModel cmModel = new CommandModel();
            using (var logicMedia = new MediaLogic())
            {
                cmModel = logicMedia.DeleteClip(_addClipContent);
            }
            return cmModel;
        }

    }
}
