/*
 * Changes an audio clip's gain, fade-in and fade-out as an undoable command. The constructor turns
 * the before and after edit models into two property snapshots. Execute applies the after snapshot
 * and UnExecute applies the before snapshot, both through the same AudioLogic call, and each
 * returns its own CommandModel. AfterExecuteCmd sends the same AudioEdit notification in both
 * directions, so the notification does not tell which direction ran.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class EditAudioCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        string _executeType;
        /// <summary>
        /// Values to restore on undo, taken from the edit model as it stood before the change.
        /// </summary>
        AudioPropertiesStruct _srcAudio;
        /// <summary>
        /// Values applied on Execute, taken from the target edit model.
        /// </summary>
        AudioPropertiesStruct _changeAudio;
        AudioEditPropertiesModel _srcEditProperties;
        AudioEditPropertiesModel _desEditProperties;
        Action<ProjectOperEntity> _afterExecCmd;
        #region Construtors

        public EditAudioCommand(AudioClipContent audioClipContent,
            AudioEditPropertiesModel srcEditProperties, AudioEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;

            // VolumeGain is held as text in the edit models and parsed here. A non-numeric gain
            // makes double.Parse throw, so the command is never built. Parsing follows the current
            // culture's number format.
            this._srcAudio = new AudioPropertiesStruct()
            {
                Gain = double.Parse(_srcEditProperties.VolumeGain),
                FadeIn = _srcEditProperties.FadeIn,
                FadeOut = _srcEditProperties.FadeOut,
            };
            this._changeAudio = new AudioPropertiesStruct()
            {
                Gain = double.Parse(_desEditProperties.VolumeGain),
                FadeIn = _desEditProperties.FadeIn,
                FadeOut = _desEditProperties.FadeOut,
            };
        }
        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AudioEdit,
                AudioClipContent = _audioClipContent
            });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            var commandModel = new CommandModel();

            ChangeAudioProperties(_changeAudio.Gain, _changeAudio.FadeIn, _changeAudio.FadeOut, commandModel);


            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            var commandModel = new CommandModel();

            ChangeAudioProperties(_srcAudio.Gain, _srcAudio.FadeIn, _srcAudio.FadeOut, commandModel);
            return commandModel;
        }
        #endregion

        #region Privet Method
        /// <summary>
        /// 变换音频属性
        /// </summary>
        /// <param name="in_dGain">dGain [IN] 音频增益</param>
        /// <param name="in_iFadeIn">iFadeIn [IN] 淡入帧数</param>
        /// <param name="in_iFadeOut">iFadeOut [IN] 淡出帧数</param>
        void ChangeAudioProperties(double in_dGain, int in_iFadeIn, int in_iFadeOut, CommandModel stCmd)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The AudioLogic result is merged into the caller's CommandModel, so Execute and
                // UnExecute each return only the result of this one call.
                var info = audioLogic.ChangeAudioProperties(_audioClipContent, in_dGain, in_iFadeIn, in_iFadeOut);
                stCmd.Combine(info);
            }
        }
        #endregion
    }
}
