/*
 * Moves one animation clip to a destination time and track via AnimationLogic.MoveClip. It undoes
 * the move by restoring the begin time, end time and track the clip had when the command was
 * built. Its post-execute hooks do nothing, so notifications are left to a wrapping command such
 * as AnimationMoveCommand.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    /// <summary>
    /// 移动动画命令
    /// </summary>
    class MoveAnimationCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private AddClipContent _clipContent;
        private string _srcTrack;
        /// <summary>
        /// The begin time, end time and track are snapshotted in the constructor, so undo restores
        /// the state from when the command was built, not from just before Execute.
        /// </summary>
        private int _srcBeginTime;
        private int _srcEndTime;
        private int _destTime;
        private string _desTrackId;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MoveAnimationCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _afterExecCmd = afterExecCmd;
            _srcBeginTime = _clipContent.BeginTime;
            _srcEndTime = _clipContent.EndTime;
            _srcTrack = _clipContent.TrackID;
            _desTrackId = desTrackId;
        }

        #region 实现接口
        public override void AfterExecuteCmd()
        {
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmd = new CommandModel();
            var stCmd = Move();
            cmd.Combine(stCmd);
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmd = new CommandModel();
            var stCmd = Recover();
            cmd.Combine(stCmd);
            return cmd;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 还原
        /// </summary>
        private CommandModel Recover()
        {
            var cmd = new CommandModel();
            using (var logic = new AnimationLogic())
            {
                // The original times are written back onto the shared clip object before
                // AlterClip, so other holders of the same clip see the restored times.
                _clipContent.BeginTime = _srcBeginTime;
                _clipContent.EndTime = _srcEndTime;
                var stCmd = logic.AlterClip(_clipContent, _srcTrack);
                cmd.Combine(stCmd);
            }
            return cmd;
        }
        /// <summary>
        /// 移动
        /// </summary>
        private CommandModel Move()
        {
            var cmd = new CommandModel();
            using (var logic = new AnimationLogic())
            {
                // Only the destination start time and track are passed; the snapshot fields are
                // used solely by Recover.
                var stCmd = logic.MoveClip(_clipContent, _destTime, _desTrackId);
                cmd.Combine(stCmd);
            }
            return cmd;
        }
        #endregion
    }
}
