/*
 * Moves an audio clip to a new place on the timeline as an undoable command. The constructor
 * records the clip's current start frame and its in and out points before anything changes.
 * Execute moves the clip to the requested begin and end times. UnExecute moves it back to the
 * recorded start through the other Move overload, which also restores the recorded in and out
 * points.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    internal class MoveAudioCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        int _beginTime;
        int _endTime;
        /// <summary>
        /// Start frame before the move, read from ClipData at construction. It is only set there,
        /// so undo always returns the clip to this frame.
        /// </summary>
        int _srcBeginTime;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        int _clipIn;
        int _clipOut;

        #region Construtors
        public MoveAudioCommand(AudioClipContent audioClipContent, int beginTime, int endTime, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _beginTime = beginTime;
            _endTime = endTime;
            _afterExecCmd = afterExecCmd;
            _srcBeginTime = _audioClipContent.ClipData.BeginTime;
            // In and Out are stored as strings. int.Parse throws if either is not a whole number,
            // so the command cannot be built for such a clip.
            _clipIn = int.Parse(_audioClipContent.ClipData.In);
            _clipOut = int.Parse(_audioClipContent.ClipData.Out);
        }
        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AudioMove,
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
            Move(_beginTime, commandModel);
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();
            // Passing the recorded In and Out along with the start means undo restores the clip's
            // source range as well as its position.
            Move(_srcBeginTime, commandModel, _clipIn, _clipOut);
            return commandModel;
        }
        #endregion

        #region Privet Method

        /// <summary>
        /// 移动音频
        /// </summary>
        /// <param name="beginTime">时间线上的位置</param>
        void Move(int beginTime, CommandModel stCmd)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                var info = audioLogic.MoveClip(_audioClipContent, beginTime, _endTime);
                stCmd.Combine(info);
            }
        }

        /// <summary>
        /// 移动音频并设置入点和出点
        /// </summary>
        /// <param name="beginTime">时间线上的位置</param>
        /// <param name="newIn">移动后，素材的入点</param>
        /// <param name="newOut">移动后，素材的出点</param>
        void Move(int beginTime, CommandModel stCmd, int newIn, int newOut)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                var info = audioLogic.MoveClip(_audioClipContent, beginTime, newIn, newOut);
                stCmd.Combine(info);
            }
        }
        #endregion
    }
}
