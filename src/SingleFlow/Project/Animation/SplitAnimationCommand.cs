/*
 * Splits one animation clip at a given time into two pieces. A TrimAnimationCommand cuts the
 * original back to the split point, and an AddAnimationCommand creates a new clip covering the
 * remainder. Both are built in the constructor. When either piece would be shorter than the
 * minimum frame length, both stay null and Execute and UnExecute return an empty CommandModel.
 * Execute trims before adding, UnExecute removes the added clip before undoing the trim, and
 * AfterExecuteCmd follows the same order as the last call.
 */
using System;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Bridge.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    /// <summary>
    /// 动画分割命令
    /// </summary>
    class SplitAnimationCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private int _splitTime;
        private int _seekTime;
        private AddAnimationCommand _addAnimationCommand;
        private TrimAnimationCommand _trimAnimationCommand;
        /// <summary>
        /// Public field pointing at the original clip, which becomes the left piece after the
        /// split.
        /// </summary>
        public AddClipContent Selection;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SplitAnimationCommand(AddClipContent stClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _splitTime = splitTime;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            Selection = _stClipContent;
        }

        #region 实现接口

        /// <summary>
        /// 执行命令
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // Post-processing follows the order in which the parts ran in the last call.
            if (_executeType == "Execute")
            {
                _trimAnimationCommand?.AfterExecuteCmd();
                _addAnimationCommand?.AfterExecuteCmd();
            }
            else
            {
                _addAnimationCommand?.AfterExecuteCmd();
                _trimAnimationCommand?.AfterExecuteCmd();
            }

            // The split notification seeks to the split time in both directions.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SplitTextAnimation,
                SeekTime = _splitTime
            });
        }

        public override void AfterCPPCmd(string msg)
        {
            _trimAnimationCommand?.AfterCPPCmd(msg);
            _addAnimationCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmd = new CommandModel();
            if (_trimAnimationCommand == null || _addAnimationCommand == null)
            {
                return cmd;
            }
            var stCmd = _trimAnimationCommand.Execute();
            cmd.Combine(stCmd);
            stCmd = _addAnimationCommand.Execute();
            cmd.Combine(stCmd);

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmd = new CommandModel();
            if (_trimAnimationCommand == null || _addAnimationCommand == null)
            {
                return cmd;
            }
            var stCmd = _addAnimationCommand.UnExecute();
            cmd.Combine(stCmd);
            stCmd = _trimAnimationCommand.UnExecute();
            cmd.Combine(stCmd);
            _seekTime = _splitTime;
            return cmd;
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand()
        {
            var stClip = _stClipContent;

            // Begin time is parsed from BlankLength and the length from Out via GetFPSLength;
            // int.Parse throws if either is not an integer string.
            var nOldBeginTime = int.Parse(stClip.BlankLength);
            var nOldLength = TimeConverter.GetFPSLength(int.Parse(stClip.Out));

            //正在使用的
            int nLeftUseTime = _splitTime - nOldBeginTime;
            // Example: begin 100, length 50 and a split at 120 give a left piece of 20 and a right
            // piece of 30.
            int nRightUseTime = nOldLength - nLeftUseTime;

            //小于最小长度
            if (nLeftUseTime < TimeConverter.GetMinFPS() || nRightUseTime < TimeConverter.GetMinFPS())
            {
                // Returning here leaves both child commands null, which makes the whole split a
                // no-op.
                return;
            }

            // Equals _splitTime by construction: 100 + 20 = 120 in the example above.
            var splitTime = nOldBeginTime + nLeftUseTime;

            // The original clip loses nRightUseTime from its right edge, and a new clip of that
            // length starts at the split point: in the example, a trim of 30 on the right and a
            // 30-long clip added at 120.
            _trimAnimationCommand = new TrimAnimationCommand(stClip, 0, -nRightUseTime, _afterExecCmd);
            _addAnimationCommand = new AddAnimationCommand(stClip, splitTime, nRightUseTime, _afterExecCmd);
        }
        #endregion
    }
}
