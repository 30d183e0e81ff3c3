/*
 * Trims a timeline clip by moving its in and out points and, when the trim changes audio fades,
 * bundles a MedisAudioEditCommand with it. The constructor works out the trimmed points and asks
 * MediaLogic for fade models up front. Execute sends the offsets and UnExecute sends the negated
 * offsets, each combined with the matching audio-edit command. AfterExecuteCmd and AfterCPPCmd
 * forward to the audio edit first, then report a MedisTrim entity. Execute or UnExecute must run
 * before AfterExecuteCmd, since the Tag it reports depends on which of them ran last.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 视频裁剪命令
    /// </summary>
    internal class MedisTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _trimLeft;
        private int _trimRight;
        private int _inFrame;
        private int _outFrame;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Set by SplitMediaCommand; it changes the Tag reported after execution and the last
        /// argument passed when fades are calculated.
        /// </summary>
        private bool _isSplit = false; //是否分割媒体
        /// <summary>
        /// Stays null when MediaLogic returns no fade models, in which case only the trim command
        /// is sent.
        /// </summary>
        private MedisAudioEditCommand _medisAudioEditCommand = null;
        public MedisTrimCommand(AddClipContent clipContent, int trimLeft, int trimRight, Action<ProjectOperEntity> afterExecCmd = null, bool isSplit = false)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _afterExecCmd = afterExecCmd;
            _isSplit = isSplit;
            UpdateMedisAudioCommand();
        }

        /// <summary>
        /// C# 执行完之后的后续处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // Tag is true for a plain trim; for a split it is true only after UnExecute, so an
            // executed split trim reports false.
            bool isUpdate = true;
            if (_isSplit)
            {
                isUpdate = false;
                if (_executeType == "UnExecute")
                {
                    isUpdate = true;
                }
            }

            _medisAudioEditCommand?.AfterExecuteCmd();
            ProjectOperEntity item = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.MedisTrim,
                ClipContent = _clipContent,
                Tag = isUpdate
            };
            _afterExecCmd?.Invoke(item);
        }

        /// <summary>
        /// CPP 执行完之后的后续处理
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {
            _medisAudioEditCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// 执行正向命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel trimCmd = Trim(_trimLeft, _trimRight);
            if (_medisAudioEditCommand != null)
            {
                trimCmd.Combine(_medisAudioEditCommand.Execute());
            }
            return trimCmd;
        }

        /// <summary>
        /// 执行反向命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            // Negating both offsets undoes the trim: a trim of (10, -50) is reversed by (-10, 50).
            CommandModel trimCmd = Trim(-_trimLeft, -_trimRight);
            if (_medisAudioEditCommand != null)
            {
                trimCmd.Combine(_medisAudioEditCommand.UnExecute());
            }
            return trimCmd;
        }

        /// <summary>
        /// 视频裁剪(左右裁剪时对应的值为偏移百分比)
        /// </summary>
        /// <param name="in_iTrimLeft"></param>
        /// <param name="in_iTrimRight"></param>
        /// <returns></returns>
        private CommandModel Trim(int in_iTrimLeft, int in_iTrimRight)
        {
            CommandModel trimCmd = new CommandModel();
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // MediaLogic also fills _inFrame and _outFrame through out parameters on every
                // call.
                trimCmd = mediaLogic.TrimClip(_clipContent, in_iTrimLeft, in_iTrimRight, out _inFrame, out _outFrame);
            }
            return trimCmd;
        }

        /// <summary>
        /// 更新视频的音频命令
        /// </summary>
        private void UpdateMedisAudioCommand()
        {
            int rightInFrame = int.Parse(_clipContent.In);
            int rightOutFrame = int.Parse(_clipContent.Out);
            // Adds the offsets to the clip's current points: In "100", Out "400", trimLeft 10 and
            // trimRight -50 give 110 and 350. In and Out are parsed with int.Parse, so a
            // non-numeric value throws here, during construction.
            int leftInFrame = rightInFrame + _trimLeft;
            int leftoutFrame = rightOutFrame + _trimRight;

            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> fadeIoModel = null;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The flag is !_isSplit, so trims built by a split pass false.
                fadeIoModel = mediaLogic.CalcAudioFadeInOutBySetTrim(_clipContent, leftInFrame, leftoutFrame, !_isSplit);
            }

            if (fadeIoModel != null)
            {
                _medisAudioEditCommand = new MedisAudioEditCommand(_clipContent, fadeIoModel.Item1, fadeIoModel.Item2);
            }
        }
    }
}
