/*
 * Wraps a FilterAddCommand for the same clip and material, and passes Execute and UnExecute
 * straight to it. AfterExecuteCmd refreshes the project, lets the inner command send its
 * effect-change notice, and then stores the clip's start seek frame for callers to read.
 */
using SelneTro.Bridge.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Filters
{
    class MedisFilterAddCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private MaterialModel _stMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private FilterAddCommand _effectAddCommand;
        private int _seekFrame;

        public AddClipContent Selection
        {
            // This is null until the inner command has run Execute or UnExecute once.
            get { return _effectAddCommand.Selection; }
        }

        public int SeekFrame
        {
            // This is zero until AfterExecuteCmd has run.
            get { return _seekFrame; }
        }

        public MedisFilterAddCommand(AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            _effectAddCommand = new FilterAddCommand(stClipContent, stMaterial, afterExecCmd);
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _effectAddCommand.AfterExecuteCmd();

            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override Communication.CommandModel Execute()
        {
            return _effectAddCommand.Execute();
        }

        public override Communication.CommandModel UnExecute()
        {
            return _effectAddCommand.UnExecute();
        }
    }
}
