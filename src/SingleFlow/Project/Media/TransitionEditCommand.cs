/*
 * Edits a single transition by wrapping one EditTransitionCommand and passing Execute, UnExecute
 * and AfterCPPCmd straight to it. After execution it refreshes the project and lets the child
 * finish. It then derives a seek position from the child's SeekFrame and the transition's type and
 * lengths. The callback receives, in order, an AfterTransitionEdit notification with the
 * transition, an UpdateSeekFrame with the same position, and a selection containing only this
 * transition.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 转场设置
    /// </summary>
    class TransitionEditCommand : BaseCommand
    {
        private AddTransitionContent _clipContent;

        private TransitionPropertiesModel _srcEditProperties;
        private TransitionPropertiesModel _desEditProperties;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        private EditTransitionCommand _editTransitionCommand;

        private SelectionEneity _selectionEneity;

        private int _seekTime;

        public TransitionEditCommand(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;

            _editTransitionCommand = new EditTransitionCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd, false);

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            _editTransitionCommand?.AfterExecuteCmd();
            // Computed only after the child's AfterExecuteCmd has run, since it starts from the
            // child's SeekFrame.
            _seekTime = CalcSeekTime();

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterTransitionEdit,
                TransitionContent = _clipContent,
                SeekTime = _seekTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime
            });

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            //操作结果返回给UI
            _editTransitionCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            // The child's model is returned unchanged, so UnExecute reverts exactly what the child
            // applied.
            return _editTransitionCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _editTransitionCommand.UnExecute();
        }

        private int CalcTranOut(AddTransitionContent transition)
        {
            int startTime = 0;
            switch (transition.TransitionType)
            {
                case TransitionType.None: break;
                case TransitionType.In:
                    {
                        startTime = -int.Parse(transition.In) / 2;
                        break;
                    }
                case TransitionType.Out_And_In:
                    {
                        startTime = int.Parse(transition.Out) / 2;
                        break;
                    }
            }

            return startTime;
        }

        private int CalcSeekTime()
        {
            // Example: SeekFrame 500. Out_And_In with Out "30" gives 515, In with In "30" gives
            // 485, and None leaves 500. Integer division turns "31" into a shift of 15, and a
            // non-numeric string makes int.Parse throw.
            int seekTime = _editTransitionCommand.SeekFrame;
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
            // The previous selection is cleared, so the UI ends up with this transition alone
            // selected.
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
