/*
 * Removes a motion effect, and restores it on undo, by delegating both directions to a
 * MotionDeleteCommand. After each run it refreshes the project and recomputes the seek frame. It
 * then reports to the callback in a fixed order: the delete result, a seek update, then the clip
 * as the new selection.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class MedisMotionDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private MotionDeleteCommand _motionDeleteCommand;
        private int _seekFrame;
        /// <summary>
        /// One selection object is kept and cleared before each use, so every SetSelection call
        /// reports only this clip.
        /// </summary>
        private SelectionEneity _selectionEneity;
        public int SeekFrame => _seekFrame;

        public MedisMotionDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            _motionDeleteCommand = new MotionDeleteCommand(stClipContent, afterExecCmd);
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _motionDeleteCommand?.AfterExecuteCmd();
            // The seek frame must be computed before the two notifications below, because both
            // carry it.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.AfterMotionEffectDelete, ClipContent = _stClipContent, SeekTime = _seekFrame });
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UpdateSeekFrame, SeekTime = _seekFrame });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            // Messages are passed to the inner delete command unchanged.
            _motionDeleteCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            // Both directions return the inner command's result as is; this wrapper adds nothing
            // to the command model.
            return _motionDeleteCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _motionDeleteCommand.UnExecute();
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}
