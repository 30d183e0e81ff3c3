/*
 * Pastes a mixed batch of clips as one undoable command. The constructor sorts the pasted clips by
 * material type into text, animation and media sub-commands and builds an audio sub-command from a
 * separate audio list. It then asks TrackLogic which text and animation clips must be moved or
 * deleted, given the pasted media and audio. Execute and UnExecute run the sub-commands in a fixed
 * order and merge their CommandModel results into one. AfterExecuteCmd forwards to each
 * sub-command, reports the batch to the front end through the callback, sets the selection and
 * refreshes the project. Sub-commands with no matching clips stay null and are skipped.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project
{
    internal class BatchPasteClipCommand : BaseCommand
    {
        /// <summary>
        /// Holds the pasted clips, audio clips, start time, shared text/animation track id and
        /// media index; only the constructor and the Init methods read it.
        /// </summary>
        private readonly BatchPasteClipEntity _batchPasteClipEntity;

        /// <summary>
        /// 文字clip新增命令
        /// </summary>
        private Text.PasteTextClipsCommand _pasteTextClipCommand;

        /// <summary>
        /// 动画clip新增命令
        /// </summary>
        private Animation.PasteAnimationClipsCommand _pasteAnimationClipsCommand;

        /// <summary>
        /// media的paste
        /// </summary>
        private Media.MedisPasteClipsCommand _pasteMedisClipsCommand;

        /// <summary>
        /// 音频的粘贴
        /// </summary>
        private Audio.AudoPasteCommand _audoPasteCommand;

        /// <summary>
        /// 图文动画更新
        /// </summary>
        private List<Models.BaseCommand> _lstTextAnimationCommands;

        /// <summary>
        /// 占位符命令
        /// </summary>
        private BaseCommand _placeholderMediaCommand;

        /// <summary>
        /// 更新预览器seek游标时间
        /// </summary>
        private int _seekFrame;

        /// <summary>
        /// seek时间
        /// </summary>
        private readonly int _startTime;

        /// <summary>
        /// 执行js事件后，告诉js的后置操作
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// 操作后界面的选中状态
        /// </summary>
        private readonly SelectionEneity _selectionEneity;

        /// <summary>
        /// 批量粘贴
        /// </summary>
        /// <param name="batchClipEntity"></param>
        /// <param name="afterExecCmd"></param>
        public BatchPasteClipCommand(BatchPasteClipEntity batchClipEntity, Action<ProjectOperEntity> afterExecCmd)
        {
            _batchPasteClipEntity = batchClipEntity;
            _afterExecCmd = afterExecCmd;
            // Copied before InitCommand runs, because the text, animation and audio sub-commands
            // receive it as their paste start time.
            _startTime = batchClipEntity.StartTime;

            // Created once and reused on every redo; SetSelection clears it before refilling.
            _selectionEneity = new SelectionEneity();

            // Must come after the fields above are set, since each Init method reads the entity,
            // the start time and the callback.
            InitCommand();
        }

        /// <inheritdoc />
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <inheritdoc />
        public override void AfterExecuteCmd()
        {
            //执行所有子命令的execute动作
            _pasteTextClipCommand?.AfterExecuteCmd();
            _pasteAnimationClipsCommand?.AfterExecuteCmd();
            _pasteMedisClipsCommand?.AfterExecuteCmd();
            _audoPasteCommand?.AfterExecuteCmd();
            _placeholderMediaCommand?.AfterExecuteCmd();
            // Never null here: InitUpdateTextAnimationCommandByAudioAdd always assigns a list,
            // even when no clip needs updating.
            foreach (var command in _lstTextAnimationCommands)
            {
                command.AfterExecuteCmd();
            }

            #region 执行JS的Command

            // Read after the sub-commands' post steps, so it reflects the project length after the
            // paste.
            var totalTime = GetTotalTime();

            // Fixed at true, so the second callback below always sends ResumeAndSeek.
            var isPreview = true;

            // Each later check overwrites the earlier one, so the seek priority is audio, then
            // media, then animation, then text. For example, with text and audio both pasted, the
            // audio SeekFrame wins. With none set, the field keeps its previous value, which is 0
            // on the first run.
            if (_pasteTextClipCommand != null)
            {
                _seekFrame = _pasteTextClipCommand.SeekFrame;
            }

            if (_pasteAnimationClipsCommand != null)
            {
                _seekFrame = _pasteAnimationClipsCommand.SeekFrame;
            }

            // Media has no SeekFrame here; the begin time of its selected clip is used, and only
            // if one was selected.
            if (_pasteMedisClipsCommand != null && _pasteMedisClipsCommand.SelectClipContent != null)
            {
                _seekFrame = _pasteMedisClipsCommand.SelectClipContent.BeginTime;
            }

            if (_audoPasteCommand != null)
            {
                _seekFrame = _audoPasteCommand.SeekFrame;
            }

            var entity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterBatchMaterialAdd,
                SeekTime = _seekFrame,
                Tag = isPreview,
                TotalTime = totalTime

            };
            // The batch-added message, with seek and total time, goes out before the seek message
            // that follows.
            _afterExecCmd?.Invoke(entity);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = isPreview ? ProjectOperStatus.ResumeAndSeek : ProjectOperStatus.SeekAndPause,
                SeekTime = _seekFrame
            });

            #endregion

            //设置选中的clip
            SetSelection();

            //刷新工程
            RefreshProject();
        }

        /// <inheritdoc />
        public override CommandModel Execute()
        {
            // Results are merged in a fixed order: text, animation, media, audio, text/animation
            // updates, then placeholder media.
            var model = new CommandModel();
            if (_pasteTextClipCommand != null)
            {
                var cmd = _pasteTextClipCommand.Execute();
                model.Combine(cmd);
            }

            if (_pasteAnimationClipsCommand != null)
            {
                var cmd = _pasteAnimationClipsCommand.Execute();
                model.Combine(cmd);
            }

            if (_pasteMedisClipsCommand != null)
            {
                var cmd = _pasteMedisClipsCommand.Execute();
                model.Combine(cmd);
            }

            if (_audoPasteCommand != null)
            {
                var cmd = _audoPasteCommand.Execute();
                model.Combine(cmd);
            }
            //图文动画命令
            foreach (var command in _lstTextAnimationCommands)
            {
                var cmd = command.Execute();
                model.Combine(cmd);
            }

            // Created only on the first Execute, after the other sub-commands have changed the
            // project. A redo reuses the same instance because InitPlaceholderMedia returns early
            // once it is set.
            InitPlaceholderMedia();
            // UpdatePlaceholderMedia can give null, in which case no placeholder step is run.
            if (_placeholderMediaCommand != null)
            {
                var cmd = _placeholderMediaCommand.Execute();
                model.Combine(cmd);
            }
            return model;
        }

        /// <inheritdoc />
        public override CommandModel UnExecute()
        {
            // Undo runs the sub-commands in the same order as Execute, not in reverse.
            var model = new CommandModel();
            if (_pasteTextClipCommand != null)
            {
                var cmd = _pasteTextClipCommand.UnExecute();
                model.Combine(cmd);
            }

            if (_pasteAnimationClipsCommand != null)
            {
                var cmd = _pasteAnimationClipsCommand.UnExecute();
                model.Combine(cmd);
            }

            if (_pasteMedisClipsCommand != null)
            {
                var cmd = _pasteMedisClipsCommand.UnExecute();
                model.Combine(cmd);
            }

            if (_audoPasteCommand != null)
            {
                var cmd = _audoPasteCommand.UnExecute();
                model.Combine(cmd);
            }
            //图文动画命令
            foreach (var command in _lstTextAnimationCommands)
            {
                var cmd = command.UnExecute();
                model.Combine(cmd);
            }

            // Only the Add, Alter and Delete placeholder commands are undone; any other subtype
            // returned by UpdatePlaceholderMedia is left as is.
            if (_placeholderMediaCommand != null)
            {
                //如果是新增,则清空
                if (_placeholderMediaCommand is AddPlaceholderMediaCommand ||
                    _placeholderMediaCommand is AlterPlaceholderMediaCommand)
                {
                    var cmd = _placeholderMediaCommand.UnExecute();
                    model.Combine(cmd);
                }
            }
            //如果是删除,则恢复
            if (_placeholderMediaCommand != null && _placeholderMediaCommand is DeletePlaceholderMediaCommand)
            {
                var cmd = _placeholderMediaCommand.UnExecute();
                model.Combine(cmd);
            }
            return model;
        }

        #region 初始化命令

        /// <summary>
        /// 初始化命令
        /// </summary>
        public void InitCommand()
        {
            //文字
            InitTextCommand();

            //动画
            InitAnimationCommand();

            //媒体
            InitMediaCommand();

            //音频命令
            InitAudioCommand();

            //当音频命令时，更新图文动画命令
            InitUpdateTextAnimationCommandByAudioAdd();

            //埋点
            _gAService?.RecordBehavior(new GAService.Models.ClipPaste());
        }

        /// <summary>
        /// 初始化文字命令
        /// </summary>
        public void InitTextCommand()
        {
            // Only titles with an empty TextType go to the text command. Titles that carry a
            // TextType match none of the three filters, so they are not pasted here.
            var textClips = _batchPasteClipEntity.Clips.Where(a => a.RawModel._Type == MaterialType.Title && string.IsNullOrEmpty(a.RawModel.TextType)).ToList();
            // Where and ToList never yield null, so the emptiness test decides; with no match the
            // sub-command stays null.
            if (textClips == null || !textClips.Any())
            {
                return;
            }
            // Text and animation clips both go to the same TextAnimationTrackId.
            var trackId = _batchPasteClipEntity.TextAnimationTrackId;
            _pasteTextClipCommand = new Text.PasteTextClipsCommand(textClips, _startTime, _afterExecCmd, trackId);
        }

        /// <summary>
        /// 初始化动画命令
        /// </summary>
        public void InitAnimationCommand()
        {
            var textClips = _batchPasteClipEntity.Clips.Where(a => a.RawModel._Type == MaterialType.Animation).ToList();
            if (textClips == null || !textClips.Any())
            {
                return;
            }
            var trackId = _batchPasteClipEntity.TextAnimationTrackId;
            _pasteAnimationClipsCommand = new Animation.PasteAnimationClipsCommand(textClips, _startTime, _afterExecCmd, trackId);
        }

        /// <summary>
        /// 初始化媒体命令
        /// </summary>
        public void InitMediaCommand()
        {
            // Unlike the other kinds, media is placed by IndexMedia rather than by the batch start
            // time.
            var textClips = _batchPasteClipEntity.Clips.Where(a => a.RawModel._Type == MaterialType.Media).ToList();
            if (textClips == null || !textClips.Any())
            {
                return;
            }
            _pasteMedisClipsCommand = new Media.MedisPasteClipsCommand(textClips, _batchPasteClipEntity.IndexMedia, _afterExecCmd);
        }

        /// <summary>
        /// 初始化音频命令
        /// </summary>
        public void InitAudioCommand()
        {
            // Audio comes from its own AudioClips list, not from Clips, so it can be null as well
            // as empty.
            var audioClips = _batchPasteClipEntity.AudioClips;
            if (audioClips == null || !audioClips.Any())
            {
                return;
            }
            _audoPasteCommand = new Audio.AudoPasteCommand(audioClips, _startTime, _afterExecCmd);
        }


        /// <summary>
        /// 初始化占位符命令
        /// </summary>
        private void InitPlaceholderMedia()
        {
            // Keeps the first command, so a redo runs the same placeholder change instead of
            // computing a new one.
            if (_placeholderMediaCommand != null)
            {
                return;
            }
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }
        #endregion

        /// <summary>
        /// 获取当前工程时间
        /// </summary>
        /// <returns></returns>
        private int GetTotalTime()
        {
            // The TrackLogic is disposed as soon as the maximum time has been read.
            using (var trackLogic = new TrackLogic())
            {
                return trackLogic.GetMaxTime();
            }
        }

        /// <summary>
        /// 当音频新增时，更新图文动画
        /// </summary>
        private void InitUpdateTextAnimationCommandByAudioAdd()
        {
            // Reads the media and audio sub-commands, so InitCommand must call this after
            // InitMediaCommand and InitAudioCommand. Values for a kind that was not pasted stay
            // null and are passed to the query as null.
            var mediaBeginTime = (int?)null;
            var mediaDuration = (int?)null;
            var audioBeginTime = (int?)null;
            var audioDuration = (int?)null;
            if (_pasteMedisClipsCommand != null)
            {
                mediaBeginTime = _pasteMedisClipsCommand.BeginTime;
                mediaDuration = _pasteMedisClipsCommand.Duration;
            }
            if (_audoPasteCommand != null)
            {
                audioBeginTime = _audoPasteCommand.StartTime;
                audioDuration = _audoPasteCommand.EndTime;
            }
            // This empty list is replaced by the query result below.
            var entities = new List<TextAnimationEntity>();
            using (var trackLogic = new TrackLogic())
            {
                entities = trackLogic.FindTextAnimationByMediaAudioAdd(mediaBeginTime, mediaDuration, audioBeginTime,
                    audioDuration);
            }
            // Assigned before the loop so the list exists even when the query returns no entities.
            _lstTextAnimationCommands = new List<Models.BaseCommand>();
            entities.ForEach(t =>
            {
                var tempT = t;
                // Modify entries become begin/end time updates. Delete entries become a delete
                // command chosen by material type. Delete entries of any other type, and any other
                // action, add nothing.
                if (t.Action == TextAnimationAction.Modify)
                {
                    _lstTextAnimationCommands.Add(new UpdateTextAnimationBeginEndTimeCommand(tempT.ClipContent, tempT.BeginTime, tempT.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Delete)
                {
                    if (t.ClipContent.RawModel._Type == MaterialType.Title)
                    {
                        _lstTextAnimationCommands.Add(new Text.DeleteTextCommand(tempT.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommands.Add(new Animation.DeleteAnimationCommand(tempT.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        /// <summary>
        /// 设置选中的clip
        /// </summary>
        private void SetSelection()
        {
            // Cleared first, so a repeated AfterExecuteCmd after redo does not pile up old
            // selections.
            _selectionEneity.Clear();
            //文字
            if (_pasteTextClipCommand != null && _pasteTextClipCommand.SelectClipContent != null)
            {
                // Text and animation selections share TextAnimationClips; media goes to AddClips
                // and audio to AudioClips.
                _selectionEneity.TextAnimationClips.Add(_pasteTextClipCommand.SelectClipContent);
            }
            //动画
            if (_pasteAnimationClipsCommand != null && _pasteAnimationClipsCommand.SelectClipContent != null)
            {
                _selectionEneity.TextAnimationClips.Add(_pasteAnimationClipsCommand.SelectClipContent);
            }
            //媒体
            if (_pasteMedisClipsCommand != null && _pasteMedisClipsCommand.SelectClipContent != null)
            {
                _selectionEneity.AddClips.Add(_pasteMedisClipsCommand.SelectClipContent);
            }
            //音频
            if (_audoPasteCommand != null && _audoPasteCommand.SelectClipContent != null)
            {
                _selectionEneity.AudioClips.Add(_audoPasteCommand.SelectClipContent);
            }
            //告诉js
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}
