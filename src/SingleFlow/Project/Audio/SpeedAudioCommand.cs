/*
 * Changes an audio clip's playback speed and direction as an undoable command. It holds both the
 * new and the original values of speed, speed length, reverse flag and real speed value. Execute
 * applies the new set through AudioLogic and UnExecute applies the original set; each then runs a
 * TrimEffectCommand that refits the clip's effects. The constructor also logs a usage event when a
 * real speed change or a new reverse is requested. AfterExecuteCmd reports the speed and reverse
 * values that the last run left in place.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using System;
using System.IO;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class SpeedAudioCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        double _speed;        
        double _srcSpeed;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        int _speedLength;      
        int _srcSpeedLength;
        bool _reverse;
        bool _srcReverse;
        double _realSpeedValue;
        double _srcRealSpeedValue;
        TrimEffectCommand _trimEffectCommand;
        
        #region Construtors

        public SpeedAudioCommand(AudioClipContent audioClipContent, 
            double speed, int speedLength, double srcSpeed, int srcSpeedLength, bool reverse, bool srcReverse, double realSpeedValue,double srcRealSpeedValue, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            this._speed = speed;
            this._srcSpeed = srcSpeed;
            this._speedLength = speedLength;
            this._srcSpeedLength = srcSpeedLength;
            this._reverse = reverse;
            this._srcReverse = srcReverse;
            this._realSpeedValue = realSpeedValue;
            this._srcRealSpeedValue = srcRealSpeedValue;
            _afterExecCmd = afterExecCmd;

            // Speed is logged only when it differs both from 1 and from the original. Returning to
            // normal speed, or repeating the same speed, records nothing.
            if (_speed != 1 && _speed != _srcSpeed)
            {
                RecodeSpeedOperate(audioClipContent.ClipData.RawModel);
            }

            // Reverse is logged only when it is requested and the clip's resource is not already
            // reversed.
            if (_reverse && ClipHelper.GetIsReverse(audioClipContent.ClipData.Resource) != _reverse)
            {
                RecodeReverseOperate(audioClipContent.ClipData.RawModel);
            }
        }

        private void RecodeSpeedOperate(SelneTro.Models.MaterialModel material)
        {
            // Values above 1 count as fast; anything else counts as slow.
            var fast = this._speed > 1;

            #region 数据统计埋点
            // Both recorders are called through null-conditional calls, so when either is null its
            // event is skipped.
            _userOperate?.GeneralOperate(fast ? "fast speed" : "slow speed", $"Music Speed({this._speed}):{material.FileName}", false);

            _gAService?.RecordBehavior(new MaterialSpeedModel(fast));
            #endregion
        }

        private void RecodeReverseOperate(SelneTro.Models.MaterialModel material)
        {
            var fileName = Path.GetFileName(material.SourceFileAddress);
            #region 数据统计埋点
            _userOperate?.GeneralOperate("reverse", "Music Reverse:"+ fileName, false);
            _gAService?.RecordBehavior(new MaterialReverseModel(false));
            #endregion
        }

        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            double speed = _speed;
            bool reverse = _reverse;
            if (_executeType == "UnExecute")
            {
                speed = _srcSpeed;
                reverse = _srcReverse;
            }
            // Tag carries (reverse, speed). For example, a change from 1 to 2 reports (reverse, 2)
            // after Execute and (srcReverse, 1) after UnExecute.
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AudioSpeed,
                AudioClipContent = _audioClipContent,
                Tag= Tuple.Create(reverse, speed)
            });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var commandModel = new CommandModel();
            SetSpeed(_speedLength, _speed, _realSpeedValue, _reverse, commandModel);
            // SetSpeed always creates the effect command if it is missing, so it exists at this
            // point and runs after the speed change.
            if (_trimEffectCommand != null)
            {
                var info = _trimEffectCommand.Execute();
                commandModel.Combine(info);
            }
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();

            SetSpeed(_srcSpeedLength, _srcSpeed, _srcRealSpeedValue, _srcReverse, commandModel);
            if(_trimEffectCommand != null)
            {
                var info = _trimEffectCommand.UnExecute();
                commandModel.Combine(info);
            }
            return commandModel;
        }
        #endregion

        #region Privet Method

        void SetSpeed(int speedLength, double speedValue,double realSpeedValue, bool reverse, CommandModel stCmd)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                var info = audioLogic.SpeedAudio(this._audioClipContent, speedLength, speedValue, realSpeedValue, reverse);
                stCmd.Combine(info);
                // The effect command is created only on the first call, right after that call's
                // SpeedAudio. Its snapshot of fade-in, fade-out and volume therefore comes from
                // that moment and is reused by every later run.
                if (_trimEffectCommand == null)
                {
                    _trimEffectCommand = new TrimEffectCommand(this._audioClipContent, false, _afterExecCmd);
                }
            }
        }
        #endregion
    }
}
