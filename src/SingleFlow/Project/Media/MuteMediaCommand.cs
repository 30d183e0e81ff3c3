/*
 * Mutes or unmutes a clip's audio through MediaLogic.ChangeAudioProperties while passing along the
 * clip's existing fade-in and fade-out. The constructor computes those fades once from the clip's
 * current In and Out. Execute applies the requested state and UnExecute applies the opposite, each
 * recording whether audio ended up closed. AfterExecuteCmd refreshes the project, reports
 * MedisBscAudioChange with that flag as Tag, and then sends a SetSelection entity naming only this
 * clip, so the callback receives two entities in that order.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 视频静音命令
    /// </summary>
    internal class MuteMediaCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        /// <summary>
        /// Requested state for Execute: true mutes; UnExecute applies its inverse.
        /// </summary>
        private bool _mute;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Set by ChangeAudioMute and read by AfterExecuteCmd, so it reflects whichever of Execute
        /// or UnExecute ran last.
        /// </summary>
        private bool _isCloseAudio;
        private SelectionEneity _selectionEneity = null;
        private int _fadeIn;
        private int _fadeOut;

        public MuteMediaCommand(AddClipContent clipContent, bool mute, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _mute = mute;
            _afterExecCmd = afterExecCmd;
            _selectionEneity = new SelectionEneity();
            InitFadeInAndFadeOutData();
        }

        /// <summary>
        /// 初始化音频淡入和淡出数据
        /// </summary>
        private void InitFadeInAndFadeOutData()
        {
            int inFrame = int.Parse(_clipContent.In);
            int outFrame = int.Parse(_clipContent.Out);

            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // Uses the untrimmed In and Out with the flag true; only Item1's fades are kept,
                // and both stay 0 when no model comes back.
                var fadeIoModel = mediaLogic.CalcAudioFadeInOutBySetTrim(_clipContent, inFrame, outFrame
                       , true);
                if (fadeIoModel != null)
                {
                    _fadeIn = fadeIoModel.Item1.FadeIn;
                    _fadeOut = fadeIoModel.Item1.FadeOut;
                }
            }
        }

        /// <summary>
        /// C# 执行完之后的后续处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            bool isCloseAudio = _isCloseAudio;
            
            RefreshProject();
            ProjectOperEntity projectOperEntity1 = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.MedisBscAudioChange,
                ClipContent = _clipContent,
                Tag = isCloseAudio
            };
            _afterExecCmd?.Invoke(projectOperEntity1);
            SetSelection();
        }

        /// <summary>
        /// CPP 执行完之后的后续处理
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 执行正向命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdMode = ChangeAudioMute(_mute);
            return cmdMode;
        }

        /// <summary>
        /// 执行反向命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdMode = ChangeAudioMute(!_mute);
            return cmdMode;
        }

        /// <summary>
        /// 修改音频静音状态
        /// </summary>
        /// <param name="in_bMute">true:静音 false:解除静音</param>
        /// <returns></returns>
        private CommandModel ChangeAudioMute(bool in_bMute)
        {
            CommandModel cmdMode = new CommandModel();
            // Muting passes 0 and unmuting passes 1: Execute with _mute true sends 0 and sets
            // _isCloseAudio true, and its UnExecute sends 1 and sets it false.
            int iMute = in_bMute ? 0 : 1;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The fades captured at construction are sent with every change, whichever
                // direction runs.
                cmdMode = mediaLogic.ChangeAudioProperties(_clipContent, iMute, _fadeIn, _fadeOut);
            }

            if (in_bMute)
            {
                _isCloseAudio = true;
            }
            else
            {
                _isCloseAudio = false;
            }
            
            return cmdMode;
        }

        /// <summary>
        ///  设置媒体的选中状态
        /// </summary>
        private void SetSelection()
        {
            // The selection object is reused across calls, so clearing it first leaves this clip
            // as the only added entry.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);
            ProjectOperEntity projectOperEntity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            };
            _afterExecCmd?.Invoke(projectOperEntity);
        }
    }
}
