/*
 * Wraps a FilterDeleteCommand for one clip and forwards Execute, UnExecute and AfterCPPCmd to it.
 * After each run it refreshes the project, then tells the caller four things in order: the inner
 * effect-change notice, an after-delete notice and a seek-frame update (both carrying the clip's
 * start seek frame), and a selection that holds only this clip.
 */
using SelneTro.Bridge.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Filters
{
    class MedisFilterDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private FilterDeleteCommand _effectDeleteCommand;

        /// <summary>
        /// The same instance is reused on every run. It is cleared and refilled, so a receiver that
        /// kept it from an earlier callback sees the new contents.
        /// </summary>
        private SelectionEneity _selectionEneity;
        private int _seekFrame;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        public MedisFilterDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            _effectDeleteCommand = new FilterDeleteCommand(stClipContent, afterExecCmd);
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Computed before the callbacks so that both notices below carry the current value.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);

            _effectDeleteCommand?.AfterExecuteCmd();
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.AfterMotionEffectDelete, ClipContent = _stClipContent, SeekTime = _seekFrame});
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.UpdateSeekFrame, SeekTime = _seekFrame });

            SetSelection();
        }
        public override void AfterCPPCmd(string msg)
        {
            _effectDeleteCommand?.AfterCPPCmd(msg);
        }

        public override Communication.CommandModel Execute()
        {
            return _effectDeleteCommand.Execute();
        }

        public override Communication.CommandModel UnExecute()
        {
            return _effectDeleteCommand.UnExecute();
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}
