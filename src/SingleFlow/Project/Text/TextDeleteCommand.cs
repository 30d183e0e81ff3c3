/*
 * Deletes several text clips as one undoable step by wrapping one DeleteTextCommand per clip. The
 * clips are sorted by Index at construction. Execute deletes from the highest index down, and
 * UnExecute restores from the lowest index up; AfterExecuteCmd follows the same order. SeekFrame
 * comes from the lowest-index clip's sub-command in both directions. An empty list gives empty
 * command models and leaves SeekFrame at its previous value.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    class TextDeleteCommand : BaseCommand
    {
        List<AddClipContent> _lstClipContent;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType = null;
        List<DeleteTextCommand> _lstCommand;
        int _seekFrame = 0;

        public int SeekFrame { get => _seekFrame; }

        public TextDeleteCommand(List<AddClipContent> lstClipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            // OrderBy builds a new sorted list, so the caller's list order is left unchanged.
            _lstClipContent = lstClipContent.OrderBy(t => t.Index).ToList();
            this._afterExecCmd = afterExecCmd;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            if (_executeType == "Execute")
            {
                // Follow-ups mirror Execute's reverse order; after UnExecute they run forward.
                for (int i = _lstCommand.Count - 1; i >= 0; i--)
                {
                    _lstCommand[i].AfterExecuteCmd();
                }
            }
            else
            {
                foreach (DeleteTextCommand command in _lstCommand)
                {
                    command.AfterExecuteCmd();
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (DeleteTextCommand command in _lstCommand)
            {
                command.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stRtn = new CommandModel();

            // Deletes run from the highest index down; UnExecute restores in the opposite order.
            for (int i = _lstCommand.Count - 1; i >= 0; i--)
            {
                DeleteTextCommand command = _lstCommand[i];
                CommandModel model1 = command.Execute();
                stRtn.Combine(model1);

                // Here index 0 is the last iteration. Example: clips with Index 2, 5, 7 are
                // deleted as 7, 5, 2, and the seek frame comes from clip 2.
                if (i == 0)
                {
                    _seekFrame = command.SeekFrame;
                }
            }


            return stRtn;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stRtn = new CommandModel();

            for (int i = 0; i < _lstCommand.Count; i++)
            {
                DeleteTextCommand command = _lstCommand[i];
                CommandModel model1 = command.UnExecute();
                stRtn.Combine(model1);

                // In UnExecute index 0 is the first iteration, but it is still the lowest-index
                // clip, as in Execute.
                if (i == 0)
                {
                    _seekFrame = command.SeekFrame;
                }
            }

            return stRtn;
        }

        private void InitCommand()
        {
            _lstCommand = new List<DeleteTextCommand>();
            foreach (AddClipContent clipContent in _lstClipContent)
            {
                _lstCommand.Add(new DeleteTextCommand(clipContent, _afterExecCmd));
            }
        }
    }
}
