/*
 * Applies one set of transition properties to every transition in the project except the one being
 * edited. At construction it reads all transitions from TransitionLogic.GetAllTransition and
 * builds one EditTransitionCommand for each of the others. Execute merges the children's command
 * models in list order, and UnExecute merges their undo models in reverse. After execution it
 * refreshes the project and lets each child finish, collecting each child's EditTrans result. It
 * then sends through the callback, in order, the collected results with a seek position, a seek
 * update, and a selection holding only the edited transition.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 转场设置应用到所有 命令
    /// </summary>
    class TransitionEditApplyAllCommand : BaseCommand
    {
        /// <summary>
        /// The transition the user edited. It is left out of the batch, its ClipAID anchors the
        /// seek position, and it becomes the selection after execution.
        /// </summary>
        private AddTransitionContent _clipContent;

        private TransitionPropertiesModel _srcEditProperties;
        private TransitionPropertiesModel _desEditProperties;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        /// <summary>
        /// Filled once by InitPropertiesModel in the constructor, so the set of affected
        /// transitions is fixed then. Redo replays the same children.
        /// </summary>
        private List<EditTransitionCommand> _lstEditTransitionCommand;

        private readonly Dictionary<int, TransitionPropertiesModel> _originalTransitionItems = new Dictionary<int, TransitionPropertiesModel>();

        private int _seekFrame;
        /// <summary>
        /// EndTime of the clip found by ClipAID. It is read once in the constructor, before
        /// anything executes, and CalcSeekTime starts from it on every AfterExecuteCmd.
        /// </summary>
        private int _beginTime;

        private SelectionEneity _selectionEneity;

        public TransitionEditApplyAllCommand(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;

            InitCommand();

            FindTransitionSeekTime();

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // Each child's EditTrans is read after that child's AfterExecuteCmd has run. The
            // results are collected in child order and sent as the Tag of the
            // AfterApplyAllTransitionEdit notification.
            List<AddTransitionContent[]> lstArrayResult = new List<AddTransitionContent[]>();
            _lstEditTransitionCommand.ForEach(e =>
            {
                e.AfterExecuteCmd();
                lstArrayResult.Add(e.EditTrans);
            });

            _seekFrame = CalcSeekTime();

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterApplyAllTransitionEdit,
                TransitionContent = _clipContent,
                SeekTime = _seekFrame,
                Tag = lstArrayResult
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekFrame
            });

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            //操作结果返回给UI
            _lstEditTransitionCommand.ForEach(e =>
            {
                e.AfterCPPCmd(msg);
            });
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();
            _lstEditTransitionCommand.ForEach(e =>
            {
                CommandModel cmodel = e.Execute();
                cmd.Combine(cmodel);
            });

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            // Walks the children from last to first, so the edit applied last by Execute is the
            // first one reverted.
            for (int i = _lstEditTransitionCommand.Count - 1; i >= 0; i--)
            {
                EditTransitionCommand cmdEntity = _lstEditTransitionCommand[i];
                var cmodel = cmdEntity.UnExecute();
                cmd.Combine(cmodel);
            }
            return cmd;
        }

        private void InitCommand()
        {
            _lstEditTransitionCommand = new List<EditTransitionCommand>();
            InitPropertiesModel();
        }

        private void InitPropertiesModel()
        {
            List<AddTransitionContent> contents;

            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                contents = transitionLogic.GetAllTransition();
            }

            // For Out_And_In the transitions are visited from last to first, otherwise from first
            // to last. This order fixes the order of the children and therefore of the combined
            // Execute model.
            if (_desEditProperties.TransitionMode == TransitionType.Out_And_In)
            {
                int i = contents.Count();
                while (--i >= 0)
                {
                    AddTransitionContent temParent = contents.ElementAt(i);
                    if (temParent.ID != _clipContent.ID)
                    {
                        // The source model is a snapshot of the target's current Duration and
                        // TransitionType. Every child shares the same _desEditProperties instance
                        // as its destination.
                        TransitionPropertiesModel desEditProperties = new TransitionPropertiesModel(temParent.Duration, temParent.TransitionType, false);
                        _lstEditTransitionCommand.Add(new EditTransitionCommand(temParent, desEditProperties, _desEditProperties, _afterExecCmd, true));
                    }
                }
            }
            else
            {
                contents.ToList().ForEach(t =>
                {
                    AddTransitionContent temParent = t;
                    if (temParent.ID != _clipContent.ID)
                    {
                        TransitionPropertiesModel desEditProperties = new TransitionPropertiesModel(temParent.Duration, temParent.TransitionType, false);
                        _lstEditTransitionCommand.Add(new EditTransitionCommand(temParent, desEditProperties, _desEditProperties, _afterExecCmd, true));
                    }
                });
            }
        }

        private void FindTransitionSeekTime()
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                AddClipContent clipContent = mediaLogic.FindByClipID(_clipContent.ClipAID);
                _beginTime = clipContent.EndTime;
            }
        }

        private int CalcSeekTime()
        {
            // Example: clip ends at 300. Out_And_In with Out "40" gives 300 + 20 = 320, In with In
            // "40" gives 280, and any other type stays at 300. Integer division drops an odd half,
            // so "41" also shifts by 20, and int.Parse throws FormatException on a non-numeric
            // string.
            int seekTime = _beginTime;
            //FMS-3289 取值问题
            if (_clipContent.TransitionType == TransitionType.Out_And_In)
            {
                seekTime += int.Parse(_clipContent.Out) / 2;
            }
            else if (_clipContent.TransitionType == TransitionType.In)
            {
                seekTime -= int.Parse(_clipContent.In) / 2;
            }
            return seekTime;
        }

        /// <summary>
        /// 设置选中的对象
        /// </summary>
        private void SetSelection()
        {
            // The selection is replaced by only the edited transition, even though the other
            // transitions changed too.
            _selectionEneity.Clear();
            _selectionEneity.AddTransitions.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}
