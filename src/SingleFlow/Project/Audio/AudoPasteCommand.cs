/*
 * Pastes a list of audio clips onto the timeline from a given start time as one undoable step. The
 * constructor lays the clips out one after another, keeping the gap between consecutive source
 * clips. For each clip it queues commands that delete or right-trim audio in the way, followed by
 * an add command. Execute runs the queued commands in order and UnExecute runs them in reverse.
 * The properties expose the resulting start and end time, the last seek frame and the clip to
 * select.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.RatioService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    internal class AudoPasteCommand : BaseCommand
    {
        #region 变量

        private readonly List<AudioClipContent> _audioClips;
        private readonly Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// Holds delete, trim and add commands interleaved per pasted clip, in the order they must
        /// run.
        /// </summary>
        private readonly List<BaseCommand> _commands;

        /// <summary>
        /// Stays -1 when no clip could be pasted; otherwise it holds the start time of the last
        /// pasted clip.
        /// </summary>
        private int _seekFrame = -1;
        private int _startTime;
        private int _endTime;

        private AudioClipContent _selectClipContent;


        #endregion

        #region 属性

        public AudioClipContent SelectClipContent => _selectClipContent;

        public int SeekFrame => _seekFrame;

        public int StartTime => _startTime;
        public int EndTime => _endTime;

        #endregion

        #region 构造函数

        internal AudoPasteCommand(List<AudioClipContent> audioClips, int startTime, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClips = audioClips;
            _startTime = startTime;
            _afterExecCmd = afterExecCmd;

            _commands = new List<BaseCommand>();

            this.InitCommands();
        }

        #endregion

        #region 方法
        public override void AfterCPPCmd(string msg)
        {
            foreach (var cmd in _commands)
            {
                cmd.AfterCPPCmd(msg);
            }
        }
        public override void AfterExecuteCmd()
        {
            foreach (var cmd in _commands)
            {
                cmd.AfterExecuteCmd();
            }
        }
        /// <summary>
        /// Null results are skipped. After running, the selection becomes the clip of the first add
        /// command, replacing the source clip recorded during construction.
        /// </summary>
        public override CommandModel Execute()
        {
            var calculateContent = new CommandModel();
            foreach (var cmd in _commands)
            {
                var content = cmd.Execute();
                if (content != null)
                {
                    calculateContent.Combine(content);
                }
            }

            if (this._commands.OfType<AddAudioCommand>().Any())
            {
                this._selectClipContent = this._commands.OfType<AddAudioCommand>().FirstOrDefault<AddAudioCommand>().AudioClipContent;

            }
            return calculateContent;
        }

        /// <summary>
        /// Reverse order undoes the last add first, then restores the deletions and trims queued
        /// before it, clip by clip back to the first.
        /// </summary>
        public override CommandModel UnExecute()
        {
            var calculateContent = new CommandModel();

            for (int i = _commands.Count - 1; i >= 0; i--)
            {
                var content = _commands[i].UnExecute();
                if (content != null)
                {
                    calculateContent.Combine(content);
                }
            }
            return calculateContent;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// curStartTime advances past each pasted clip. A clip rejected by AudioCanAdd is skipped
        /// and does not move the cursor, and AudioCanAdd takes the duration by ref, so it may
        /// shorten the duration before it is used.
        /// </summary>
        private void InitCommands()
        {
            var curStartTime = _startTime;

            int gapDur = 0;
            int last = 0;
            foreach (var t in _audioClips)
            {
                var entity = t;
                int duration = entity.ClipData.Duration;
                //粘贴素材设置可以粘贴的最大长度,主要为了保证最小Frame为1
                if (!Unitity.AudioCanAdd(curStartTime, ref duration))
                    continue;
                if (last > 0)
                {
                    //然后求出两段音频之间的间隙
                    gapDur = entity.ClipData.BeginTime - _audioClips[last - 1].ClipData.EndTime;
                }

                int clipStartTime = gapDur + curStartTime;
                // The next cursor includes the gap. Example: start 0, a duration of 100 frames
                // converted by GetOut, and the gap is added to it.
                int endTime = clipStartTime + TimeConverter.GetOut(duration);

                // In and Out are parsed as integers, so a non-numeric value throws; Out is then
                // recomputed from the possibly shortened duration. Example: In 10 and duration 50
                // give Out 59.
                int curIn = int.Parse(entity.ClipData.In);
                int curOut = int.Parse(entity.ClipData.Out);
                curOut = curIn + duration - 1;


                //计算选中的
                //先调用判断，然后再删除
                this.InitDelAudioCommands(clipStartTime);
                //然后再添加
                var addCommand = CreateAddAudioCommand(t, clipStartTime, curIn, curOut);
                this._commands.Add(addCommand);



                curStartTime = endTime;


                _selectClipContent = entity;

                ///结束时间与音频素材的播放时间的头值要保持一致
                _seekFrame = clipStartTime;

                last++;
            }


            // With no pasted clip the end time equals the start time.
            _endTime = curStartTime;
        }

        /// <summary>
        /// Runs during construction, before any queued command executes, so each search sees the
        /// track as it was before the paste.
        /// </summary>
        private void InitDelAudioCommands(int startTime)
        {
            //影响的素材都在这个里面
            List<AudioOperEntity> audioOperEntities = new List<AudioOperEntity>();
            using (var _audioLogic = new AudioLogic())
            {
                audioOperEntities = _audioLogic.FindTrimDeleteAudioByAddAudio(startTime);
            }

            foreach (var entity in audioOperEntities)
            {
                if (entity.Action == AudioOperAction.Delete)
                {
                    DeleteAudioCommand command = new DeleteAudioCommand(entity.ClipContent, this._afterExecCmd);
                    this._commands.Add(command);
                }
                else if (entity.Action == AudioOperAction.TrimRight)
                {
                    TrimAudioAndEffectCommand command = new TrimAudioAndEffectCommand(entity.ClipContent, 0, entity.Change, false, this._afterExecCmd);
                    this._commands.Add(command);
                }

            }

        }

        /// <summary>
        /// Copies the clip's effects into a new list and reads the reverse flag and speed from its
        /// resource, so the pasted clip keeps both; the defaults of 1 and false are always replaced
        /// inside the using block.
        /// </summary>
        private AddAudioCommand CreateAddAudioCommand(AudioClipContent audioClipContent, int startTime, int cInt, int cOut)
        {
            var length = TimeConverter.GetFPSLength(cOut - cInt);

            List<AddFilterContent> addFilterContents = new List<AddFilterContent>();
            if (audioClipContent.Effects.Any())
            {
                addFilterContents.AddRange(audioClipContent.Effects);
            }

            double speedValue = 1;
            bool reverse = false;

            using (var _audioLogic = new AudioLogic())
            {
                reverse = _audioLogic.GetIsReverse(audioClipContent.ClipData.Resource);
                speedValue = _audioLogic.GetSpeedValue(audioClipContent.ClipData.Resource);
            }
            return new AddAudioCommand(audioClipContent.ClipData.RawModel, startTime, cInt, length, speedValue, reverse, addFilterContents, false, this._afterExecCmd);
        }

        #endregion

    }
}
