/*
 * Moves a text or sticker clip to a new time and track as one undoable composite. Construction
 * builds the parts: an optional TrackAddCommand when no destination track is given, a
 * MoveTextCommand for the clip itself, and commands that trim or delete the clips the moved clip
 * would overlap, as found by TrackLogic. Execute runs the track command first, then the move, then
 * the overlap commands, merging their CommandModels. UnExecute reverses the move before removing
 * the added track. AfterExecuteCmd refreshes the project, reports to the callback and reselects
 * the moved clip.
 */
namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    using SelneTro.Bridge.Models;
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using SelneTro.ProjectService.TrackOper.Logic.Animation;
    using SelneTro.ProjectService.TrackOper.Logic.Track;
    using SelneTro.Models;
    using SelneTro.ProjectService;
    using SelneTro.ProjectService.TrackOper.Logic.Media;
    using SelneTro.ProjectService.TrackOper.Logic.Text;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 文本轨迹上文本块的移动 
    /// </summary>
    internal class TextMoveCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Set to "Execute" or "UnExecute" by the last run. AfterExecuteCmd uses it to choose which
        /// track to report and when the added track's follow-up runs.
        /// </summary>
        private string _executeType;
        private AddClipContent _clipContent;
        private int _destTime;
        private string _desTrackId;
        private MoveTextCommand _moveTextCommand;
        /// <summary>
        /// Trim and delete commands for the overlapped clips. They run after the move in both
        /// directions.
        /// </summary>
        private List<BaseCommand> _lstCommand;
        /// <summary>
        /// Non-null only when the move targets a new track.
        /// </summary>
        private Track.TrackAddCommand _addTrackCommand;

        /// <summary>
        /// 来自轨道
        /// </summary>
        private string _srcTrack;

        private SelectionEneity _selectionEneity;
        private int _seekTime;

        /// <summary>
        /// 构造函数（移动到指定轨道）
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="destTime"></param>
        /// <param name="desTrackId"></param>
        /// <param name="afterExecCmd"></param>
        public TextMoveCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _afterExecCmd = afterExecCmd;
            _desTrackId = desTrackId;
            // Captured before any command runs, so AfterExecuteCmd can report the track the clip
            // came from.
            _srcTrack = _clipContent.TrackID;
            // InitCommand may fill _desTrackId with a generated id, so the fields it reads must be
            // set first.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            var posInfo = new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterTextAnimationMove,
                ClipContent = _clipContent
            };

            // 素材block操作，包括文本素材和贴纸素材
            foreach (var item in _lstCommand)
            {
                item.AfterExecuteCmd();
            }
            // After a forward run, the added track's follow-up runs before the source track is
            // reported. After undo, the destination track is reported first and the track
            // follow-up runs afterwards.
            if (_executeType == "Execute")
            {
                _addTrackCommand?.AfterExecuteCmd();
                // 更新Text轨道对应索引
                posInfo.Tag = _srcTrack;
                _afterExecCmd?.Invoke(posInfo);
            }
            else
            {
                // 更新Text轨道对应索引
                posInfo.Tag = _desTrackId;
                _afterExecCmd?.Invoke(posInfo);
                _addTrackCommand?.AfterExecuteCmd();
            }
            // The seek position is taken from the clip's BeginTime as it stands once the commands
            // have run.
            _seekTime = _clipContent.BeginTime;
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterAnimationTextMove,
                SeekTime = _seekTime,
            });
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime,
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
            CommandModel cmdModel = new CommandModel();
            // The new track has to exist before the clip is moved onto it.
            if (_addTrackCommand != null)
            {
                CommandModel addTrackModel = _addTrackCommand.Execute();
                cmdModel.Combine(addTrackModel);
            }
            CommandModel moveTextModel = _moveTextCommand.Execute();
            cmdModel.Combine(moveTextModel);


            // 素材block操作，包括文本素材和贴纸素材
            foreach (var item in _lstCommand)
            {
                CommandModel model = item.Execute();
                cmdModel.Combine(model);
            }
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();

            // 素材block操作，包括文本素材和贴纸素材
            CommandModel moveTextModel = _moveTextCommand.UnExecute();
            cmdModel.Combine(moveTextModel);
            // The order is reversed from Execute: the clip leaves the added track before that
            // track is removed.
            if (_addTrackCommand != null)
            {
                CommandModel addTrackModel = _addTrackCommand.UnExecute();
                cmdModel.Combine(addTrackModel);
            }
            foreach (var item in _lstCommand)
            {
                CommandModel model = item.UnExecute();
                cmdModel.Combine(model);
            }

            return cmdModel;
        }

        private void InitCommand()
        {
            // The order of the steps below matters: InitTrackCommand may set _desTrackId, and both
            // MoveTextCommand and the overlap search then use it.
            _lstCommand = new List<BaseCommand>();
            // 新增轨道命令
            InitTrackCommand();
            // 拖动文本动画命令
            _moveTextCommand = new MoveTextCommand(_clipContent, _destTime, _desTrackId,_afterExecCmd);
            // 目标可修剪和删除的文本动画生成命令
            FindTrimAndDeleteClipByMove();
        }

        /// <summary>
        /// 根据移动后所在区间，查找可修剪和删除的文本动画生成命令
        /// </summary>
        private void FindTrimAndDeleteClipByMove()
        {
            var srcClip = _clipContent;
            var moveTime = _destTime;
            var destTrackId = _desTrackId;
            List<TextAnimationEntity> list;
            using (var bll = new TrackLogic())
            {
                // TrackLogic finds, for the clip's new span on the destination track, which clips
                // to trim and which to delete.
                list = bll.FindTrimAndDeleteClipByMove(srcClip, moveTime,destTrackId);
            }
            // 1、先找要修剪闭区间文本动画的命令
            list.FindAll(t => t.Action == TextAnimationAction.Trim)
                .ForEach(t =>
                {
                    var item = t;
                    // Each trimmed clip gets its own command carrying its new begin and end times.
                    _lstCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, _afterExecCmd));
                });

            //动画删除Command
            var lstClipAnimateDelete = list.Where(item => (item.ClipContent as AddClipContent).RawModel._Type == SelneTro.Models.MaterialType.TEXT && item.Action == TextAnimationAction.Delete).Select(item => item.ClipContent).ToList();
            // All text clips to delete go into one TextDeleteCommand, which is added only when
            // there is at least one.
            if (lstClipAnimateDelete.Count > 0)
            {
                _lstCommand.Add(new TextDeleteCommand(lstClipAnimateDelete, _afterExecCmd));
            }
            //贴纸动画删除Command
            var lstStickerAnimateDelete = list.Where(item => (item.ClipContent as AddClipContent).RawModel._Type == SelneTro.Models.MaterialType.STICKER && item.Action == TextAnimationAction.Delete).Select(item => item.ClipContent).ToList();
            // Stickers are removed with one DeleteAnimationCommand each, so none is added for an
            // empty list.
            lstStickerAnimateDelete.ForEach(t =>
            {
                var item = t;
                _lstCommand.Add(new Animation.DeleteAnimationCommand(item, _afterExecCmd));
            });
        }

        /// <summary>
        /// 新增轨道命令
        /// </summary>
        private void InitTrackCommand()
        {
            // A given track id means no new track is needed, and _addTrackCommand stays null.
            if (!string.IsNullOrEmpty(_desTrackId))
            {
                return;
            }
            int cnt = -1;
            using (var trackLogic = new TrackLogic())
            {
                // The new track's id is derived from the track count. For example, three tracks
                // give cnt 4 and the id "Track4".
                cnt = trackLogic.GetTrackCount() + 1;

                // 添加新Track
                _addTrackCommand = new Track.TrackAddCommand(_afterExecCmd);
            }
            _desTrackId = $"Track{cnt}";
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            // The moved clip becomes the only selection and is sent to the callback with the
            // SetSelection status.
            _selectionEneity.TextAnimationClips.Add(_clipContent);

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}
