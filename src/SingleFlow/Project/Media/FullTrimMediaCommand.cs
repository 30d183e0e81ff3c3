/*
 * Performs a full trim of one media clip as a single undoable composite command. The constructor
 * turns the requested absolute in and out points into left and right trim deltas. When either
 * delta is nonzero, it builds child commands: a media trim, a recalculated audio fade edit, and
 * updates or deletions for the text and animation clips the trim affects. Execute and UnExecute
 * run the children in the same order, add a placeholder-media command on the first Execute, and
 * finish by recomputing all video transitions. AfterExecuteCmd forwards to the children, then
 * reports the clip, a seek time and a new selection through the callback.
 */
using System;
using System.Collections.Generic;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.Models.Model.EnumType;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.GAService.Models;
using Newtonsoft.Json.Linq;
using SelneTro.ProjectService.TrackOper.Logic.Text;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 全裁切文件命令
    /// </summary>
    internal class FullTrimMediaCommand : BaseCommand
    {
        /// <summary>
        /// Clip being trimmed. Its In and Out strings are parsed as the current source in and out
        /// points, and it is the target of every child command.
        /// </summary>
        private AddClipContent _clipContent;

        /// <summary>
        /// New absolute in and out points. They are only set when the requested span is long
        /// enough; otherwise they stay 0 and no trim or audio command is built.
        /// </summary>
        private int _newIn;

        private int _newOut;

        /// <summary>
        /// Caller-supplied callback, possibly null. It is passed to every child command and used to
        /// report status, seek time and selection after execution.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        //裁切入点
        private int _trimLeft;

        //裁切出点
        private int _trimRight;

        //执行类型 Execute或者UnExecute
        private string _executeType;

        /// <summary>
        /// Null when both trim deltas are 0, in which case Execute and UnExecute skip it.
        /// </summary>
        private MedisTrimCommand _medisTrimCommand;

        /// <summary>
        /// Created only when the media logic returns an audio fade pair for the new range.
        /// </summary>
        private AudioEditCommand _medisAudioEditCommand;

        /// <summary>
        /// Created at the start of InitCommand, before the early return, so the ForEach calls never
        /// see null even when the trim is skipped.
        /// </summary>
        private List<BaseCommand> _lstTextAnimationCommand;

        //占位符媒体
        private BaseCommand _placeholderMediaCommand;

        /// <summary>
        /// Transition found for this clip's ID. For Out and Cross types, its Out length extends
        /// _transitionEndTime.
        /// </summary>
        private AddTransitionContent _upTransitionContent;

        //转场结束时的时间
        private int _transitionEndTime;

        //执行选中的素材
        private SelectionEneity _selectionEneity;

        //seek时间
        private int _seekTime;

        //是否初始化占位符媒体
        private bool _onitPlaceholderMedia;

        //SetTrim时是否淡出
        private bool _bFadeOut = true;

        public FullTrimMediaCommand(AddClipContent clipContent, int newIn, int newOut, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _afterExecCmd = afterExecCmd;

            // Must run before InitCommand, which decides from _trimLeft and _trimRight whether any
            // child commands are built.
            CalNewInOut(newIn, newOut);

            // Seeded with the clip's begin time before InitCommand, because FindUpTransition adds
            // the transition's out length to this value.
            _transitionEndTime = _clipContent.BeginTime;
            InitCommand();

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // The seek position is the clip begin time plus any Out or Cross transition length;
            // for example, begin 500 with a transition Out of 30 seeks to 530.
            _seekTime = _transitionEndTime;
            _medisTrimCommand?.AfterExecuteCmd();
            _medisAudioEditCommand?.AfterExecuteCmd();

            _lstTextAnimationCommand.ForEach(c =>
            {
                c.AfterExecuteCmd();
            });

            // Two notifications are sent at the same seek time: first the trim result with the
            // clip, then a total seek frame update.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterMedisFullTrim,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateTotalSeekFrame,
                SeekTime = _seekTime
            });

            // Selection is set last, so the trimmed clip is selected after the other updates have
            // been reported.
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel stCommandModel = new CommandModel();

            if (_medisTrimCommand != null)
            {
                CommandModel stMedisTrimCommand = _medisTrimCommand.Execute();
                stCommandModel.Combine(stMedisTrimCommand);
            }

            if (_medisAudioEditCommand != null)
            {
                CommandModel stMedisAudioEditCommand = _medisAudioEditCommand.Execute();
                stCommandModel.Combine(stMedisAudioEditCommand);
            }

            // The placeholder-media command is created once, on the first Execute, and reused by
            // UnExecute and any later Execute.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                CommandModel stplaceholderMediaCommand = _placeholderMediaCommand.Execute();
                stCommandModel.Combine(stplaceholderMediaCommand);
            }

            _lstTextAnimationCommand.ForEach(c =>
            {
                CommandModel stTextAnimation = c.Execute();
                stCommandModel.Combine(stTextAnimation);
            });

            // Transitions are recomputed across the whole project after every child has run, so
            // they reflect the new clip lengths.
            stCommandModel.Combine(UpdateAllVideoTransition());
            return stCommandModel;
        }

        public override CommandModel UnExecute()
        {
            // Children are undone in the same order they were executed, not in reverse.
            _executeType = "UnExecute";

            CommandModel stCommandModel = new CommandModel();
            if (_medisTrimCommand != null)
            {
                CommandModel stMedisTrimCommand = _medisTrimCommand.UnExecute();
                stCommandModel.Combine(stMedisTrimCommand);
            }

            if (_medisAudioEditCommand != null)
            {
                CommandModel stMedisAudioEditCommand = _medisAudioEditCommand.UnExecute();
                stCommandModel.Combine(stMedisAudioEditCommand);
            }

            // Stays null if Execute has never run, since the placeholder command is only created
            // there.
            if (_placeholderMediaCommand != null)
            {
                CommandModel stplaceholderMediaCommand = _placeholderMediaCommand.UnExecute();
                stCommandModel.Combine(stplaceholderMediaCommand);
            }

            _lstTextAnimationCommand.ForEach(c =>
            {
                CommandModel stTextAnimation = c.UnExecute();
                stCommandModel.Combine(stTextAnimation);
            });

            stCommandModel.Combine(UpdateAllVideoTransition());
            return stCommandModel;
        }

        private void InitCommand()
        {
            _lstTextAnimationCommand = new List<BaseCommand>();

            //全裁切操作统计输出
            RecodeOperate(_clipContent.RawModel);

            // The usage record and the transition lookup both run before the early return, so they
            // happen even when the trim changes nothing.
            FindUpTransition();

            // Both deltas are 0 when the requested range equals the current one or when
            // CalNewInOut rejected it as too short; no child commands are created in either case.
            if (_trimLeft == 0 && _trimRight == 0)
            {
                return;
            }

            _medisTrimCommand = new MedisTrimCommand(_clipContent, _trimLeft, _trimRight, _afterExecCmd, false);

            // Text and animation changes are computed from the trim deltas, so _trimLeft and
            // _trimRight must already be set.
            InitTextAnimationCommand();

            // Uses _newIn and _newOut, which are set here because nonzero deltas mean CalNewInOut
            // accepted the range.
            InitUpdateMedisAudioCommand();
        }

        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("full trim operate", $"{material.FileName} execute full trim operate", false);
            _gAService?.RecordBehavior(new MaterialFullTrimModel());
        }

        /// <summary>
        /// Derives the trim deltas relative to the clip's current In and Out. The span check adds
        /// one so that both end frames count; if the check fails, every field keeps its default of
        /// 0. int.Parse throws if In or Out is not an integer string.
        /// </summary>
        private void CalNewInOut(int newIn, int newOut)
        {
            int iSrcIn = int.Parse(_clipContent.In);
            int iSrcOut = int.Parse(_clipContent.Out);
            // newIn and newOut are the new absolute in and out points.
            int imedisSrcLength = newOut - newIn;
            // Example: with In 100, Out 400, newIn 110, newOut 300, the clip becomes 110..300, so
            // trimLeft 10 and trimRight -100.
            if (imedisSrcLength + 1 >= TimeConverter.GetMinFPS())
            {
                _newIn = newIn;
                // This equals newOut. Each delta is then the signed shift of one edge: positive
                // moves it right and negative moves it left.
                _newOut = _newIn + imedisSrcLength;
                _trimLeft = _newIn - iSrcIn;
                _trimRight = _newOut - iSrcOut;
            }
        }

        private void InitTextAnimationCommand()
        {
            AddClipContent clip = _clipContent;
            List<TextAnimationEntity> lstTextAnimation = null;
            using (TrackLogic stLogic = new TrackLogic())
            {
                // Returns an action for each text or animation item affected by the trim; each
                // action becomes a child command below.
                lstTextAnimation = stLogic.FindTextAnimationChangeByTrimMedia(clip, _trimLeft, _trimRight);
            }
            lstTextAnimation.ForEach(t =>
            {
                TextAnimationEntity item = t;
                // A Trim action keeps the item but gives it the new begin and end times computed
                // by the logic.
                if (t.Action == TextAnimationAction.Trim)
                {
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, _afterExecCmd));
                    return;
                }

                // A Remove action deletes the item with the command that matches its material
                // type; any other type gets no command.
                if (t.Action == TextAnimationAction.Remove)
                {
                    if (t.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstTextAnimationCommand.Add(new DeleteTextCommand(item.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommand.Add(new DeleteAnimationCommand(item.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        private void InitUpdateMedisAudioCommand()
        {
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> tuple = null;
            using (MediaLogic stLogic = new MediaLogic())
            {
                // Returns a pair of audio properties for the new range, passed to AudioEditCommand
                // as Item1 then Item2; null means no audio command is created.
                tuple = stLogic.CalcAudioFadeInOutBySetTrim(_clipContent, _newIn, _newOut, _bFadeOut);
            }
            if (tuple != null)
            {
                _medisAudioEditCommand = new AudioEditCommand(_clipContent, tuple.Item1, tuple.Item2, _afterExecCmd);
            }
        }

        private void FindUpTransition()
        {
            using (TransitionLogic stLogic = new TransitionLogic())
            {
                _upTransitionContent = stLogic.FindTransition("", _clipContent.ID);
            }

            if (_upTransitionContent != null)
            {
                _transitionEndTime += CalcTranOut(_upTransitionContent);
            }
        }

        /// <summary>
        /// Only Out and Cross transitions contribute their Out value. Any other type yields 0,
        /// which leaves the seek time at the clip begin.
        /// </summary>
        private int CalcTranOut(AddTransitionContent transition)
        {
            int out_iRes = 0;
            switch (transition.TransitionType)
            {
                case TransitionType.Out:
                case TransitionType.Cross:
                    out_iRes = int.Parse(transition.Out);
                    break;
            }

            return out_iRes;
        }

        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }

            // The flag is set before the call, so a null result is not retried on later
            // executions.
            _onitPlaceholderMedia = true;
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        private void SetSelection()
        {
            // Clearing first means only the trimmed clip is reported as selected.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }

        /// <summary>
        /// The transition logic's update of every video transition is returned here and merged into
        /// the caller's command model.
        /// </summary>
        private CommandModel UpdateAllVideoTransition()
        {
            using (TransitionLogic stLogic = new TransitionLogic())
            {
                return stLogic.UpdateAllVideoTransition();
            }
        }
    }
}
