/*
 * Wraps a MotionAddCommand so that doing and undoing go straight to it. After a run, the wrapper
 * refreshes the project, lets the inner command run its own post-step, and then computes a seek
 * frame for the clip.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 素材添加运动效果
    /// </summary>
    internal class MedisMotionAddCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private MaterialModel _stMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private MotionAddCommand _motionAddCommand;
        private int _seekFrame;

        /// <summary>
        /// Reads the selection from the inner command, so it shows whatever that command set during
        /// its own post-execute step.
        /// </summary>
        public AddClipContent Selection => _motionAddCommand.Selection;
        public int SeekFrame => _seekFrame;

        public MedisMotionAddCommand(AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            _motionAddCommand = new MotionAddCommand(stClipContent, stMaterial, afterExecCmd);
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _motionAddCommand.AfterExecuteCmd();
            // Computed only here, after the inner command's post-step, so SeekFrame stays 0 until
            // AfterExecuteCmd has run once.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            return _motionAddCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _motionAddCommand.UnExecute();
        }
    }
}
