/*
 * Moves the left and right edges of an audio clip by given amounts as an undoable command. Execute
 * passes the two deltas to AudioLogic.TrimAudio and UnExecute passes them negated, so undo depends
 * on TrimAudio reversing itself when given opposite deltas. Both directions send the same
 * AudioTrim notification.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.ProjectService;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class TrimAudioCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        /// <summary>
        /// Signed edge changes, kept unchanged and used by both directions.
        /// </summary>
        int _leftChanged;
        int _rightChanged;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        #region Construtors

        public TrimAudioCommand(AudioClipContent audioClipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd)
        {
            this._audioClipContent = audioClipContent;
            this._leftChanged = leftChanged;
            this._rightChanged = rightChanged;
            _afterExecCmd = afterExecCmd;
        }
        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AudioTrim,
                AudioClipContent = _audioClipContent
            });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var commandModel = new CommandModel();
            Trim(_leftChanged, _rightChanged, commandModel);
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();

            // For example, left 0 and right -220 on Execute become left 0 and right 220 here.
            Trim(-_leftChanged, -_rightChanged, commandModel);

            return commandModel;
        }
        #endregion

        #region Privet Method
        /// <summary>
        /// 剪切（左右两端剪切）音频
        /// </summary>
        /// <param name="left">左边剪或不剪</param>
        /// <param name="right">右边一边剪或不剪</param>
        void Trim(int left, int right, CommandModel stCmd)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The result is merged into the CommandModel passed in, which Execute and
                // UnExecute create fresh on each run.
                var info = audioLogic.TrimAudio(this._audioClipContent, left, right);
                stCmd.Combine(info);
            }
        }
        #endregion
    }
}
