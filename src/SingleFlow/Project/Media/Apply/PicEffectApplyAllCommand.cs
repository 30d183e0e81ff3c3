/*
 * Applies one requested picture change to every picture clip on the timeline as a single undoable
 * step, with one PicBscEffectCommand per clip built in the constructor. Only the frame count comes
 * from the requested change; each clip keeps its own flips, rotation, effect and motion material.
 * When any child changes a clip's duration, the constructor also queues commands that update or
 * delete texts and animations, and execution then recalculates video transitions. Execute and
 * UnExecute run the effect children, the placeholder-media command, the text/animation commands
 * and the transition update in that order, merging their CommandModel results into one.
 * AfterExecuteCmd forwards to the children, sends status notifications through the callback and
 * reselects the edited clip.
 */
using SelneTro.Bll.Services;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.GuideService;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    internal class PicEffectApplyAllCommand : BaseCommand
    {
        /// <summary>
        /// Clip the user edited: its child command's duration drives the text/animation adjustment,
        /// and it supplies the seek time and the clip reselected after each run.
        /// </summary>
        private AddClipContent _stClipContent;
        private MedisBasicEditPropertiesModel _srcPropertiesModel;
        private MedisBasicEditPropertiesModel _changePropertiesModel;

        /// <summary>
        /// Optional status callback, also passed to every child command so all notifications go
        /// through one channel; every call site uses ?. so null is tolerated.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        /// <summary>
        /// Filled once in the constructor from the picture clips present then; clips added later
        /// are not part of this command.
        /// </summary>
        private List<PicBscEffectCommand> _lstMedisBscEffectCommand;
        /// <summary>
        /// Stays empty unless some child reports DurationChanged when the command is built.
        /// </summary>
        private List<BaseCommand> _lstTextAnimationCommand;
        /// <summary>
        /// Built lazily on the first Execute and reused afterwards; null is tolerated by Execute
        /// and UnExecute.
        /// </summary>
        private BaseCommand _placeholderMediaCommand;

        private int _seekTime;
        /// <summary>
        /// Output of FindTextAnimationChangeByMediaApplyAll; while it is 0,
        /// UpdateAllVideoTransition returns an empty CommandModel.
        /// </summary>
        private int _totalChangeDuration = 0;
        private SelectionEneity _selectionEneity;
        /// <summary>
        /// Makes the first SetSelection send UpdateSelectionEdit = false; later calls send true.
        /// </summary>
        private bool _firstExecute = true;
        private bool _durationChanged;
        private bool _onitPlaceholderMedia;

        public PicEffectApplyAllCommand(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _srcPropertiesModel = srcPropertiesModel;
            _changePropertiesModel = changePropertiesModel;
            _afterExecCmd = afterExecCmd;
            // Must run before anything reads _lstMedisBscEffectCommand or
            // _lstTextAnimationCommand, which Execute, UnExecute and AfterExecuteCmd iterate
            // without null checks.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Reset on each call so the flag reflects only this run's children.
            _durationChanged = false;
            int? totalTime = null;
            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                cmd.AfterExecuteCmd();
                // Total time is queried once, at the first child reporting a duration change. With
                // children A (unchanged), B and C (both changed), the query runs right after B's
                // AfterExecuteCmd and before C's.
                if (cmd.DurationChanged && !_durationChanged)
                {
                    _durationChanged = true;
                    totalTime = GetTotalTime();
                }
            }
            foreach (var cmd in _lstTextAnimationCommand)
            {
                cmd.AfterExecuteCmd();
            }
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);

            // First notification carries whether any duration changed (Tag) and the total time,
            // which stays null when none did.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterPicBscApplyAll,
                ClipContent = _stClipContent,
                Tag = _durationChanged,
                SeekTime = _seekTime,
                TotalTime = totalTime,
            });

            // Second notification picks the duration-changed or data-changed status from the same
            // flag.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = _durationChanged ? ProjectOperStatus.AfterTimelineDurationChanged : ProjectOperStatus.AfterTimelineDataChange,
                SeekTime = _seekTime,
            });
            // Selection is sent last, after both notifications.
            SetSelection();
        }

        private int GetTotalTime()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                return logic.GetMaxTime();
            }
        }
        public override void AfterCPPCmd(string msg)
        {
            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            foreach (var cmd in _lstTextAnimationCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel command = new CommandModel();
            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                CommandModel effectCmd = cmd.Execute();
                command.Combine(effectCmd);
            }
            // Created here, after the effect children have executed, and only on the first Execute
            // because of the guard flag.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                CommandModel placeholderMediaCmd = _placeholderMediaCommand.Execute();
                command.Combine(placeholderMediaCmd);
            }
            foreach (var cmd in _lstTextAnimationCommand)
            {
                CommandModel animationCmd = cmd.Execute();
                command.Combine(animationCmd);
            }
            // Runs after the text/animation commands so transitions are recalculated on the final
            // timeline.
            command.Combine(UpdateAllVideoTransition());
            return command;
        }

        /// <summary>
        /// Children are undone in the same order as Execute, not reversed; if UnExecute runs before
        /// any Execute, the placeholder command does not exist yet and is skipped.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel command = new CommandModel();
            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                CommandModel effectCmd = cmd.UnExecute();
                command.Combine(effectCmd);
            }
            if (_placeholderMediaCommand != null)
            {
                CommandModel placeholderMediaCmd = _placeholderMediaCommand.UnExecute();
                command.Combine(placeholderMediaCmd);
            }
            foreach (var cmd in _lstTextAnimationCommand)
            {
                CommandModel animationCmd = cmd.UnExecute();
                command.Combine(animationCmd);
            }
            command.Combine(UpdateAllVideoTransition());
            return command;
        }

        private void InitCommand()
        {
            // Effect children must exist first: InitTextAnimationCommand reads their
            // DurationChanged and Duration.
            InitEffectCommand();
            InitTextAnimationCommand();
        }

        private void InitEffectCommand()
        {
            _lstMedisBscEffectCommand = new List<PicBscEffectCommand>();
            List<AddClipContent> lstMedisContent = new List<AddClipContent>();
            using (MediaLogic logic = new MediaLogic())
            {
                lstMedisContent = logic.FindAllPicClip();
            }
            foreach (var item in lstMedisContent)
            {
                int fixRotate = 0;
                // Rotation comes from the "transition.fix_rotate_x" filter property when present,
                // otherwise 0; int.Parse throws if the stored value is not integer text.
                if (item.AttributeInfo != null && item.AttributeInfo.FilterRotate != null && item.AttributeInfo.FilterRotate.Property.TryGetValue("transition.fix_rotate_x", out object fixRotateObj))
                {
                    fixRotate = int.Parse(fixRotateObj.ToString());
                }
                // Snapshot of the clip's current state, with Frames fixed at 0.
                MedisBasicEditPropertiesModel srcPropertiesModel = new MedisBasicEditPropertiesModel()
                {
                    FlipV = item.AttributeInfo.FlipV,
                    FlipH = item.AttributeInfo.FlipH,
                    MediaRotation = fixRotate,
                    Frames = 0,
                };
                // Same flips and rotation, so only Frames differs from the snapshot. Each material
                // field is the clip's first attached item of that type, or null when there is
                // none.
                MedisBasicEditPropertiesModel changePropertiesModel = new MedisBasicEditPropertiesModel()
                {
                    FlipV = srcPropertiesModel.FlipV,
                    FlipH = srcPropertiesModel.FlipH,
                    MediaRotation = srcPropertiesModel.MediaRotation,
                    Frames = _changePropertiesModel.Frames,

                    EffectMaterialModel = item.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == SelneTro.Models.MaterialType.EffectVideo)?.RawModel,
                    MotionMaterialModel = item.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == SelneTro.Models.MaterialType.Motion)?.RawModel,
                };
                _lstMedisBscEffectCommand.Add(new PicBscEffectCommand(item, srcPropertiesModel, changePropertiesModel, _afterExecCmd));
            }
        }

        private LabelledValue<string> GetLU3D(AddClipContent stClip)
        {
            string Lut3DName = stClip.AttributeInfo.GetLUTByName();
            if (string.IsNullOrWhiteSpace(Lut3DName) && Lut3DName != "None")
            {
                Lut3DName = CubeLUTFilesService.GetCache()[stClip.AttributeInfo.LUT3D];
            }
            return new LabelledValue<string>(stClip.AttributeInfo.LUT3D, Lut3DName);
        }

        private void InitTextAnimationCommand()
        {
            _lstTextAnimationCommand = new List<BaseCommand>();
            // Without any duration change, no texts or animations move, and _totalChangeDuration
            // stays 0 so transitions are left as they are.
            if (_lstMedisBscEffectCommand.Where(t => t.DurationChanged).Count() <= 0)
            {
                return;
            }
            // Uses the edited clip's new duration; -1 means that clip is not among the picture
            // clips, and nothing is queued.
            int duration = GetClipDuration();
            if (duration <= 0)
            {
                return;
            }
            List<TextAnimationEntity> lstText = new List<TextAnimationEntity>();
            using (TrackLogic logic = new TrackLogic())
            {
                // Passes null as the clip id, while the single-clip command passes its clip's ID.
                lstText = logic.FindTextAnimationChangeByMediaApplyAll(null, duration, out _totalChangeDuration);
            }
            lstText.ForEach(t =>
            {
                if (t.Action == TextAnimationAction.ToUpdate)
                {
                    // Moves the text or animation to the begin and end times computed by the track
                    // logic.
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.ToDelete)
                {
                    // Only texts (VideoTitle) and animations can be deleted; other material types marked for
                    // deletion are left alone.
                    if (t.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.VideoTitle)
                    {
                        _lstTextAnimationCommand.Add(new SingleFlow.Project.Text.DeleteTextCommand(t.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Animation)
                    {
                        _lstTextAnimationCommand.Add(new DeleteAnimationCommand(t.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        private int GetClipDuration()
        {
            // Matched by ID, because the children wrap the clip objects returned by
            // FindAllPicClip.
            PicBscEffectCommand cmd = _lstMedisBscEffectCommand.Find(t => t.ClipContent.ID == _stClipContent.ID);
            if (cmd != null)
            {
                return cmd.Duration;
            }
            return -1;
        }

        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }
            _onitPlaceholderMedia = true;
            // Whatever this returns is kept for every later Execute and UnExecute.
            _placeholderMediaCommand = SingleFlow.Project.PlaceholderMedia.PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        private void SetSelection()
        {
            // Cleared and refilled on each call because the same selection object is reused across
            // runs.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _selectionEneity.UpdateSelectionEdit = true;
            if (_firstExecute)
            {
                _selectionEneity.UpdateSelectionEdit = false;
                _firstExecute = false;
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
        private CommandModel UpdateAllVideoTransition()
        {
            // A zero total change means no text or animation was shifted, so an empty CommandModel
            // is merged.
            if (_totalChangeDuration == 0)
            {
                return new CommandModel();
            }
            using (TransitionLogic logic = new TransitionLogic())
            {
                return logic.UpdateAllVideoTransition();
            }
        }
    }
}
