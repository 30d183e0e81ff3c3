/*
 * Moves a transition to another clip index by pairing a DeleteTransitionCommand for the current
 * transition with an AddTransitionCommand. The add command recreates the transition at the target
 * index from the same raw model, type and duration. Execute deletes and then adds; UnExecute
 * undoes the add first and then the delete, so the original returns only after the copy is gone.
 * Post-execute steps follow the order of the direction just run. The callback then gets the move
 * result, a seek update and the selected transition.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class MoveTransitionCommand : BaseCommand
    {
        private AddTransitionContent _transitionContent;
        private int _toIndex;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Built together with the add command in InitCommand, from the constructor, before any
        /// run.
        /// </summary>
        private DeleteTransitionCommand _deleteTransitionCommand;
        private AddTransitionCommand _addTransitionCommand;
        private SelectionEneity _selectionEneity;
        private int _seekTime;
        public MoveTransitionCommand(AddTransitionContent transitionContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            _transitionContent = transitionContent;
            _toIndex = toIndex;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            AddTransitionContent select = _transitionContent;
            // After a move the selection is the transition the add command created; after undo it
            // is the original content passed in.
            if (_executeType == "Execute")
            {
                _deleteTransitionCommand?.AfterExecuteCmd();
                _addTransitionCommand?.AfterExecuteCmd();
                select = _addTransitionCommand.Selection;
            }
            else
            {
                _addTransitionCommand?.AfterExecuteCmd();
                _deleteTransitionCommand?.AfterExecuteCmd();
            }

            // Starts from the delete command's seek frame and is replaced by the add command's
            // seek frame after Execute.
            _seekTime = _deleteTransitionCommand.SeekFrame;
            if (_executeType == "Execute")
            {
                _seekTime = _addTransitionCommand.SeekFrame;
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.AfterTransitionMove, TransitionContent = select, SeekTime = _seekTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UpdateSeekFrame, SeekTime = _seekTime });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            // Messages go to both sub-commands, delete first, whatever the last direction was.
            _deleteTransitionCommand?.AfterCPPCmd(msg);
            _addTransitionCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            if (_deleteTransitionCommand != null)
            {
                var result = _deleteTransitionCommand.Execute();
                stCommand.Combine(result);
            }
            if (_addTransitionCommand != null)
            {
                var result = _addTransitionCommand.Execute();
                stCommand.Combine(result);
            }
            return stCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            // This is the reverse of Execute's order: the added copy is removed before the deleted
            // original is restored.
            if (_addTransitionCommand != null)
            {
                var result = _addTransitionCommand.UnExecute();
                stCommand.Combine(result);
            }
            if (_deleteTransitionCommand != null)
            {
                var result = _deleteTransitionCommand.UnExecute();
                stCommand.Combine(result);
            }
            return stCommand;
        }

        private void InitCommand()
        {
            _deleteTransitionCommand = new DeleteTransitionCommand(_transitionContent, _afterExecCmd);
            _addTransitionCommand = new AddTransitionCommand(_transitionContent.RawModel, _transitionContent.TransitionType, _transitionContent.Duration, _toIndex, _afterExecCmd, true, false);
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            if (_executeType == "Execute")
            {
                // Uses the same Execute/UnExecute rule as the AfterTransitionMove notification, so
                // both report the same transition.
                _selectionEneity.AddTransitions.Add(_addTransitionCommand.Selection);
            }
            else
            {
                _selectionEneity.AddTransitions.Add(_transitionContent);
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}
