/*
 * Trims the edges of an audio clip and refits its fade and volume effects as one undoable command.
 * Both children are built in the constructor, so the effect command takes its snapshot of fade-in,
 * fade-out and volume before any trim runs. Execute and UnExecute both run the clip trim first and
 * the effect update second, then set SeekFrame from the clip's times.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class TrimAudioAndEffectCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        int _leftChanged;
        int _rightChanged;
        bool _isSplit;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        TrimAudioCommand _trimAudioCommand;
        TrimEffectCommand _trimAudioEffectCommand;
        int _seekFrame;
        /// <summary>
        /// Frame to seek to after the last run: the clip's EndTime when the right edge was changed,
        /// otherwise its BeginTime. It stays 0 until Execute or UnExecute runs.
        /// </summary>
        public int SeekFrame { get { return _seekFrame; }  }

        #region Construtors
        public TrimAudioAndEffectCommand(AudioClipContent audioClipContent, int leftChanged, int rightChanged, bool isSplit, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _isSplit = isSplit;
            _afterExecCmd = afterExecCmd;

            InitCommand();
        }
        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            // Only the trim command is forwarded, because the effect command's hooks do nothing.
            _trimAudioCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
            _trimAudioCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var commandModel = new CommandModel();
            
            if(_trimAudioCommand!=null)
            {
                var info = _trimAudioCommand.Execute();
                commandModel.Combine(info);
            }           

            if(_trimAudioEffectCommand != null)
            {
                var info = _trimAudioEffectCommand.Execute();
                commandModel.Combine(info);
            }
            // Read after both children have run, so the value reflects the clip's times after this
            // step. A nonzero right change, such as -220 from a split, picks the end.
            _seekFrame = _audioClipContent.ClipData.BeginTime;
            if (_rightChanged != 0)
            {
                _seekFrame = _audioClipContent.ClipData.EndTime;
            }
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();

            if (_trimAudioCommand != null)
            {
                // Undo keeps the same order as Execute: the clip is restored first, then the
                // effect snapshot is written back.
                var info = _trimAudioCommand.UnExecute();
                commandModel.Combine(info);
            }

            if (_trimAudioEffectCommand != null)
            {
                var info = _trimAudioEffectCommand.UnExecute();
                commandModel.Combine(info);
            }
            _seekFrame = _audioClipContent.ClipData.BeginTime;
            if (_rightChanged != 0)
            {
                _seekFrame = _audioClipContent.ClipData.EndTime;
            }
            return commandModel;
        }
        #endregion

        #region Privet Method

        private void InitCommand()
        {
            _trimAudioCommand = new TrimAudioCommand(this._audioClipContent, _leftChanged, _rightChanged, _afterExecCmd);
            _trimAudioEffectCommand = new TrimEffectCommand(this._audioClipContent, _isSplit, _afterExecCmd);
        }


        #endregion
    }
}
