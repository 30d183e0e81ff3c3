/*
 * Moves a text or picture animation clip to a new time and track as one undoable unit, built from
 * up to three kinds of part: a track-add command when no destination track is given, a
 * MoveAnimationCommand for the clip itself, and trim or delete commands for clips that TrackLogic
 * reports the move will overlap. All parts are created in the constructor, so the set of side
 * effects is fixed before Execute runs. Execute and UnExecute merge each part's CommandModel into
 * one result. AfterExecuteCmd passes post-processing to the parts, then raises move, seek and
 * selection notifications through the shared callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Bridge.SingleFlow.Project.Track;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    /// <summary>
    /// 元素移动命令
    /// </summary>
    class AnimationMoveCommand : BaseCommand
    {
        /// <summary>
        /// Callback shared with every child command; it receives each notification status raised
        /// after execution.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Holds "Execute" or "UnExecute" from the last call, so AfterExecuteCmd can choose the
        /// notification order and which track goes into the tag.
        /// </summary>
        private string _executeType;
        private AddClipContent _clipContent;
        private int _destTime;
        private string _desTrackId;
        private MoveAnimationCommand _moveAnimationCommand;
        /// <summary>
        /// Trim and delete commands for clips affected by the move, filled once by
        /// FindTrimAndDeleteClipByMove.
        /// </summary>
        private List<BaseCommand> _lstCommand;
        /// <summary>
        /// Stays null when a destination track id was supplied; otherwise it creates the new track
        /// the clip moves onto.
        /// </summary>
        private TrackAddCommand _addTrackCommand;
        /// <summary>
        /// Track id captured at construction, before any move, so the post-execute notification can
        /// name the track the clip left.
        /// </summary>
        private string _srcTrack;
        private SelectionEneity _selectionEneity;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AnimationMoveCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _afterExecCmd = afterExecCmd;

            _desTrackId = desTrackId;
            _srcTrack = _clipContent.TrackID;
            // InitCommand may replace _desTrackId with a generated id, so it must run after
            // _desTrackId is assigned.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        #region 实现接口

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            var entity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterTextAnimationMove,
                ClipContent = _clipContent
            };
            //text,picture
            foreach (var item in _lstCommand)
            {
                item.AfterExecuteCmd();
            }

            // After Execute, the new track's post-processing runs before the notification tagged
            // with the source track. After UnExecute, the notification tagged with the destination
            // track goes first and the track command's post-processing follows.
            if (_executeType == "Execute")
            {
                _addTrackCommand?.AfterExecuteCmd();
                entity.Tag = _srcTrack;
                _afterExecCmd?.Invoke(entity);
            }
            else
            {
                entity.Tag = _desTrackId;
                _afterExecCmd?.Invoke(entity);
                _addTrackCommand?.AfterExecuteCmd();
            }

            // Both follow-up notifications use the clip's current BeginTime, which reflects
            // whichever direction of the move was applied last.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterAnimationTextMove,
                SeekTime = _clipContent.BeginTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _clipContent.BeginTime
            });

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var item in _lstCommand)
            {
                item.AfterCPPCmd(msg);
            }
            _addTrackCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmd = new CommandModel();

            // The track is added before the move because the move targets the id generated for
            // that track.
            if (_addTrackCommand != null)
            {
                var stCmd = _addTrackCommand.Execute();
                cmd.Combine(stCmd);
            }

            var moveCmd = _moveAnimationCommand.Execute();
            cmd.Combine(moveCmd);

            foreach (var item in _lstCommand)
            {
                var stCmd = item.Execute();
                cmd.Combine(stCmd);
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmd = new CommandModel();

            // The move is undone first so the clip is off the added track before that track's add
            // is undone; child commands are then undone in the same list order used by Execute.
            var moveCmd = _moveAnimationCommand.UnExecute();
            cmd.Combine(moveCmd);

            if (_addTrackCommand != null)
            {
                var stCmd = _addTrackCommand.UnExecute();
                cmd.Combine(stCmd);
            }

            foreach (var item in _lstCommand)
            {
                var stCmd = item.UnExecute();
                cmd.Combine(stCmd);
            }
            return cmd;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand()
        {
            // Order matters: InitTrackCommand fills _desTrackId, which both the
            // MoveAnimationCommand and the overlap search need.
            _lstCommand = new List<BaseCommand>();
            InitTrackCommand();
            _moveAnimationCommand = new MoveAnimationCommand(_clipContent, _destTime, _desTrackId, _afterExecCmd);
            FindTrimAndDeleteClipByMove();
        }

        private void FindTrimAndDeleteClipByMove()
        {
            var entity = _clipContent;
            List<TextAnimationEntity> lstArguments;
            using (var logic = new TrackLogic())
            {
                // Asks TrackLogic which clips in the destination range and track must be trimmed
                // or deleted for the moved clip to fit.
                lstArguments = logic.FindTrimAndDeleteClipByMove(entity, _destTime, _desTrackId);
            }
            // Each trim result becomes its own begin/end update command, carrying the new times
            // computed by TrackLogic.
            lstArguments.FindAll(t => t.Action == TextAnimationAction.TrimClip).ForEach(t =>
            {
                var item = t;
                _lstCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, _afterExecCmd));
            });

            //text,picture
            var lstText = lstArguments.Where(item => item.ClipContent.RawModel._Type == MaterialType.Text && item.Action == TextAnimationAction.DeleteClip).Select(item => item.ClipContent).ToList();
            // Deleted text clips are batched into one TextDeleteCommand, and none is added when
            // the list is empty.
            if (lstText.Count > 0)
            {
                _lstCommand.Add(new TextDeleteCommand(lstText, _afterExecCmd));
            }
            var lstPic = lstArguments.Where(item => item.ClipContent.RawModel._Type == MaterialType.ScrawlPicture && item.Action == TextAnimationAction.DeleteClip).Select(item => item.ClipContent).ToList();
            // Each deleted scrawl picture gets its own DeleteAnimationCommand; delete results for
            // other material types produce no command here.
            lstPic.ForEach(t =>
            {
                var clipContent = t;
                _lstCommand.Add(new DeleteAnimationCommand(clipContent, _afterExecCmd));
            });
        }

        /// <summary>
        /// 初始化轨道命令
        /// </summary>
        private void InitTrackCommand()
        {
            // A supplied destination track means no new track is needed and _addTrackCommand stays
            // null.
            if (!String.IsNullOrEmpty(_desTrackId))
            {
                return;
            }
            var nTrackNo = -1;
            using (var logic = new TrackLogic())
            {
                // The new id is one past the current track count: with three tracks, the clip
                // targets "Track4".
                nTrackNo = logic.GetTrackCount() + 1;
                _addTrackCommand = new TrackAddCommand(_afterExecCmd);
            }

            _desTrackId = $"Track{nTrackNo}";
        }

        private void SetSelection()
        {
            // Replaces any earlier selection with just the moved clip.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
        #endregion
    }
}
