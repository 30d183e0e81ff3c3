/*
 * Changes a clip's reverse setting with MediaLogic.SetClipReverse, using a length worked out once
 * when the command is built. Doing and undoing make the same call. After each run the project is
 * refreshed and the seek time is recomputed. The callback then gets the reverse result, a seek
 * update and the clip as selection.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class MedisReverseEditCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private int _materialLength;
        private Action<ProjectOperEntity> _afterExecCmd;
        private SelectionEneity _selectionEneity;
        private int _seekTime;
        public MedisReverseEditCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            // Taken in the constructor, before any change, so both directions pass the same
            // length.
            _materialLength = GetSpeedPropertyLength();

            // Usage is recorded only when the clip's resource is not already marked reversed at
            // construction; for an already reversed clip nothing is logged.
            if (!stClipContent.Resource.GetIsReverse())
            {
                _userOperate?.GeneralOperate("reverse", "Video Reverse:" + _stClipContent.RawModel.FileName, false);
                _gAService.RecordBehavior(new MaterialReverseModel(true));
            }

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.AfterMedisReverse, ClipContent = _stClipContent, SeekTime = _seekTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UpdateSeekFrame, ClipContent = _stClipContent, SeekTime = _seekTime });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            return SetReverse();
        }

        public override CommandModel UnExecute()
        {
            // Undo issues the same call with the same length as Execute; this command stores no
            // earlier state of its own.
            return SetReverse();
        }

        private int GetSpeedPropertyLength()
        {
            // The helper is given speed 0 here, not the clip's current speed.
            return ClipHelper.GetSpeedPropertyLength(_stClipContent, speed:0);
        }

        private CommandModel SetReverse()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.SetClipReverse(_stClipContent, _materialLength);
            }
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}
