/*
 * Undoable command that trims an animation clip. Execute passes the left and right edge changes to
 * AnimationLogic.TrimClip, and UnExecute passes them negated to undo the trim.
 * GetAlignmentAndChanged reduces the pair to one edge and one amount, with the left edge taking
 * precedence. The trim result is merged into a new CommandModel, so a null result still yields an
 * empty command.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    /// <summary>
    /// 裁剪动画之前times值修改
    /// </summary>
    internal class TrimAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;   // 执行命令成功之后的回调函数
        private string _executeType;
        private int _leftChanged;
        private int _rightChanged;

        public TrimAnimationCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _afterExecCmd = afterExecCmd;
        }

        #region ICommand Method

        public override void AfterExecuteCmd()
        {
            ;
        }

        public override void AfterCPPCmd(string msg)
        {
            ;
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel total = new CommandModel();

            CommandModel command = Trim(_leftChanged, _rightChanged);
            if (command != null)
            {
                total.Combine(command);
            }

            return total;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel total = new CommandModel();

            // Negating both values reverses the same edge. For example, right -5 trims with
            // alignment 1 and change -5, and the undo sends alignment 1 and change 5.
            CommandModel command = Trim(-_leftChanged, -_rightChanged);
            if (command != null)
            {
                total.Combine(command);
            }

            return total;
        }


        #endregion

        private CommandModel Trim(int leftChanged, int rightChanged)
        {
            int alignment;
            int changed;

            GetAlignmentAndChanged(leftChanged, rightChanged, out alignment, out changed);
            // A fresh AnimationLogic is created for each trim and disposed once TrimClip returns.
            using (var animationlogic = new AnimationLogic())
            {
                return animationlogic.TrimClip(_clipContent, alignment, changed);
            }
        }

        private void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed)
        {
            // With both values zero these defaults stay, and TrimClip gets alignment 0 and change
            // 0.
            alignment = 0;
            changed = 0;

            // 裁剪左边为参考
            if (left != 0)
            {
                // Only one edge is used and a nonzero left wins: left 3 with right 4 gives
                // alignment 0 and change 3, and the right value is dropped.
                alignment = 0;
                changed = left;
                return;
            }

            // 裁剪右边为参考
            if (right != 0)
            {
                alignment = 1;
                changed = right;
            }
        }
    }
}
