/*
 * Wraps a TrimAnimationCommand for one animation clip. It records a user operation at construction
 * and, after each run, sends notifications that report the trimmed clip, move the seek position to
 * the changed edge and select the clip. Execute and UnExecute only forward to the inner command
 * and return its CommandModel.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    /// <summary>
    /// 动画trim命令
    /// </summary>
    class AnimationTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Only whether the left and right values are zero matters in this class; a nonzero value
        /// marks that edge as changed.
        /// </summary>
        private int _leftChanged;
        private int _rightChanged;
        private TrimAnimationCommand _trimAnimationCommand;
        private SelectionEneity _selectionEneity;
        /// <summary>
        /// Seek target chosen in AfterExecuteCmd; it is -1 when neither edge changed.
        /// </summary>
        private int _seekTime;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AnimationTrimCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        #region 实现接口

        public override void AfterExecuteCmd()
        {
            // The project refresh comes first so the inner command and the notifications see the
            // updated clip times.
            RefreshProject();
            _trimAnimationCommand?.AfterExecuteCmd();

            _seekTime = -1;
            if (_leftChanged != 0)
            {
                _seekTime = _clipContent.BeginTime;
            }
            // Checked after the left edge, so the right edge wins when both changed: left 5 and
            // right -3 seeks to EndTime.
            if (_rightChanged != 0)
            {
                _seekTime = _clipContent.EndTime;
            }

            var entity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterTextAnimationTrim,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            };
            // The same seek time goes out twice, once with the clip in the trim notification and
            // once as a bare seek-frame update.
            _afterExecCmd?.Invoke(entity);

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime
            });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            _trimAnimationCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            var cmd = new CommandModel();
            if (_trimAnimationCommand != null)
            {
                var stCmd = _trimAnimationCommand.Execute();
                cmd.Combine(stCmd);
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            var cmd = new CommandModel();
            if (_trimAnimationCommand != null)
            {
                var stCmd = _trimAnimationCommand.UnExecute();
                cmd.Combine(stCmd);
            }
            return cmd;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand()
        {
            // Logging happens once, in the constructor, so redo and undo add no further records.
            RecodeOperate(_clipContent?.RawModel);

            _trimAnimationCommand = new TrimAnimationCommand(_clipContent, _leftChanged, _rightChanged, _afterExecCmd);
        }
        /// <summary>
        /// 记录trim操作
        /// </summary>
        private void RecodeOperate(MaterialModel material)
        {
            // If the material is null, concatenation yields an empty file name and the message
            // ends after the colon.
            _userOperate?.GeneralOperate("trim", "Animation Trim:" + material?.FileName, false);
        }

        private void SetSelection()
        {
            // Replaces any earlier selection with just the trimmed clip.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
        #endregion
    }
}
