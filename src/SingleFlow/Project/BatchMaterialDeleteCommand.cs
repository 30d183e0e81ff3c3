/*
 * Deletes a mixed selection of media clips, texts, animations, audio clips and transitions as one
 * undoable command, built from per-item child delete commands. The constructor widens the caller's
 * lists before building the children. It adds every transition attached to a deleted media clip.
 * It also asks the track logic which texts and animations must be deleted or retimed because of
 * the removed media and audio. Execute and UnExecute run the children in fixed orders and merge
 * their CommandModels, and AfterCPPCmd and AfterExecuteCmd then pass on to the same children. The
 * _executeType string set by the last Execute or UnExecute decides the seek time, the follow-up
 * order and the selection sent back.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Audio;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project
{
    /// <summary>
    /// 素材批量删除--多文件
    /// </summary>
    class BatchMaterialDeleteCommand : BaseCommand
    {
        /// <summary>
        /// Media clips chosen by the caller. They go to one batch media delete command and also
        /// drive the transition lookup, the text and animation lookup, the seek time and the
        /// total-time flag.
        /// </summary>
        private List<AddClipContent> _lstMedia;

        /// <summary>
        /// Texts exactly as passed in, kept apart from _lstAllText so that undo reselects only what
        /// the caller chose.
        /// </summary>
        private List<AddClipContent> _lstText;

        /// <summary>
        /// Caller's texts plus texts the track logic marks for deletion, with no repeated ID. One
        /// DeleteTextCommand is built per entry.
        /// </summary>
        private List<AddClipContent> _lstAllText;

        /// <summary>
        /// Animations exactly as passed in, used only to rebuild the selection after undo.
        /// </summary>
        private List<AddClipContent> _lstAnimation;

        /// <summary>
        /// Caller's animations plus animations the track logic marks for deletion, with no repeated
        /// ID. One DeleteAnimationCommand is built per entry.
        /// </summary>
        private List<AddClipContent> _lstAllAnimation;

        /// <summary>
        /// Audio clips exactly as passed in, used only to rebuild the selection after undo.
        /// </summary>
        private List<AudioClipContent> _lstAudio;

        /// <summary>
        /// Copy of the caller's audio clips. InitAudioCommand replaces it with a list sorted by
        /// ClipData.Index, which FindMediaSeekTime relies on when it takes the last entry.
        /// </summary>
        private List<AudioClipContent> _lstAllAudio;

        /// <summary>
        /// Transitions exactly as passed in, used only to rebuild the selection after undo.
        /// </summary>
        private List<AddTransitionContent> _lstTransitionContent;

        /// <summary>
        /// Caller's transitions plus those found on both sides of every deleted media clip, unique
        /// by ID.
        /// </summary>
        private List<AddTransitionContent> _lstAllTransitionContent;


        /// <summary>
        /// Null when no media clips are passed. Every use checks for null first.
        /// </summary>
        private BatchMedisDeleteCommand _medisDeleteCommand;

        private List<DeleteTransitionCommand> _lstDeleteTransitionCommand;

        private List<DeleteTextCommand> _lstDeleteTextCommand;

        private List<DeleteAnimationCommand> _lstDeleteAnimationCommand;

        private List<DeleteAudioCommand> _lstDeleteAudioCommand;

        /// <summary>
        /// Retimes texts and animations that stay but whose begin and end times the track logic
        /// says must change.
        /// </summary>
        private List<UpdateTextAnimationBeginEndTimeCommand> _lstUpdateTextAnimationCommand;

        /// <summary>
        /// Created on the first Execute from the project state after media removal. Its concrete
        /// type (add, delete or alter placeholder) decides where UnExecute undoes it.
        /// </summary>
        private BaseCommand _placeholderMediaCommand;

        /// <summary>
        /// Host callback, passed to every child command and invoked by this command to report
        /// status, refresh and selection.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// Either "Execute" or "UnExecute", set at the start of the matching method. Null until one
        /// of them has run.
        /// </summary>
        private string _executeType;

        /// <summary>
        /// Fallback seek position when neither the media nor the audio rules apply.
        /// </summary>
        private int _currentFrame;

        private SelectionEneity _selectionEneity;

        /// <summary>
        /// Seek position computed by FindMediaSeekTime and sent with both notifications in
        /// AfterExecuteCmd.
        /// </summary>
        private int _seekTime;

        private bool _updateTotalTime = false;


        /// <summary>
        /// Guards InitPlaceholderMedia so the placeholder command is computed once and reused by
        /// later Execute calls.
        /// </summary>
        private bool _initPlaceholderMedia = false;

        /// <summary>
        /// 批量删除素材
        /// </summary>
        /// <param name="lstMedia"></param>
        /// <param name="lstText"></param>
        /// <param name="lstAnimation"></param>
        /// <param name="lstAudio"></param>
        /// <param name="lstTransitionContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <param name="currentFrame"></param>
        public BatchMaterialDeleteCommand(List<AddClipContent> lstMedia, List<AddClipContent> lstText, List<AddClipContent> lstAnimation, List<AudioClipContent> lstAudio, List<AddTransitionContent> lstTransitionContent, Action<ProjectOperEntity> afterExecCmd, int currentFrame)
        {
            // The _lstAll* lists are copies, so additions made during classification leave both
            // the caller's lists and the original _lst* selections unchanged.
            this._lstMedia = lstMedia;
            this._lstText = lstText;
            this._lstAllText = new List<AddClipContent>();
            this._lstAllText.AddRange(this._lstText);

            this._lstAnimation = lstAnimation;
            this._lstAllAnimation = new List<AddClipContent>();
            this._lstAllAnimation.AddRange(this._lstAnimation);

            this._lstAudio = lstAudio;
            this._lstAllAudio = new List<AudioClipContent>();
            this._lstAllAudio.AddRange(this._lstAudio);

            this._lstTransitionContent = lstTransitionContent;
            this._lstAllTransitionContent = new List<AddTransitionContent>();
            this._lstAllTransitionContent.AddRange(this._lstTransitionContent);

            this._afterExecCmd = afterExecCmd;

            this._currentFrame = currentFrame;
            this._selectionEneity = new SelectionEneity();

            // Classification must run before InitCommand, because the child delete commands are
            // built from the widened _lstAll* lists.
            ClassifyMaterialData();

            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            this.RefreshProject();
            // After Execute, children are notified in type order with media after texts,
            // animations and audio. After UnExecute, the media command is notified first, followed
            // by transitions, audio, texts and animations. Retiming commands come last in both
            // cases.
            if (_executeType == "Execute")
            {
                foreach (var item in this._lstDeleteTransitionCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in this._lstDeleteTextCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in this._lstDeleteAnimationCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in this._lstDeleteAudioCommand)
                {
                    item.AfterExecuteCmd();
                }
                if (this._medisDeleteCommand != null)
                {
                    this._medisDeleteCommand.AfterExecuteCmd();
                }
                foreach (var item in this._lstUpdateTextAnimationCommand)
                {
                    item.AfterExecuteCmd();
                }
            }
            else
            {
                if (this._medisDeleteCommand != null)
                {
                    this._medisDeleteCommand.AfterExecuteCmd();
                }
                foreach (var item in this._lstDeleteTransitionCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in this._lstDeleteAudioCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in this._lstDeleteTextCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in this._lstDeleteAnimationCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in this._lstUpdateTextAnimationCommand)
                {
                    item.AfterExecuteCmd();
                }
            }

            // The total time needs updating only when media clips were deleted or a placeholder
            // command exists. For example, deleting only two texts gives false, so a plain forced
            // refresh is requested.
            this._updateTotalTime = (_lstMedia.Count > 0) || (_placeholderMediaCommand != null);

            // Two notifications follow. The first reports the batch delete with the seek time and
            // puts the total-time flag in Tag. The second asks for a forced refresh, with or
            // without a total-time update.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterBatchMaterialDelete,
                SeekTime = _seekTime,
                Tag = _updateTotalTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = _updateTotalTime == true ? ProjectOperStatus.UpdateTotalTimeAndForcRefresh : ProjectOperStatus.ForcRefresh, //此处判断，若无素材可UpdateForcRefresh
                SeekTime = _seekTime,
                ForcRefresh = true
            });

            // The selection is sent last, after the refresh notifications.
            SetSelection();
        }

        /// <summary>
        /// Passes the message to every child delete and retiming command. The placeholder command
        /// is not included.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (var item in this._lstDeleteTransitionCommand)
            {
                item.AfterCPPCmd(msg);
            }
            foreach (var item in this._lstDeleteTextCommand)
            {
                item.AfterCPPCmd(msg);
            }
            foreach (var item in this._lstDeleteAnimationCommand)
            {
                item.AfterCPPCmd(msg);
            }
            foreach (var item in this._lstDeleteAudioCommand)
            {
                item.AfterCPPCmd(msg);
            }
            if (this._medisDeleteCommand != null)
            {
                this._medisDeleteCommand.AfterCPPCmd(msg);
            }
            foreach (var item in this._lstUpdateTextAnimationCommand)
            {
                item.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// Chooses the playhead position after the operation. With media it works from the clip of
        /// lowest Index. With no media but audio, it may snap to the end of the play range.
        /// Otherwise it keeps the frame passed to the constructor.
        /// </summary>
        private int FindMediaSeekTime()
        {
            // Sorting by Index makes the first element the earliest deleted clip on the track.
            var lstClipOrderBy = this._lstMedia?.OrderBy(t => t.Index);
            var stFirstClip = lstClipOrderBy?.FirstOrDefault();

            if (stFirstClip != null)
            {
                using (MediaLogic mediaLogic = new MediaLogic())
                {
                    if(_executeType == "Execute")
                    {
                        // Called from Execute before any child runs, so this count still includes
                        // the clips about to be deleted.
                        int nMediaCount = mediaLogic.Count();
                        // Seeks to 0 when the track holds at most two clips or the earliest
                        // deleted clip is at the start.
                        if (nMediaCount <= 2 || stFirstClip.Index == 0)
                        {
                            return 0;
                        }
                        //删除片段删除后为最后一个
                        if (lstClipOrderBy.Count() + stFirstClip.Index == nMediaCount)
                        {
                            // Example: with 5 clips, deleting indexes 3 and 4 gives 2 + 3 = 5, so
                            // the seek goes to the start of the clip at index 2, which becomes the
                            // last clip.
                            AddClipContent stClip = mediaLogic.FindByIndex(stFirstClip.Index - 1);
                            return Unitity.CalcBeginSeekTime(stClip);
                        }
                        // Otherwise seeks to the begin time of the earliest deleted clip.
                        return stFirstClip.BeginTime;
                    }
                    // After UnExecute the clips are back, so the seek goes to the start computed
                    // for the earliest restored clip.
                    return Unitity.CalcBeginSeekTime(stFirstClip);
                }
            }
            else if (this._lstAllAudio.Count > 0)
            {
                // Takes the audio clip with the highest ClipData.Index, since InitAudioCommand
                // sorted the list.
                AudioClipContent stAudioClip = _lstAllAudio.LastOrDefault();
                if (_executeType == "Execute" && stAudioClip.ClipData.BeginTime != 0)
                {
                    using (TrackLogic trackLogic = new TrackLogic())
                    {
                        int nPlayMaxTime = trackLogic.GetMaxTimeWhitoutPlaceholder();
                        // Example: if the audio begins at 501 and the longest play time without
                        // placeholders is 500, the seek goes to 500.
                        if (stAudioClip.ClipData.BeginTime - 1 == nPlayMaxTime)
                        {
                            return nPlayMaxTime;
                        }
                    }
                }
            }
            return this._currentFrame;
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel commandModel = new CommandModel();
            // Computed before any child runs, so the media count it reads is the one before
            // deletion.
            this._seekTime = FindMediaSeekTime();

            foreach (var item in this._lstDeleteTextCommand)
            {
                CommandModel tempCommandModel = item.Execute();
                commandModel.Combine(tempCommandModel);
            }
            foreach (var item in this._lstDeleteAnimationCommand)
            {
                CommandModel tempCommandModel = item.Execute();
                commandModel.Combine(tempCommandModel);
            }
            // Audio deletes run from the highest ClipData.Index down, the reverse of the sorted
            // list.
            for (int i = this._lstDeleteAudioCommand.Count - 1; i >= 0; i--)
            {
                CommandModel tempCommandModel = this._lstDeleteAudioCommand[i].Execute();
                commandModel.Combine(tempCommandModel);
            }
            // Transitions are deleted before their media clips.
            foreach (var item in this._lstDeleteTransitionCommand)
            {
                CommandModel tempCommandModel = item.Execute();
                commandModel.Combine(tempCommandModel);
            }
            if (this._medisDeleteCommand != null)
            {
                CommandModel tempCommandModel = this._medisDeleteCommand.Execute();
                commandModel.Combine(tempCommandModel);
            }

            // Runs only after the media delete, so the placeholder decision sees the track without
            // the removed clips.
            InitPlaceholderMedia();

            if (_placeholderMediaCommand != null)
            {
                CommandModel tempCommandModel = this._placeholderMediaCommand.Execute();
                commandModel.Combine(tempCommandModel);
            }

            // Retiming runs last, after every delete and the placeholder update.
            foreach (var item in this._lstUpdateTextAnimationCommand)
            {
                CommandModel tempCommandModel = item.Execute();
                commandModel.Combine(tempCommandModel);
            }

            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel commandModel = new CommandModel();
            // An added placeholder is removed before the media are restored. A deleted or altered
            // placeholder is restored after them.
            if (_placeholderMediaCommand != null && _placeholderMediaCommand is AddPlaceholderMediaCommand)
            {
                CommandModel tempCommandModel = this._placeholderMediaCommand.UnExecute();
                commandModel.Combine(tempCommandModel);
            }

            if (this._medisDeleteCommand != null)
            {
                CommandModel tempCommandModel = this._medisDeleteCommand.UnExecute();
                commandModel.Combine(tempCommandModel);
            }

            if (_placeholderMediaCommand != null && (this._placeholderMediaCommand is DeletePlaceholderMediaCommand || _placeholderMediaCommand is AlterPlaceholderMediaCommand))
            {
                CommandModel tempCommandModel = this._placeholderMediaCommand.UnExecute();
                commandModel.Combine(tempCommandModel);
            }

            // Transitions, audio, texts and animations are restored after the media. The audio
            // list is walked in sorted order here, the reverse of Execute.
            foreach (var item in this._lstDeleteTransitionCommand)
            {
                CommandModel tempCommandModel = item.UnExecute();
                commandModel.Combine(tempCommandModel);
            }

            foreach (var item in this._lstDeleteAudioCommand)
            {
                CommandModel tempCommandModel = item.UnExecute();
                commandModel.Combine(tempCommandModel);
            }

            foreach (var item in this._lstDeleteTextCommand)
            {
                CommandModel tempCommandModel = item.UnExecute();
                commandModel.Combine(tempCommandModel);
            } 
            foreach (var item in this._lstDeleteAnimationCommand)
            {
                CommandModel tempCommandModel = item.UnExecute();
                commandModel.Combine(tempCommandModel);
            }
            foreach (var item in this._lstUpdateTextAnimationCommand)
            {
                CommandModel tempCommandModel = item.UnExecute();
                commandModel.Combine(tempCommandModel);
            }

            // Computed after everything is restored, so FindMediaSeekTime takes its branch that
            // does not count media.
            this._seekTime = FindMediaSeekTime();
            return commandModel;
        }

        private void InitCommand()
        {
            // Builds one media command and one child per widened entry. The retiming list was
            // already built during classification.
            InitMediaCommand();
            InitTransitionCommand();
            InitTextCommand();
            InitAnimationCommand();
            InitAudioCommand();
        }

        private void InitMediaCommand()
        {
            // A null or empty media list leaves _medisDeleteCommand null.
            if (this._lstMedia != null && this._lstMedia.Count > 0)
            {
                this._medisDeleteCommand = MedisOper.MedisDelete(this._lstMedia, this._afterExecCmd);
            }
        }

        private void InitTransitionCommand()
        {
            this._lstDeleteTransitionCommand = new List<DeleteTransitionCommand>();
            foreach (var transition in this._lstAllTransitionContent)
            {
                this._lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(transition, this._afterExecCmd));
            }
        }

        private void InitTextCommand()
        {
            this._lstDeleteTextCommand = new List<DeleteTextCommand>();
            foreach (var text in this._lstAllText)
            {
                this._lstDeleteTextCommand.Add(new DeleteTextCommand(text, this._afterExecCmd));
            }
        }

        private void InitAnimationCommand()
        {
            this._lstDeleteAnimationCommand = new List<DeleteAnimationCommand>();
            foreach (var animation in this._lstAllAnimation)
            {
                this._lstDeleteAnimationCommand.Add(new DeleteAnimationCommand(animation, this._afterExecCmd));
            }
        }

        private void InitAudioCommand()
        {
            this._lstDeleteAudioCommand = new List<DeleteAudioCommand>();
            // Sorting here fixes the order used for deletion, undo and the last-clip seek lookup.
            _lstAllAudio = _lstAllAudio.OrderBy(t => t.ClipData.Index).ToList();
            foreach (var audio in this._lstAllAudio)
            {
                this._lstDeleteAudioCommand.Add(new DeleteAudioCommand(audio, this._afterExecCmd));
            }
        }

        private void InitPlaceholderMedia()
        {
            // Later Execute calls skip the recompute and rerun the command built the first time.
            if (_initPlaceholderMedia)
            {
                return;
            }
            _initPlaceholderMedia = true;

            //删除片段更新占位符
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        /// <summary>
        /// 整理需要删除的素材数据
        /// </summary>
        private void ClassifyMaterialData()
        {
            FindMediaTransition();

            FindTextAnimationByDeleteMediaAudio();
        }

        /// <summary>
        /// 查询所有待删除视频片段的转场
        /// </summary>
        private void FindMediaTransition()
        {
            // Each media clip is looked up twice, once in each argument position of
            // FindTransition, to catch transitions on both of its sides.
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                foreach (var clip in _lstMedia)
                {
                    AddTransitionContent transition = transitionLogic.FindTransition(clip.ID, "");
                    PushTransition(transition);

                    transition = transitionLogic.FindTransition("", clip.ID);
                    PushTransition(transition);
                }
            }
        }

        private void PushTransition(AddTransitionContent transition)
        {
            if (transition == null)
            {
                return;
            }

            // Compares by ID so a transition shared by two deleted clips, or already passed in by
            // the caller, is added once.
            var transitionIndex = this._lstAllTransitionContent.Find(t => t.ID == transition.ID);

            if (transitionIndex != null)
            {
                return;
            }
            this._lstAllTransitionContent.Add(transition);
        }

        /// <summary>
        /// 查询所有影响的文字动画
        /// </summary>
        private void FindTextAnimationByDeleteMediaAudio()
        {
            // Built here rather than in InitCommand, because the same lookup also extends the text
            // and animation lists.
            _lstUpdateTextAnimationCommand = new List<UpdateTextAnimationBeginEndTimeCommand>();

            List<TextAnimationEntity> lstTextAnimation;
            using (TrackLogic trackLogic = new TrackLogic())
            {
                lstTextAnimation = trackLogic.FindTextAnimationByDeleteMediaAudio(this._lstMedia, this._lstAllAudio);
            }
            // UpdateBeginEndTime entries become retiming commands. Delete entries are added to the
            // text or animation list by material type when their ID is not already there. Any
            // other action or type is ignored.
            lstTextAnimation.ForEach(t =>
            {
                TextAnimationEntity stClip = t;
                if (t.Action == TextAnimationAction.UpdateBeginEndTime)
                {
                    _lstUpdateTextAnimationCommand.Add(
                          new UpdateTextAnimationBeginEndTimeCommand(stClip.ClipContent,
                        stClip.BeginTime,
                        stClip.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Delete)
                {
                    if (stClip.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        if (_lstAllText.Find(s => s.ID == stClip.ClipContent.ID) == null)
                        {
                            _lstAllText.Add(stClip.ClipContent);
                        }
                    }
                    else if (stClip.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        if (_lstAllAnimation.Find(s => s.ID == stClip.ClipContent.ID) == null)
                        {
                            _lstAllAnimation.Add(stClip.ClipContent);
                        }
                    }

                }
            });
        }


        /// <summary>
        /// After UnExecute it reselects exactly what the caller passed in, not the extra items
        /// found during classification. After Execute the selection is sent empty.
        /// </summary>
        private void SetSelection()
        {
            this._selectionEneity.Clear();
            if (this._executeType == "UnExecute")
            {
                this._selectionEneity.AddClips.AddRange(this._lstMedia);
                this._selectionEneity.TextAnimationClips.AddRange(this._lstText);
                this._selectionEneity.TextAnimationClips.AddRange(this._lstAnimation);
                this._selectionEneity.AddTransitions.AddRange(this._lstTransitionContent);
                this._selectionEneity.AudioClips.AddRange(this._lstAudio);
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = this._selectionEneity
            });
        }
    }
}
