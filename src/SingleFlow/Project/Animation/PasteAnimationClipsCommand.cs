/*
 * Pastes the first copied animation clip at a given start time, adding a track when needed. At
 * construction InitCommand picks the target track. With no tracks it queues a new one. Otherwise
 * it scans upward from a starting level for the first track with no text animations in the pasted
 * span, and queues a new track when every track up to the count is occupied, if
 * Unitity.CanAddTrack allows. On an existing track the clip's duration may be shortened by
 * Unitity.TextAnimationCanAdd. If no track can be found or the clip does not fit, no commands are
 * queued and Execute returns an empty result. Track commands run before the clip on Execute and
 * after it on UnExecute.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    class PasteAnimationClipsCommand : BaseCommand
    {
        #region 字段 && 属性
        /// <summary>
        /// 时间线的片段
        /// </summary>
        private readonly List<AddClipContent> _clips;

        /// <summary>
        /// 命令
        /// </summary>
        private readonly List<BaseCommand> _commands;

        /// <summary>
        /// Holds at most one AddAnimationCommand, because InitCommand adds a single one.
        /// </summary>
        private readonly List<AddAnimationCommand> _animationCommands;

        /// <summary>
        /// 轨道ID
        /// </summary>
        private readonly string _trackId;

        /// <summary>
        /// 选中的片段
        /// </summary>
        private AddClipContent _selectClipContent;
        /// <summary>
        /// Taken from the add command's Selection. It is the pasted clip after Execute and null
        /// after UnExecute, because the add command clears its selection on undo.
        /// </summary>
        public AddClipContent SelectClipContent => _selectClipContent;

        /// <summary>
        /// 粘贴后应该定位的位置
        /// </summary>
        public int SeekFrame => _startTime;

        /// <summary>
        /// 回调
        /// </summary>
        private readonly Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// 起始时间
        /// </summary>
        private readonly int _startTime;
        #endregion

        /// <summary>
        /// Commands are planned here from the track state at construction time.
        /// </summary>
        public PasteAnimationClipsCommand(List<AddClipContent> addClips, int startTime,
            Action<ProjectOperEntity> afterExecCmd, string trackId = "")
        {
            _trackId = trackId;
            _clips = addClips;
            _afterExecCmd = afterExecCmd;
            _commands = new List<BaseCommand>();
            _animationCommands = new List<AddAnimationCommand>();
            _startTime = startTime;
            InitCommand();
        }

        #region Execute
        public override void AfterCPPCmd(string msg)
        {
            foreach (var command in _commands)
            {
                command.AfterCPPCmd(msg);
            }

            foreach (var command in _animationCommands)
            {
                command.AfterCPPCmd(msg);
            }
        }

        public override void AfterExecuteCmd()
        {
            foreach (var command in _commands)
            {
                command.AfterExecuteCmd();
            }
            foreach (var command in _animationCommands)
            {
                command.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// Track commands run first so that the target track exists before the clip is added. Null
        /// results are skipped.
        /// </summary>
        public override CommandModel Execute()
        {
            var commandModel = new CommandModel();
            foreach (var command in _commands)
            {
                var cmdItem = command.Execute();
                if (cmdItem != null)
                {
                    commandModel.Combine(cmdItem);
                }
            }

            foreach (var command in _animationCommands)
            {
                var cmdItem = command.Execute();
                if (cmdItem != null)
                {
                    commandModel.Combine(cmdItem);
                }
            }

            // Left unchanged when nothing was planned.
            if (_animationCommands.Any())
            {
                _selectClipContent = _animationCommands.FirstOrDefault()?.Selection;
            }
            return commandModel;
        }
        #endregion

        #region UnExecute
        /// <summary>
        /// Clip steps are undone before track steps, the reverse of Execute, so an added track is
        /// empty when it is taken out.
        /// </summary>
        public override CommandModel UnExecute()
        {
            var commandModel = new CommandModel();

            foreach (var command in _animationCommands)
            {
                var cmdItem = command.UnExecute();
                if (cmdItem != null)
                {
                    commandModel.Combine(cmdItem);
                }
            }

            foreach (var command in _commands)
            {
                var cmdItem = command.UnExecute();
                if (cmdItem != null)
                {
                    commandModel.Combine(cmdItem);
                }
            }

            // Takes the add command's selection, which is null after its undo, so the selection is
            // cleared.
            _selectClipContent = _animationCommands.FirstOrDefault()?.Selection;
            return commandModel;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 初始化命令
        /// </summary>
        public void InitCommand()
        {
            // Only the first clip is pasted. _clips must hold at least one clip, because its
            // Duration is read below.
            var addClip = _clips.FirstOrDefault();

            // Starting point for the track search. GetAnimationTrackCommand overwrites it with the
            // chosen track.
            string trackId = "Track1";

            int trackCount = 0;
            // False means every scanned track is busy and no track may be added, so the command
            // stays empty.
            if (!GetAnimationTrackCommand(_clips, ref trackId, ref trackCount))
            {
                return;
            }

            int localTrackLevel = TrackUtil.GetLevel(trackId);
            int startTime = _startTime;
            int _duration = addClip.Duration;

            // When trackCount is 0 the track is brand new and empty, so no fit check is needed.
            // Otherwise the call may shorten the duration through its out value, or reject the
            // paste.
            if (trackCount > 0)
            {
                if (!Unitity.TextAnimationCanAdd(startTime, localTrackLevel, _duration, out _duration))
                {
                    return;
                }
            }

            var addAnimationCommand = new AddAnimationCommand(addClip, startTime, _duration, localTrackLevel, _afterExecCmd);
            //保存命令
            _animationCommands.Add(addAnimationCommand);
        }

        /// <summary>
        /// 获取字幕轨道的命令
        /// </summary>
        /// <param name="trackCount">字幕轨道的数量</param>
        private bool GetAnimationTrackCommand(List<AddClipContent> addClips, ref string trackID, ref int trackCount)
        {
            // The first clip's track ID is used only when the given ID is blank.
            var addClip = addClips.FirstOrDefault();

            var trackLogic = new TrackLogic();

            trackCount = trackLogic.GetTrackCount();
            // With no tracks, text track 1 is chosen and a TrackAddCommand is queued.
            if (trackCount <= 0)
            {
                trackID = TrackUtil.GetTextTrackID(1);
                _commands.Add(new Track.TrackAddCommand(_afterExecCmd));
                return true;
            }

            if (string.IsNullOrWhiteSpace(trackID))
            {
                trackID = addClip.TrackID;
            }

            bool hasTrack = true;

            int trackLevel = TrackUtil.GetLevel(trackID);
            // The search window covers all clips together. For example, clips of 50 and 30 frames
            // give 80 frames from _startTime.
            var duration = addClips.Sum(c => c.Duration);

            // The first free track wins. Example: 3 tracks, scanning from level 1, with tracks 1
            // and 2 busy and 3 free, picks track 3. If all three are busy, j == 3 queues a fourth
            // track. If the starting level exceeds the count, the loop is skipped and the given ID
            // is kept.
            for (int j = trackLevel; j <= trackCount; j++)
            {
                string trackToItemTrackID = TrackUtil.GetTextTrackID(j);

                var animations = trackLogic.FindTextAnimations(_startTime, duration, trackToItemTrackID);
                if (!animations.Any())
                {
                    trackLevel = j;
                    trackID = trackToItemTrackID;
                    break;
                }

                if (j == trackCount)
                {
                    // The track limit is checked only once the last existing track turns out to be
                    // busy.
                    hasTrack = Unitity.CanAddTrack();

                    if (!hasTrack)
                    {
                        break;
                    }

                    trackLevel = trackCount + 1;
                    trackID = TrackUtil.GetTextTrackID(trackLevel);
                    _commands.Add(new Track.TrackAddCommand(_afterExecCmd));
                    break;
                }
            }

            trackLogic.Dispose();
            return hasTrack;
        }
        #endregion
    }
}
