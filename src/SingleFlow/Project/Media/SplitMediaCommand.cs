/*
 * Splits a clip at a timeline position by composing other commands. It removes up to two
 * transitions found for the clip, trims the clip's right end back to the split point, inserts a
 * new clip holding the rest just after it, and then re-adds the transitions next to the clip.
 * Every subcommand is built once in the constructor and shares the same callback. Execute runs
 * them in that order, and UnExecute runs each one's UnExecute in reverse order. AfterExecuteCmd
 * follows the same direction-dependent order, while AfterCPPCmd always forwards in the Execute
 * order. Each direction also sets Selection and a seek time.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 媒体分割命令
    /// </summary>
    internal class SplitMediaCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Timeline position of the cut; InitCommand compares it with the clip's BeginTime and
        /// EndTime.
        /// </summary>
        private int _splitTime;
        private MedisTrimCommand _medisTrimCommand; //媒体裁剪命令
        private MedisAddCommand _medisAddCommand; //媒体添加命令
        /// <summary>
        /// Each list holds zero, one or two commands, one per transition found by HandelTransitionA
        /// and HandelTransitionB; empty lists make the loops no-ops.
        /// </summary>
        private List<AddTransitionCommand> _lstAddTransitionCommand;
        private List<DeleteTransitionCommand> _lstDelTransitionCommand;
        /// <summary>
        /// Set to just past the clip's end after Execute and back to the split position after
        /// UnExecute.
        /// </summary>
        private int _seekTime;

        public AddClipContent Selection;

        /// <summary>
        /// 媒体分割命令
        /// </summary>
        /// <param name="stClipContent"></param>
        /// <param name="splitTime"></param>
        /// <param name="afterExecCmd"></param>
        public SplitMediaCommand(AddClipContent stClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _splitTime = splitTime;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }

        /// <summary>
        /// C# 执行完之后的后续处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // After Execute the reports follow the execution order, and after UnExecute they
            // follow the undo order, so listeners get the trim report after the new clip's.
            if (_executeType == "Execute")
            {
                foreach (DeleteTransitionCommand deleteTransitionCommand in _lstDelTransitionCommand)
                {
                    deleteTransitionCommand.AfterExecuteCmd();
                }

                _medisTrimCommand.AfterExecuteCmd();
                _medisAddCommand.AfterExecuteCmd();

                foreach (AddTransitionCommand addTransitionCommand in _lstAddTransitionCommand)
                {
                    addTransitionCommand.AfterExecuteCmd();
                }
            }
            else
            {
                foreach (AddTransitionCommand addTransitionCommand in _lstAddTransitionCommand)
                {
                    addTransitionCommand.AfterExecuteCmd();
                }

                _medisAddCommand.AfterExecuteCmd();
                _medisTrimCommand.AfterExecuteCmd();

                foreach (DeleteTransitionCommand deleteTransitionCommand in _lstDelTransitionCommand)
                {
                    deleteTransitionCommand.AfterExecuteCmd();
                }
            }
        }

        /// <summary>
        /// CPP 执行完之后的后续处理
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {
            // Unlike AfterExecuteCmd, this forwards in the same order for both directions.
            foreach (DeleteTransitionCommand deleteTransitionCommand in _lstDelTransitionCommand)
            {
                deleteTransitionCommand.AfterCPPCmd(msg);
            }

            _medisTrimCommand.AfterCPPCmd(msg);
            _medisAddCommand.AfterCPPCmd(msg);

            foreach (AddTransitionCommand addTransitionCommand in _lstAddTransitionCommand)
            {
                addTransitionCommand.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// 执行正向命令
        /// 先删除过度，再裁剪原素材，最后添加第二部分的素材，并添加过度
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel splitCmd = new CommandModel();

            foreach (DeleteTransitionCommand deleteTransitionCommand in _lstDelTransitionCommand)
            {
                CommandModel cmd = deleteTransitionCommand.Execute();
                splitCmd.Combine(cmd);
            }

            if (_medisTrimCommand != null)
            {
                CommandModel cmd = _medisTrimCommand.Execute();
                splitCmd.Combine(cmd);
            }

            if (_medisAddCommand != null)
            {
                CommandModel cmd = _medisAddCommand.Execute();
                splitCmd.Combine(cmd);
            }

            foreach (AddTransitionCommand addTransitionCommand in _lstAddTransitionCommand)
            {
                CommandModel cmd = addTransitionCommand.Execute();
                splitCmd.Combine(cmd);
            }

            // EndTime is read after the trim subcommand has run, and Selection becomes the newly
            // added clip.
            _seekTime = _stClipContent.EndTime + 1;
            Selection = _medisAddCommand.Selection;
            return splitCmd;
        }

        /// <summary>
        /// 执行反向命令
        /// 先添加过度，再去除分割的素材，最后恢复原素材并添加过度
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel splitCmd = new CommandModel();

            foreach (AddTransitionCommand addTransitionCommand in _lstAddTransitionCommand)
            {
                CommandModel cmd = addTransitionCommand.UnExecute();
                splitCmd.Combine(cmd);
            }

            if (_medisAddCommand != null)
            {
                CommandModel cmd = _medisAddCommand.UnExecute();
                splitCmd.Combine(cmd);
            }

            if (_medisTrimCommand != null)
            {
                CommandModel cmd = _medisTrimCommand.UnExecute();
                splitCmd.Combine(cmd);
            }

            foreach (DeleteTransitionCommand deleteTransitionCommand in _lstDelTransitionCommand)
            {
                CommandModel cmd = deleteTransitionCommand.UnExecute();
                splitCmd.Combine(cmd);
            }

            // Undo seeks back to the cut point and reselects the clip that was split.
            _seekTime = _splitTime;
            Selection = _stClipContent;
            return splitCmd;
        }

        /// <summary>
        /// 计算需要执行命令
        /// 1、原素材前补裁剪，后补裁剪
        /// 2、原素材后补添加素材
        /// 3、第一部分素材添加过度A
        /// 4、原素材后补添加过度B
        /// </summary>
        private void InitCommand()
        {
            _lstAddTransitionCommand = new List<AddTransitionCommand>();
            _lstDelTransitionCommand = new List<DeleteTransitionCommand>();

            int trimInFrame = int.Parse(_stClipContent.In);
            int trimOutFrame = int.Parse(_stClipContent.Out);

            // Worked through: BeginTime 100, EndTime 199, In "0", Out "99", split at 150 gives
            // rightOffset -(199-150+1) = -50, so the kept part ends at frame 49 once the trim adds
            // the offset to Out.
            int rightOffset = -(_stClipContent.EndTime - _splitTime + 1);
            // The true flag marks the trim as part of a split, which changes its reported Tag and
            // its fade calculation argument.
            _medisTrimCommand = new MedisTrimCommand(_stClipContent, 0, rightOffset, _afterExecCmd, true);

            // The new clip starts at the source frame matching the split. With the numbers above
            // this is 150 - 100 + 0 = 50, and it keeps the clip's Out of 99, so the two halves
            // cover frames 0 to 49 and 50 to 99.
            int inFrame = _splitTime - _stClipContent.BeginTime + trimInFrame;
            int outframe = trimOutFrame;
            int insertIndex = _stClipContent.Index + 1;

            // Speed and direction are carried over; the clip counts as reversed when its Resource
            // string starts with a minus sign.
            double speed = ClipHelper.GetSpeed(_stClipContent.Resource);
            bool hasReverse = _stClipContent.Resource.StartsWith("-");
            List<AddFilterContent> lstMdeisEffect = new List<AddFilterContent>();

            // Effects titled volumefadein are left off the new clip; all others are copied into a
            // new list.
            List<AddFilterContent> tmpMdeisEffect = _stClipContent.EffectIds.FindAll(t => { return t.Title != "volumefadein"; });
            if (tmpMdeisEffect.Count > 0)
            {
                lstMdeisEffect.AddRange(tmpMdeisEffect);
            }
            // The new clip gets the same raw model, attributes and type as the clip being split,
            // and goes in at Index + 1.
            _medisAddCommand = new MedisAddCommand(_afterExecCmd, _stClipContent.RawModel
                , lstMdeisEffect
                , _stClipContent.AttributeInfo
                , _stClipContent.AttributeInfo.Brightness
                , _stClipContent.AttributeInfo.Saturation
                , _stClipContent.AttributeInfo.Contrast
                , _stClipContent.AttributeInfo.LUT3D
                , insertIndex
                , speed
                , hasReverse
                , _stClipContent.Type
                , inFrame
                , outframe);

            //处理媒体之前的过度
            HandelTransitionA();

            //处理切割媒体时新增的过度
            HandelTransitionB();
        }

        /// <summary>
        /// 处理之前的过度
        /// </summary>
        private void HandelTransitionA()
        {
            // Re-added one position before the clip.
            int index = _stClipContent.Index - 1;

            AddTransitionContent transitionContent = null;
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                // Looks up with an empty first argument and the clip's ID second;
                // HandelTransitionB uses the reverse order. When nothing is found, no command is
                // added to either list.
                transitionContent = transitionLogic.FindTransition("", _stClipContent.ID);
            }

            if (transitionContent == null)
            {
                return;
            }

            DeleteTransitionCommand deleteCmd = new DeleteTransitionCommand(transitionContent, _afterExecCmd);
            _lstDelTransitionCommand.Add(deleteCmd);

            // The found transition's material, type and duration are reused for re-adding, so
            // deletes and adds come in pairs.
            AddTransitionCommand addCmd = new AddTransitionCommand(transitionContent.RawModel, transitionContent.TransitionType, transitionContent.Duration, index, _afterExecCmd);
            _lstAddTransitionCommand.Add(addCmd);
        }

        /// <summary>
        /// 处理媒体分割后新增生成的过度
        /// </summary>
        private void HandelTransitionB()
        {
            // Re-added at Index + 1, the position where the new clip is inserted.
            int index = _stClipContent.Index + 1;
            AddTransitionContent transitionContent = null;
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                transitionContent = transitionLogic.FindTransition(_stClipContent.ID, "");
            }

            if (transitionContent == null)
            {
                return;
            }

            DeleteTransitionCommand deleteCmd = new DeleteTransitionCommand(transitionContent, _afterExecCmd);
            _lstDelTransitionCommand.Add(deleteCmd);

            AddTransitionCommand addCmd = new AddTransitionCommand(transitionContent.RawModel, transitionContent.TransitionType, transitionContent.Duration, index, _afterExecCmd);
            _lstAddTransitionCommand.Add(addCmd);
        }
    }
}
