/*
 * Applies an undoable change to one clip's audio gain and fade-in/fade-out values. The constructor
 * takes a snapshot of the old and new settings in two structs. Execute applies the new values and
 * UnExecute the old ones, both through one private helper. That helper gets the command model from
 * MediaLogic and records whether the applied gain was zero. AfterExecuteCmd then refreshes the
 * project and reports that flag to the callback, so it reports the state of whichever of Execute
 * or UnExecute ran last.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    class AudioEditCommand : BaseCommand
    {
        private AddClipContent _stClipContent;

        private MedisAudioPropertiesStruct _srcAudio;
        private MedisAudioPropertiesStruct _changeAudio;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private bool _isCloseAudio;

       /// <summary>
       /// 更改音频效果
       /// </summary>
       /// <param name="stClipContent"></param>
       /// <param name="srcPropertiesModel"></param>
       /// <param name="changePropertiesModel"></param>
       /// <param name="afterExecCmd"></param>
        public AudioEditCommand(AddClipContent stClipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd=null)
        {
            this._stClipContent = stClipContent;

            // Gain comes from the string VolumeGain through double.Parse, so a null or non-numeric
            // value throws when the command is built, not when it runs. The fade values are copied
            // as they are.
            this._srcAudio = new MedisAudioPropertiesStruct 
            { 
                Gain= double.Parse(srcPropertiesModel.VolumeGain),
                FadeIn= srcPropertiesModel.FadeIn,
                FadeOut = srcPropertiesModel.FadeOut
            };

            this._changeAudio = new MedisAudioPropertiesStruct
            {
                Gain = double.Parse(changePropertiesModel.VolumeGain),
                FadeIn = changePropertiesModel.FadeIn,
                FadeOut = changePropertiesModel.FadeOut
            };

            this._afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Tag carries _isCloseAudio from the most recent Execute or UnExecute. Before either
            // has run it is still the bool default, false.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.MedisBscAudioChange,
                ClipContent = _stClipContent,
                Tag = _isCloseAudio
            });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return ChangeAudioProperties(_changeAudio.Gain, _changeAudio.FadeIn, _changeAudio.FadeOut);
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            return ChangeAudioProperties(_srcAudio.Gain, _srcAudio.FadeIn, _srcAudio.FadeOut);
        }

        /// <summary>
        /// 更改音频属性
        /// </summary>
        /// <param name="in_dGain"></param>
        /// <param name="in_iFadeIn"></param>
        /// <param name="in_iFadeOut"></param>
        /// <returns></returns>
        private CommandModel ChangeAudioProperties(double in_dGain, int in_iFadeIn, int in_iFadeOut)
        {
            CommandModel stCmd = new CommandModel(); ;
            // A new MediaLogic is created and disposed for each apply. Only the CommandModel it
            // builds is kept and returned to the caller.
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                stCmd = mediaLogic.ChangeAudioProperties(_stClipContent, in_dGain, in_iFadeIn, in_iFadeOut);
            }

            // The test is exact double equality: a gain of 0.0 counts as closed audio, but 0.0001
            // does not. For example, undoing a change from gain 0 to 1.5 sets the flag back to
            // true.
            if (in_dGain == 0)
            {
                _isCloseAudio = true;
            }
            else
            {
                _isCloseAudio = false;
            }
            return stCmd;
        }
    }
}
