/*
 * Removes one animation clip through AnimationLogic.DeleteClip and restores it with AddClip on
 * undo, merging each result into the returned CommandModel. AfterExecuteCmd reports the outcome
 * through the callback as a delete or, after an undo, as an add, so listeners can update their
 * views without knowing which direction ran.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    /// <summary>
    /// 删除动画命令
    /// </summary>
    class DeleteAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Null until the first Execute or UnExecute; in that state AfterExecuteCmd reports a
        /// delete.
        /// </summary>
        private string _executeType;
        private int _seekFrame;
        public int SeekFrame => _seekFrame;
        /// <summary>
        /// 构造函数
        /// </summary>
        public DeleteAnimationCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _afterExecCmd = afterExecCmd;
            // Begin time captured at construction and exposed as SeekFrame; later changes to the
            // clip's BeginTime do not alter it.
            _seekFrame = clipContent.BeginTime;
        }

        #region 实现接口

        public override void AfterExecuteCmd()
        {
            var entity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AnimationDelete,
                ClipContent = _clipContent
            };

            // Undo puts the clip back, so listeners are told it was added.
            if (_executeType == "UnExecute")
            {
                entity.Status = ProjectOperStatus.AnimationAdd;
            }

            _afterExecCmd?.Invoke(entity);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmd = new CommandModel();
            Delete(cmd);
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmd = new CommandModel();
            Recovery(cmd);
            return cmd;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 恢复素材
        /// </summary>
        /// <param name="stCmd"></param>
        private void Recovery(CommandModel stCmd)
        {
            using (var logic = new AnimationLogic())
            {
                // Re-adds the same clip object that was deleted, so its stored times and track
                // decide where it returns.
                var stInfo = logic.AddClip(_clipContent);
                stCmd.Combine(stInfo);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (var logic = new AnimationLogic())
            {
                var stInfo = logic.DeleteClip(_clipContent);
                stCmd.Combine(stInfo);
            }
        }
        #endregion
    }
}
