/*
 * Recomputes an audio clip's fade and volume effects after another edit and can put the earlier
 * values back. The constructor snapshots the clip's current fade-in, fade-out and volume. Execute
 * asks AudioLogic to recompute the effects, and UnExecute writes the snapshot back. Its
 * notification hooks are empty, so the owning commands send any notification themselves.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    internal class TrimEffectCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        /// <summary>
        /// Snapshot taken once in the constructor and never refreshed, so undo restores the
        /// construction-time values even after several runs.
        /// </summary>
        int _fadeIn;
        int _fadeOut;
        double _volumn;
        bool _isSplit;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        #region Construtors

        public TrimEffectCommand(AudioClipContent audioClipContent, bool isSplit, Action<ProjectOperEntity> afterExecCmd)
        {
            this._audioClipContent = audioClipContent;
            this._isSplit = isSplit;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }
       
        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {

        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var commandModel = new CommandModel();
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // isSplit is passed through to AudioLogic; split commands pass true and speed
                // changes pass false.
                var info = audioLogic.UpdateAudioEffects(_audioClipContent, _isSplit);
                commandModel.Combine(info);
            }
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();

            using (AudioLogic audioLogic = new AudioLogic())
            {
                var info = audioLogic.UpdateAudioEffects(_audioClipContent, _fadeIn, _fadeOut, _volumn);
                commandModel.Combine(info);
            }

            return commandModel;
        }
        #endregion

        #region Privet Method
        private void InitCommand()
        {
            GetFaseInOut();
        }

        private void GetFaseInOut()
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The three values are filled through out parameters directly into the snapshot
                // fields.
                audioLogic.GetAudioEffect(_audioClipContent.Effects, out _fadeIn, out _fadeOut, out _volumn);
            }
        }
        #endregion
    }
}
