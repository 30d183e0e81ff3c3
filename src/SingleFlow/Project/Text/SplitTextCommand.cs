/*
 * Splits a text clip at a frame by composing two sub-commands. A trim shortens the original clip's
 * right end, and an add creates a new clip for the part that was cut off. Execute runs the trim
 * and then the add. UnExecute runs them in reverse, removing the added clip before undoing the
 * trim. AfterExecuteCmd calls the sub-commands' follow-ups in the order of the operation just
 * performed, then reports the split with a seek to the split frame. Both sub-commands are built
 * once in the constructor, so every redo replays the same split.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    class SplitTextCommand : BaseCommand
    {
        AddClipContent _stClipContent;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType = null;
        int _splitTime;
        int _seekTime = 0;
        AddTextCommand _addTextCommand;
        TrimTextCommand _trimTextCommand;

        public AddClipContent Selection = null;
        public SplitTextCommand(AddClipContent stClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _splitTime = splitTime;
            this._afterExecCmd = afterExecCmd;
            this.InitCommand();
            // Selection exposes the original clip, which keeps its place as the left part.
            Selection = this._stClipContent;
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // The follow-up order matches the order in which Execute or UnExecute ran the
            // sub-commands.
            if (_executeType == "Execute")
            {
                _trimTextCommand?.AfterExecuteCmd();
                _addTextCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTextCommand?.AfterExecuteCmd();
                _trimTextCommand?.AfterExecuteCmd();
            }
            // Reported in both directions with the split frame as seek time.
            this._afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SplitTextAnimation, SeekTime = _splitTime });
        }

        public override void AfterCPPCmd(string msg)
        {
            _trimTextCommand?.AfterCPPCmd(msg);
            _addTextCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            // Both are null when the split was rejected in InitCommand; an empty model is returned
            // then.
            if (_trimTextCommand == null || _addTextCommand == null)
                return stCmd;

            CommandModel trimModel = _trimTextCommand.Execute();
            stCmd.Combine(trimModel);

            CommandModel addModel = _addTextCommand.Execute();
            stCmd.Combine(addModel);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            if (_trimTextCommand == null || _addTextCommand == null)
                return stCmd;

            // Reverse of Execute: the added right part is removed before the trim is undone.
            CommandModel addModel = _addTextCommand.UnExecute();
            stCmd.Combine(addModel);

            CommandModel trimModel = _trimTextCommand.UnExecute();
            stCmd.Combine(trimModel);

            _seekTime = _splitTime;
            return stCmd;
        }

        private void InitCommand()
        {
            AddClipContent clipContent = _stClipContent;
            // int.Parse throws on a non-numeric BlankLength or Out, so construction fails instead
            // of yielding an empty command.
            int inc = int.Parse(clipContent.BlankLength);
            int out1 = TimeConverter.GetFPSLength(int.Parse(clipContent.Out));
            // Example: BlankLength "100", Out converts to 250 frames, split at 180. Then
            // newTrimOutFrame is 80, rightTrim is 170 and the new clip starts at 100 + 80 = 180.
            int newTrimOutFrame = _splitTime - inc;
            int rightTrim = out1 - newTrimOutFrame;
            // Either part shorter than the minimum frame count leaves both sub-commands null, and
            // then Execute, UnExecute and the follow-ups do nothing.
            if (newTrimOutFrame < TimeConverter.GetMinFPS() || rightTrim < TimeConverter.GetMinFPS())
            {
                return;
            }
            int newStartTimeFrame = inc + newTrimOutFrame;
            // The trim leaves the left edge (0) and pulls the right edge in by rightTrim. The add
            // places the new clip at the split frame with rightTrim length.
            _trimTextCommand = new TrimTextCommand(clipContent, 0, -rightTrim, _afterExecCmd);
            _addTextCommand = new AddTextCommand(clipContent, newStartTimeFrame, rightTrim, _afterExecCmd);
        }
    }
}
