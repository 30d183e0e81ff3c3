/*
 * Wraps AudioEditCommand so that an audio gain or fade edit also moves the preview and reselects
 * the clip. Execute, UnExecute and AfterCPPCmd delegate to the inner command. AfterExecuteCmd lets
 * the inner command refresh the project and send its own notice, then sends this class's notices.
 * The first call after construction is treated differently from later ones, tracked by
 * _firstExecute.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    class MedisAudioEditCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private AudioEditCommand _audioEditCommand;

        private SelectionEneity _selectionEneity;
        private int _seekTime;
        
        /// <summary>
        /// Starts true. On the first AfterExecuteCmd it makes SeekTime -1, suppresses the
        /// UpdateSeekFrame notice and sends the selection with UpdateSelectionEdit false.
        /// </summary>
        private bool _firstExecute = true;

        /// <summary>
        /// 更改音频效果
        /// </summary>
        /// <param name="stClipContent"></param>
        /// <param name="srcPropertiesModel"></param>
        /// <param name="changePropertiesModel"></param>
        /// <param name="afterExecCmd"></param>
        public MedisAudioEditCommand(AddClipContent stClipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._afterExecCmd = afterExecCmd;

            this._audioEditCommand = new AudioEditCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // The inner command sends its MedisBscAudioChange notice, carrying the closed-audio
            // flag, before the notices below.
            _audioEditCommand.AfterExecuteCmd();
            // The seek time is computed on every call, but the first call sends -1 in its place.
            // For example, the first call sends SeekTime -1, while an undo afterwards sends the
            // computed value plus an UpdateSeekFrame notice.
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterMedisAudioEdit,
                ClipContent = _stClipContent,
                SeekTime = _firstExecute ? -1 : _seekTime
            });

            if(!_firstExecute)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.UpdateSeekFrame,
                    SeekTime = _seekTime
                });
            }

            // This flag is cleared after the first notice and its selection, so every later redo and
            // undo counts as a replay.
            SetSelection();
            _firstExecute = false;
        }



        public override void AfterCPPCmd(string msg)
        {
            _audioEditCommand.AfterCPPCmd(msg);
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            return _audioEditCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _audioEditCommand.UnExecute();
        }

        /// <summary>
        /// 通知主线程，设置选中媒体
        /// </summary>
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            // The property is set true and then turned back to false only on the first call. It is
            // read before the caller clears _firstExecute.
            _selectionEneity.UpdateSelectionEdit = true;
            if(_firstExecute)
            {
                _selectionEneity.UpdateSelectionEdit = false;
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}
