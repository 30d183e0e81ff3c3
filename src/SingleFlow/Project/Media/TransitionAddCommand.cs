/*
 * Adds or replaces a single transition between two given clips by wrapping one
 * AddTransitionCommand built at construction. Execute and UnExecute pass through to it.
 * AfterExecuteCmd refreshes the project, lets the inner command report through the callback, and
 * then copies its seek frame.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class TransitionAddCommand : BaseCommand
    {
        //
        //          Act 267 ~ 600 
        //  ClipA[0 ~ 266] + ClipB[267 ~ 600]  ==
        //          Act 267 ~ 600 
        //              ||
        //          Act 267 ~ 600 
        //  ClipA[0 ~ 216] + Transition[217 ~ 316] + ClipB[317 ~ 600]
        //          Act 317 ~ 600 
        //
        public AddTransitionContent Selection
        {
            get
            {
                // Null until the inner command has executed.
                return _addTransitionCommand.Selection;
            }
        }

        public int SeekFrame { get { return _seekFrame; } }

        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private AddClipContent _stClipContentA;
        private AddClipContent _stClipContentB;
        private MaterialModel _stMaterial;
        private TransitionType _tranType;
        /// <summary>
        /// Whole frames here; it is widened to the inner command's double duration.
        /// </summary>
        private int _duration;
        private int _index;

       
        private AddTransitionCommand _addTransitionCommand;
        private int _seekFrame;

        public TransitionAddCommand(
            AddClipContent stClipContentA, AddClipContent stClipContentB,
            MaterialModel stMaterial, TransitionType tranType, int duration, int index, Action<ProjectOperEntity> afterExecCmd)
        {
            _stClipContentA = stClipContentA;
            _stClipContentB = stClipContentB;
            _stMaterial = stMaterial;
            _tranType = tranType;
            _duration = duration;
            _index = index;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }

        #region 公共方法

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _addTransitionCommand?.AfterExecuteCmd();
            // Read only after the inner AfterExecuteCmd has recomputed the seek frame; reading it
            // earlier would give the previous value.
            _seekFrame = _addTransitionCommand.SeekFrame;
        }

        public override void AfterCPPCmd(string msg)
        {
            _addTransitionCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var rtnCmd = new CommandModel();
            if (_addTransitionCommand != null)
            {
                var cmd = _addTransitionCommand.Execute();
                rtnCmd.Combine(cmd);
            }
            return rtnCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var rtnCmd = new CommandModel();
            if (_addTransitionCommand != null)
            {
                var cmd = _addTransitionCommand.UnExecute();
                rtnCmd.Combine(cmd);
            }
            return rtnCmd;
        }
        #endregion

        #region 保护方法

        
        private void InitCommand()
        {
            // Not a batch update, so the inner command invokes the callback itself each time
            // AfterExecuteCmd runs.
            _addTransitionCommand =
                new AddTransitionCommand(
                    _stClipContentA,
                    _stClipContentB,
                    _stMaterial,
                    _tranType,
                    _duration,
                    _index,
                    _afterExecCmd,
                    false);
        }

        #endregion
    }
}
