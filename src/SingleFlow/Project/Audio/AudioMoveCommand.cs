/*
 * Moves an audio clip to a new begin and end time as one reversible step that also repairs what
 * the move disturbs. At construction it builds the move itself, an effect trim for the moved clip,
 * trims or deletes for other audio clips the move overlaps, and fixes to title text animations. A
 * placeholder-media alignment command is built on the first Execute. Execute and UnExecute merge
 * all their commands into one. AfterExecuteCmd refreshes the project, forwards the reports, seeks
 * to the clip and selects it.
 */
using System;
using System.Collections.Generic;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    /// <summary>
    /// 拖动音频剪辑移动
    /// </summary>
    class AudioMoveCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        int _beginTime;
        int _endTime;
        int _srcBeginTime;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        int _clipIn;
        int _clipOut;

        MoveAudioCommand _moveAudioCommand;
        TrimEffectCommand _trimEffectCommand;
        List<BaseCommand> _TrimAndDeleteCommandList;
        List<BaseCommand> _TextAnimationCommandList;
        BaseCommand _placeholderMediaCommand;
        SelectionEneity _selectionEneity;

        int _seekTime;
        bool _onitPlaceholderMedia;

        /// <summary>
        /// beginTime and endTime are the target range; AudioOper passes in the values returned by
        /// Unitity.AudioCanMove.
        /// </summary>
        public AudioMoveCommand(AudioClipContent audioClipContent, int beginTime, int endTime, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _beginTime = beginTime;
            _endTime = endTime;
            _afterExecCmd = afterExecCmd;
            _srcBeginTime = _audioClipContent.ClipData.BeginTime;
            // int.Parse throws here if the clip's In or Out is not an integer string.
            _clipIn = int.Parse(_audioClipContent.ClipData.In);
            _clipOut = int.Parse(_audioClipContent.ClipData.Out);

            // Every sub-command except the placeholder one is derived from the project state at
            // construction time.
            InitCommand();

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // The refresh comes before any sub-command reports, and the placeholder command
            // reports first.
            RefreshProject();
            _placeholderMediaCommand?.AfterExecuteCmd();
            _moveAudioCommand?.AfterExecuteCmd();
            _trimEffectCommand?.AfterExecuteCmd();
            foreach (var cmd in _TrimAndDeleteCommandList)
            {
                cmd.AfterExecuteCmd();
            }
            foreach (var cmd in _TextAnimationCommandList)
            {
                cmd?.AfterExecuteCmd(); // 相应片头动画的命令可有可无
            }

            // This is only known after the first Execute, because the placeholder command is built
            // there; null means no alignment command was produced.
            bool hasPlaceholderMedia = _placeholderMediaCommand != null;

            _seekTime = Unitity.CalcBeginSeekTime(_audioClipContent.ClipData); // 修复拖动音频的 Bug!仅在执行操作后seek
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterAudioMove,
                AudioClipContent = _audioClipContent,
                SeekTime = _seekTime,
                Tag = hasPlaceholderMedia, // 用于区分以下更新命令的seek frame
            });

            // note: 1. 移动音频的 开始时间，在执行前后是没有seek frame， 而不是真正意义上的撤销操作
            // note: 2. 有占位媒体，需要去对齐占位媒体，先更新TotalSeekFrame，再 是否再seek无占位媒体的UpdateSeekFrame
            if (hasPlaceholderMedia)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.UpdateTotalSeekFrame,
                    SeekTime = _seekTime,
                });
            }
            else
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.UpdateSeekFrame,
                    SeekTime = _seekTime,
                });
            }

            // The selection is replaced last, after all seek messages, with only the moved clip.
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            // Native messages go only to the move, effect trim and trim/delete sub-commands; the
            // placeholder and text animation commands receive none.
            _moveAudioCommand?.AfterCPPCmd(msg);
            _trimEffectCommand?.AfterCPPCmd(msg);
            foreach (var cmd in _TrimAndDeleteCommandList)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel execCmd = new CommandModel();
            // Execute order: the move, the effect trim for the moved clip, trims and deletes of
            // overlapped clips, placeholder alignment, and then the text animation fixes.
            if (_moveAudioCommand != null)
            {
                CommandModel cmdModel = _moveAudioCommand.Execute();
                execCmd.Combine(cmdModel);
            }

            if (_trimEffectCommand != null)
            {
                CommandModel cmdModel = _trimEffectCommand.Execute();
                execCmd.Combine(cmdModel);
            }

            // Trims and deletes of neighbouring clips run after the move, in the order AudioLogic
            // returned them.
            foreach (var cmd in _TrimAndDeleteCommandList)
            {
                CommandModel cmdModel = cmd.Execute();
                execCmd.Combine(cmdModel);
            }

            // 去对齐占位媒体
            InitPlaceholderMedia();
            // The placeholder command is created by the call just above on the first Execute only.
            // A redo reuses it, and if UpdatePlaceholderMedia returned null, nothing is added.
            if (_placeholderMediaCommand != null)
            {
                CommandModel cmdModel = _placeholderMediaCommand.Execute();
                execCmd.Combine(cmdModel);
            }

            foreach (var cmd in _TextAnimationCommandList)
            {
                CommandModel cmdModel = cmd.Execute();
                execCmd.Combine(cmdModel);
            }
            return execCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel execCmd = new CommandModel();

            // UnExecute undoes the placeholder alignment first and then follows the Execute order
            // for the rest.
            if (_placeholderMediaCommand != null)
            {
                CommandModel cmdModel = _placeholderMediaCommand.UnExecute();
                execCmd.Combine(cmdModel);
            }

            if (_moveAudioCommand != null)
            {
                CommandModel cmdModel = _moveAudioCommand.UnExecute();
                execCmd.Combine(cmdModel);
            }

            if (_trimEffectCommand != null)
            {
                CommandModel cmdModel = _trimEffectCommand.UnExecute();
                execCmd.Combine(cmdModel);
            }

            foreach (var cmd in _TrimAndDeleteCommandList)
            {
                CommandModel cmdModel = cmd.UnExecute();
                execCmd.Combine(cmdModel);
            }

            foreach (var cmd in _TextAnimationCommandList)
            {
                CommandModel cmdModel = cmd.UnExecute();
                execCmd.Combine(cmdModel);
            }

            return execCmd;
        }

        private void InitCommand()
        {
            // The move and effect trim commands are always built, while the list builders may
            // produce empty lists.
            _moveAudioCommand = new MoveAudioCommand(_audioClipContent, _beginTime, _endTime, _afterExecCmd);
            _trimEffectCommand = new TrimEffectCommand(_audioClipContent, false, _afterExecCmd);
            InitTrimAndDeleteCommand();
            InitTextAnimationCommand();
        }

        // 视频/音频移动音频剪辑，调整音频 持续时间/效果器: 只有微调需要调整
        private void InitTrimAndDeleteCommand()
        {
            _TrimAndDeleteCommandList = new List<BaseCommand>();
            List<AudioOperEntity> list = new List<AudioOperEntity>();

            using (AudioLogic logic = new AudioLogic())
            {
                list = logic.FindTrimDeleteClipByMove(_audioClipContent, _beginTime, _endTime);
            }
            // A Delete entry becomes a DeleteAudioCommand and stops there. An In entry puts its
            // Change on the left edge and an Out entry puts it on the right; for example, Out with
            // Change 30 gives a trim of (clip, 0, 30). Any other action, or a Change of 0, adds
            // nothing.
            list.ForEach((t) =>
            {
                if (t.Action == AudioOperAction.Delete)
                {
                    _TrimAndDeleteCommandList.Add(new DeleteAudioCommand(t.ClipContent, _afterExecCmd));
                    return;
                }

                int changeIn = 0;
                int changeOut = 0;
                if (t.Action == AudioOperAction.In)
                {
                    changeIn = t.Change;
                }
                else if (t.Action == AudioOperAction.Out)
                {
                    changeOut = t.Change;
                }

                if (changeIn != 0 || changeOut != 0)
                {
                    _TrimAndDeleteCommandList.Add(new TrimAudioAndEffectCommand(t.ClipContent,
                        changeIn, changeOut, false, _afterExecCmd));
                }
            });
        }

        // 修正片头动画的命令
        private void InitTextAnimationCommand()
        {
            // The fixes come from TrackLogic, which looks up the text animations affected by
            // moving this clip to the new range.
            _TextAnimationCommandList = new List<BaseCommand>();
            List<TextAnimationEntity> list = null;
            using (TrackLogic logic = new TrackLogic())
            {
                list = logic.FindTextAnimationByMoveAudio(_audioClipContent, _beginTime, _endTime);
            }
            list.ForEach((t) =>
            {
                var m = t;
                // Update entries get their begin and end times reset. Delete entries become a
                // DeleteTextCommand for Text material or a DeleteAnimationCommand for Image
                // material. Any other combination is ignored.
                if (m.Action == TextAnimationAction.Update)
                {
                    _TextAnimationCommandList.Add(new UpdateTextAnimationBeginEndTimeCommand(m.ClipContent, m.BeginTime, m.EndTime, _afterExecCmd) 
                    { IsBatchUpdate = true, });
                }
                else if (m.ClipContent.RawModel._Type == MaterialType.Text &&
                    m.Action == TextAnimationAction.Delete)
                {
                    _TextAnimationCommandList.Add(new DeleteTextCommand(m.ClipContent, _afterExecCmd) 
                    {  IsBatchUpdate = true,});
                }
                else if (m.ClipContent.RawModel._Type == MaterialType.Image &&
                    m.Action == TextAnimationAction.Delete)
                {
                    _TextAnimationCommandList.Add(new DeleteAnimationCommand(m.ClipContent, _afterExecCmd) 
                    { IsBatchUpdate = true, });
                }
            });
        }

        void InitPlaceholderMedia()
        {
            // The guard flag records the first call, not the command, so a null result is not
            // retried on redo.
            if (_onitPlaceholderMedia)
            {
                return;
            }
            _onitPlaceholderMedia = true;

            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        private void SetSelection()
        {
            // The selection is cleared and refilled, so the one that is sent holds only this clip.
            _selectionEneity.Clear();
            _selectionEneity.AudioClips.Add(_audioClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity,
            });
        }
    }
}
