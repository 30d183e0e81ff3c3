/*
 * Adds an animation clip as one undoable step that may also need a new track and changes to clips
 * already there. The constructor does all planning at once. It adds a track when none exists or
 * when level -1 is requested. It asks TrackLogic which clips on the target track the new span
 * affects, then queues a begin/end update for each modified clip and deletes for removed text and
 * stamp animations. Execute runs the track add, then the clip add, then the queued commands.
 * UnExecute removes the clip before the track, then undoes the queued commands. AfterExecuteCmd
 * refreshes the project and then notifies each child in the matching order.
 */
using SelneTro.Bridge.Models;
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using System;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Bridge.SingleFlow.Project.Track;
using SelneTro.Bridge.SingleFlow.Project.Text;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    class AnimationAddCommand : BaseCommand
    {

        private MaterialModel _stMaterial;

        /// <summary>
        /// -1 means "put it on a new track". InitTrackCommand replaces it with a real level before
        /// the inner add command is built.
        /// </summary>
        private int _trackLevel;

        private int _startTime;

        private int _duration;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        /// <summary>
        /// Null unless a new track is needed.
        /// </summary>
        TrackAddCommand _addTrackCommand;
        AddAnimationCommand _addAnimationCommand;

        /// <summary>
        /// Update and delete commands for clips the new clip overlaps. They are filled by
        /// FindTrimAndDeleteClipByAdd.
        /// </summary>
        List<BaseCommand> _lstCommand;

        /// <summary>
        /// All child commands are built here, so the track count and overlapping clips are read at
        /// construction time, not at Execute.
        /// </summary>
        public AnimationAddCommand(MaterialModel materialModel, int startTime, int duration,
                                   int trackLevel, Action<ProjectOperEntity> afterExecCmd)
        {
            _stMaterial = materialModel;
            _startTime = startTime;
            _duration = duration;
            _trackLevel = trackLevel;

            _afterExecCmd = afterExecCmd;

            InitCommand();
        }

        #region Execute
        /// <summary>
        /// Notifies in the same order the work was done: track then clip on execute, and clip then
        /// track on undo.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            if (_executeType == "Execute")
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addAnimationCommand?.AfterExecuteCmd();
            }
            else
            {
                _addAnimationCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }

            foreach (var command in _lstCommand)
            {
                command.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            _addTrackCommand?.AfterCPPCmd(msg);
            _addAnimationCommand?.AfterCPPCmd(msg);

            foreach (var command in _lstCommand)
            {
                command.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// The track is added first so that it exists when the clip is placed on it. The seek frame
        /// is copied from the inner add command.
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel stCmd = new CommandModel();
            if (_addTrackCommand != null)
            {
                CommandModel stTrackCmd = _addTrackCommand.Execute();
                stCmd.Combine(stTrackCmd);
            }

            if (_addAnimationCommand != null)
            {
                CommandModel stAniCmd = _addAnimationCommand.Execute();
                stCmd.Combine(stAniCmd);
                _seekFrame = _addAnimationCommand.SeekFrame;
            }

            foreach (var command in _lstCommand)
            {
                CommandModel cmd = command.Execute();
                stCmd.Combine(cmd);
            }
            return stCmd;
        }
        #endregion

        #region UnExecute
        /// <summary>
        /// The clip is removed before its track.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            if (_addAnimationCommand != null)
            {
                // 执行删除操作
                CommandModel stAniCmd = _addAnimationCommand.UnExecute();
                stCmd.Combine(stAniCmd);
            }

            if (_addTrackCommand != null)
            {
                CommandModel stTrackCmd = _addTrackCommand.UnExecute();
                stCmd.Combine(stTrackCmd);
            }

            foreach (var command in _lstCommand)
            {
                CommandModel cmd = command.UnExecute();
                stCmd.Combine(cmd);
            }
            return stCmd;
        }

        /// <summary>
        /// Order matters. InitTrackCommand fixes _trackLevel and _trackId, and both the overlap
        /// search and the inner add command read them afterwards.
        /// </summary>
        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();

            InitTrackCommand();
            FindTrimAndDeleteClipByAdd();
            _addAnimationCommand = new AddAnimationCommand(_stMaterial, _startTime, _duration, _trackLevel, _afterExecCmd);
        }

        private void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                var trackCount = logic.GetTrackCount();
                // With no tracks at all, any requested level is ignored and a new track is forced.
                if (trackCount == 0)
                {
                    _trackLevel = -1;
                }

                if (_trackLevel == -1)
                {
                    AddNewTrack(trackCount);
                }
            }

            // For example, level 2 gives "Track2", the ID used for the overlap search.
            _trackId = $"Track{_trackLevel}";
        }

        private void AddNewTrack(int trackCount)
        {
            // The new track goes after the existing ones. For example, 3 tracks give level 4, and
            // 0 tracks give level 1.
            _trackLevel = trackCount + 1;
            // 创建各种命令
            _addTrackCommand = new TrackAddCommand(_afterExecCmd);
        }
        #endregion

        string _trackId;
        /// <summary>
        /// Zero until Execute copies it from the inner add command.
        /// </summary>
        public int SeekFrame => _seekFrame;
        int _seekFrame;

        /// <summary>
        /// Valid after Execute, when the inner command has set it.
        /// </summary>
        public AddClipContent Selection => _addAnimationCommand.Selection;

        /// <summary>
        /// Uses the start, duration and track ID fixed earlier to ask TrackLogic which existing
        /// clips the new one affects and how (modify or delete).
        /// </summary>
        private void FindTrimAndDeleteClipByAdd()
        {
            int startTime = _startTime;
            int duration = _duration;

            List<TextAnimationEntity> items;
            using (TrackLogic logic = new TrackLogic())
            {
                items = logic.FindTrimAndDeleteClipByAdd(startTime, duration, _trackId, false);
            }

            // Each clip marked Modify gets its own command that sets the begin and end times
            // returned by the search.
            var actionItems = items.FindAll(t => t.Action == TextAnimationAction.Modify);
            actionItems.ForEach(t => _lstCommand.Add(
                                    new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent,
                                    t.BeginTime, t.EndTime, _afterExecCmd)));

            // Text animations to remove are grouped into a single TextDeleteCommand, which is
            // skipped when there are none.
            var deleteItems = items.Where(item => item.ClipContent.RawModel._Type == MaterialType.TEXTANIMATE && item.Action == TextAnimationAction.Delete).Select(item => item.ClipContent).ToList();
            if (deleteItems.Count > 0)
            {
                _lstCommand.Add(new TextDeleteCommand(deleteItems, _afterExecCmd));
            }

            // Stamp animations to remove each get a separate DeleteAnimationCommand.
            var stampDeleteItems = items.FindAll(t => t.ClipContent.RawModel._Type == MaterialType.STAMPANIMATE && t.Action == TextAnimationAction.Delete);
            stampDeleteItems.ForEach(t => _lstCommand.Add(new DeleteAnimationCommand(t.ClipContent, _afterExecCmd)));
        }
    }
}
