/*
 * Moves a clip from its current index to a target index as one undoable composite command. At
 * construction it builds child commands: a MoveMediaCommand, deletions for transitions next to the
 * moved clip and the target clip, and text/animation time updates or deletions that TrackLogic
 * reports for this move. Execute runs the transition deletions, then the move, then the text and
 * animation children. UnExecute undoes the move first and restores transitions last. Both merge
 * every child's command model into one result, then recompute transition relation indexes and
 * rebuild all video transitions. AfterExecuteCmd forwards to the children, then notifies the seek
 * position and the selection.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 媒体移动
    /// 移动媒体，修改文本动画时间，删除文本动画，删除转场（与文本、动画一样，撤销的操作）
    /// </summary>
    class MediaMoveCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _toIndex;
        /// <summary>
        /// This field copies clipContent.Index at construction, so it keeps the source position
        /// even if the clip's Index changes later.
        /// </summary>
        private int _srcIndex;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        private MoveMediaCommand _moveMediaCommand;
        /// <summary>
        /// These child lists are filled once by InitCommand and replayed unchanged on every Execute
        /// and UnExecute. Later project changes do not rebuild them.
        /// </summary>
        private List<DeleteTransitionCommand> _lstDeleteTransitionCommand;
        private List<UpdateTextAnimationBeginEndTimeCommand> _lstUpdateTextAnimationCommand;
        private List<Text.DeleteTextCommand> _lstDeleteTextCommand;
        private List<Animation.DeleteAnimationCommand> _lstDeleteAnimationCommand;

        private int _transitionEndTime;
        private SelectionEneity _selectionEneity;
        private int _seekTime;

        /// <summary>
        /// toIndex is the destination position. The source position is taken from
        /// clipContent.Index.
        /// </summary>
        public MediaMoveCommand(AddClipContent clipContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            this._clipContent = clipContent;
            this._toIndex = toIndex;
            this._srcIndex = clipContent.Index;
            this._afterExecCmd = afterExecCmd;
            _transitionEndTime = _clipContent.BeginTime;

            // InitCommand must run after the fields above are set, because it builds the children
            // from them. It queries TransitionLogic and TrackLogic at construction time, so the
            // children describe the layout before the move.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 执行命令成功
        /// （不能删除文本和动画，通知主线程）
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // After Execute, the move is notified last, after the transition, text-update,
            // text-delete and animation-delete children. After UnExecute, the move is notified
            // first and transitions last. Null entries are skipped in both branches.
            if (_executeType == "Execute")
            {
                foreach (var item in _lstDeleteTransitionCommand)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    item.AfterExecuteCmd();
                }

                foreach (var item in _lstUpdateTextAnimationCommand)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    item.AfterExecuteCmd();
                }

                foreach (var item in _lstDeleteTextCommand)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    item.AfterExecuteCmd();
                }

                foreach (var item in _lstDeleteAnimationCommand)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    item.AfterExecuteCmd();
                }

                _moveMediaCommand?.AfterExecuteCmd();
            }
            else
            {
                _moveMediaCommand?.AfterExecuteCmd();

                foreach (var item in _lstUpdateTextAnimationCommand)
                {
                    item?.AfterExecuteCmd();
                }

                foreach (var item in _lstDeleteTextCommand)
                {
                    item?.AfterExecuteCmd();
                }

                foreach (var item in _lstDeleteAnimationCommand)
                {
                    item?.AfterExecuteCmd();
                }

                foreach (var item in _lstDeleteTransitionCommand)
                {
                    item?.AfterExecuteCmd();
                }
            }

            // The seek time is computed after all children have been notified. The same value goes
            // into both the AfterMedisMove and UpdateSeekFrame notices.
            _seekTime = Unitity.CalcBeginSeekTime(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterMedisMove,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            });
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime
            });

            // Selection is sent last, so listeners get the moved clip as the selection after the
            // seek notices.
            SetSelection();

        }

        /// <summary>
        /// 执行命令成功
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {
            // Forwards the message to every child in the same group order as Execute, except that
            // the move comes last here, not second.
            foreach (var item in _lstDeleteTransitionCommand)
            {
                item?.AfterCPPCmd(msg);
            }

            foreach (var item in _lstUpdateTextAnimationCommand)
            {
                item?.AfterCPPCmd(msg);
            }

            foreach (var item in _lstDeleteTextCommand)
            {
                item?.AfterCPPCmd(msg);
            }

            foreach (var item in _lstDeleteAnimationCommand)
            {
                item?.AfterCPPCmd(msg);
            }

            _moveMediaCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            // Transition deletions run before the move, and text and animation changes run after
            // it. Each child's model is merged through Combine in that order.
            foreach (var item in _lstDeleteTransitionCommand)
            {
                var itemCmd = item.Execute();
                stCmd.Combine(itemCmd);
            }

            if (_moveMediaCommand != null)
            {
                CommandModel moveMediaCmd = _moveMediaCommand.Execute();
                stCmd.Combine(moveMediaCmd);
            }

            foreach (var item in _lstUpdateTextAnimationCommand)
            {
                var itemCmd = item.Execute();
                stCmd.Combine(itemCmd);
            }
            foreach (var item in _lstDeleteTextCommand)
            {
                var itemCmd = item.Execute();
                stCmd.Combine(itemCmd);
            }
            foreach (var item in _lstDeleteAnimationCommand)
            {
                var itemCmd = item.Execute();
                stCmd.Combine(itemCmd);
            }

            //设置正确的关联索引
            UpdateTransitionRelationIndex();
            //执行完删除转场后，需要重新设置视频转场
            stCmd.Combine(UpdateAllVideoTransition());

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();

            // UnExecute reverses Execute only at the group level: the move is undone first and
            // deleted transitions are restored last. Within each list the items still run in
            // forward order.
            if (_moveMediaCommand != null)
            {
                CommandModel moveMediaCmd = _moveMediaCommand.UnExecute();
                stCmd.Combine(moveMediaCmd);
            }

            foreach (var item in _lstUpdateTextAnimationCommand)
            {
                var itemCmd = item.UnExecute();
                stCmd.Combine(itemCmd);
            }
            foreach (var item in _lstDeleteTextCommand)
            {
                var itemCmd = item.UnExecute();
                stCmd.Combine(itemCmd);
            }
            foreach (var item in _lstDeleteAnimationCommand)
            {
                var itemCmd = item.UnExecute();
                stCmd.Combine(itemCmd);
            }

            foreach (var item in _lstDeleteTransitionCommand)
            {
                var itemCmd = item.UnExecute();
                stCmd.Combine(itemCmd);
            }
            //设置正确的关联索引
            UpdateTransitionRelationIndex();
            //执行完删除转场后，需要重新设置视频转场
            stCmd.Combine(UpdateAllVideoTransition());

            return stCmd;
        }

        private void InitCommand()
        {
            // The move child is created before the transition and text lookups and gets the same
            // callback as this command.
            _moveMediaCommand = new MoveMediaCommand(_clipContent, _toIndex, _afterExecCmd);
            InitTransitionCommand();
            InitTextAnimationCommand();
        }

        /// <summary>
        /// 取得目标视频文件
        /// </summary>
        /// <returns></returns>
        private AddClipContent GetTargetClip()
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // Returns the clip that currently sits at _toIndex, before the move, as found by
                // MediaLogic.FindByIndex.
                var target=mediaLogic.FindByIndex(_toIndex);
                return target;
            }
        }

        /// <summary>
        /// 删除转场后，转场也会有变化，如果有转场，在这里一定需要删除转场
        /// </summary>
        private void InitTransitionCommand()
        {
            _lstDeleteTransitionCommand = new List<DeleteTransitionCommand>();
            List<AddTransitionContent> lstTransition = new List<AddTransitionContent>();
            using (TransitionLogic transLogic = new TransitionLogic())
            {
                // Two lookups, with the moved clip's ID as the first or the second argument,
                // collect the transitions on either side of the moved clip, if any exist.
                var upTrans = transLogic.FindTransition(_clipContent.ID, "");
                if (upTrans != null)
                {
                    lstTransition.Add(upTrans);
                }

                var nextTrans = transLogic.FindTransition("", _clipContent.ID);
                if (nextTrans != null)
                {
                    lstTransition.Add(nextTrans);
                }

                //修转场后移动文本，没找到下级转场（因为当前找的是移动媒体后的）
                var stTarget = GetTargetClip();
                // A move to a lower index (for example from 5 to 2) adds the transition found with
                // the target's ID as the second argument. Any other move, including an equal
                // index, uses the target ID as the first argument. Contains skips a transition
                // that is already collected.
                if (_toIndex < _srcIndex)
                {
                    var upTarget = transLogic.FindTransition("", stTarget.ID);
                    if (upTarget != null && !lstTransition.Contains(upTarget))
                    {
                        lstTransition.Add(upTarget);
                    }
                }
                else
                {
                    var nextTarget = transLogic.FindTransition(stTarget.ID, "");
                    if (nextTarget != null && !lstTransition.Contains(nextTarget))
                    {
                        lstTransition.Add(nextTarget);
                    }
                }

                foreach (var item in lstTransition)
                {
                    // One DeleteTransitionCommand is created per collected transition, in
                    // collection order: the moved clip's neighbors first, then the target's.
                    _lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(item, _afterExecCmd));
                }
            }
        }

        //# 20201125 从数据确认上一段视频是否有转场
        private void FindUpNextTransition(AddClipContent clipContent, List<AddTransitionContent> lstTransition, TransitionLogic transLogic)
        {
            var upTrans = transLogic.FindTransition(_clipContent.ID, "");
            if (upTrans != null)
            {
                lstTransition.Add(upTrans);
                _lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(upTrans, _afterExecCmd));
            }
            //如果下一段有转场，那么此命令也需要删除转场，否则撤销删除媒体的时候，设置文本数据报错
            var nextTrans = transLogic.FindTransition("", _clipContent.ID);
            if (nextTrans != null && !lstTransition.Contains(nextTrans))
            {
                lstTransition.Add(nextTrans);
                _lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(nextTrans, _afterExecCmd));
            }
        }

        private void InitTextAnimationCommand()
        {
            _lstUpdateTextAnimationCommand = new List<UpdateTextAnimationBeginEndTimeCommand>();
            _lstDeleteTextCommand = new List<Text.DeleteTextCommand>();
            _lstDeleteAnimationCommand = new List<Animation.DeleteAnimationCommand>();

            List<TextAnimationEntity> lst = new List<TextAnimationEntity>();
            using(TrackLogic trackLogic=new TrackLogic())
            {
                //删除转场后，转场如果创建文本动画则需要删除文本动画 8.0修改为数据处理，为了避免前台判断文本在后面删除不添加到图键（包括删除之一动画和文字）
                lst = trackLogic.FindTextAnimationChangeByMoveMedia(_srcIndex, _toIndex);
            }

            lst.ForEach(t =>
            {
                // UpdateTime entries become time-update commands with the entity's new begin and
                // end times. Delete entries are split by material type into text or animation
                // deletions. Entries with any other action or material type add no command.
                if (t.Action == TextAnimationAction.UpdateTime)
                {
                    _lstUpdateTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Delete)
                {
                    //删除文本和动画，会删除和转场一样的转场，图片库id。如果清除转场，不需要执行此命令
                    if (t.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Text)
                    {
                        _lstDeleteTextCommand.Add(new Text.DeleteTextCommand(t.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Animation)
                    {
                        _lstDeleteAnimationCommand.Add(new Animation.DeleteAnimationCommand(t.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        /// <summary>
        /// 删除转场操作后，视频的RelationId，RalationIndex都会变化，需要更新RelationId，RalationIndex正确的值。
        /// </summary>
        private void UpdateTransitionRelationIndex()
        {
            using(TrackLogic trackLogic=new TrackLogic())
            {
                trackLogic.UpdateTransitionRelationIndex();
            }
        }

        private void SetSelection()
        {
            // The same SelectionEneity instance is cleared and reused on every call, so it ends up
            // holding only the moved clip.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }

        /// <summary>
        /// Asks TransitionLogic to rebuild every video transition and returns that command model.
        /// Both Execute and UnExecute merge it in last.
        /// </summary>
        private CommandModel UpdateAllVideoTransition()
        {
            using (TransitionLogic transLogic = new TransitionLogic())
            {
                return transLogic.UpdateAllVideoTransition();
            }
        }
    }
}
