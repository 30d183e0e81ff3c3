/*
 * Performs one edge trim of a clip through TextLogic.TrimClip. Execute applies the stored left and
 * right changes, and UnExecute applies their negations, so the two cancel out.
 * GetAlignmentAndChanged reduces the pair of changes to a single edge and distance. The completion
 * hooks do nothing here; TextTrimCommand handles the refresh and selection around this command.
 */
namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    using SelneTro.Bridge.Models;
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using System;
    using SelneTro.ProjectService.TrackOper.Logic.Text;
    using SelneTro.ProjectService;

    internal class TrimTextCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        /// <summary>
        /// 左：首个关键帧发生改变-> 负数;尾部关键帧没有改变 ->0
        /// </summary>
        private int _leftChanged;

        /// <summary>
        /// do:(首个关键帧没有改变)左：首个关键帧发生改变-> 正数-首个关键帧;尾部关键帧没有改变 ->0
        ///undo:负数
        /// </summary>
        private int _rightChanged;

        /// <summary>
        /// 构造函数（选中区间发生变化）
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="leftChanged"></param>
        /// <param name="rightChanged"></param>
        /// <param name="afterExecCmd"></param>
        public TrimTextCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();
            //动画与贴纸修剪
            CommandModel imageTextModel = Trim(_leftChanged, _rightChanged);
            // A null result from TrimClip is skipped, leaving an empty CommandModel.
            if (imageTextModel != null)
            {
                cmdModel.Combine(imageTextModel);
            }
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            // Undo negates both values. For example, a left change of -200 becomes 200 and is
            // still sent with alignment 0.
            CommandModel cmdModel = new CommandModel();

            // 文本修剪
            CommandModel imageTextModel = Trim(-_leftChanged, -_rightChanged);
            if (imageTextModel != null)
            {
                cmdModel.Combine(imageTextModel);
            }

            return cmdModel;
        }

        /// <summary>
        /// 修剪动画效果
        /// </summary>
        /// <param name="leftChanged"></param>
        /// <param name="rightChanged"></param>
        /// <returns></returns>
        private CommandModel Trim(int leftChanged, int rightChanged)
        {
            CommandModel cmdModel;
            int alignment;
            int distance;
            GetAlignmentAndChanged(leftChanged, rightChanged, out alignment, out distance);
            using (var bll = new TextLogic())
            {
                // TrimClip gets alignment 0 when the left change is used and 1 when the right
                // change is used, with that change as the distance.
                cmdModel = bll.TrimClip(_clipContent, alignment, distance);
            }
            return cmdModel;
        }

        /// <summary>
        /// 判断left、right哪个发生变化
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        private void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed)
        {
            // These defaults stand when both values are zero, so alignment 0 is sent with a change
            // of 0.
            alignment = 0;
            changed = 0;
            // The left edge takes priority: if both values are non-zero, only the left change is
            // used. For example, (-200, 300) gives alignment 0 and changed -200, and the right
            // change is dropped.
            if (left != 0)
            {
                alignment = 0;
                changed = left;
                return;
            }
            if (right != 0)
            {
                alignment = 1;
                changed = right;
                return;
            }
        }
    }
}
