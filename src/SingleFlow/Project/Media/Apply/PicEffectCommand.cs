/*
 * Changes the basic picture properties of one clip as an undoable step by wrapping a single
 * PicBscEffectCommand. If that change alters the clip's duration, the constructor queues commands
 * that update or delete the texts and animations the track logic reports for this clip's ID and
 * new duration. Execute and UnExecute run the picture command, the lazily built placeholder-media
 * command and the text/animation commands in that order, merging their results. AfterExecuteCmd
 * forwards to the children, sends notifications whose seek time depends on whether this is the
 * first run, and selects the clip. Unlike the apply-all command, it never recalculates video
 * transitions.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.GuideService;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    internal class PicEffectCommand : BaseCommand
    {
        private AddClipContent _stClipContent;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        private PicBscEffectCommand _picBscEffectCommand;
        private int _totalChangeDuration = 0;
        private List<BaseCommand> _lstTextAnimationCommand;
        private BaseCommand _placeholderMediaCommand;
        /// <summary>
        /// Reused across runs; SetSelection clears and refills it each time.
        /// </summary>
        private SelectionEneity _selectionEneity;

        private int _seekTime;
        /// <summary>
        /// True until the end of the first AfterExecuteCmd; controls both seeking and
        /// UpdateSelectionEdit.
        /// </summary>
        private bool _firstExecute = true;
        private bool _onitPlaceholderMedia;

        public PicEffectCommand(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            // Must be built before InitCommand, which reads its DurationChanged and Duration.
            _picBscEffectCommand = new PicBscEffectCommand(stClipContent, srcPropertiesModel, changePropertiesModel, _afterExecCmd);
            // Records the edit in the user operation log with the clip's file name.
            RecodeOperate(_stClipContent?.RawModel);
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        #region Action日志
        private void RecodeOperate(SelneTro.Models.MaterialModel material)
        {
            _userOperate?.GeneralOperate("property", "Video Property:" + material.FileName, false);
        }

        #endregion

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            _picBscEffectCommand?.AfterExecuteCmd();
            foreach (var cmd in _lstTextAnimationCommand)
            {
                cmd.AfterExecuteCmd();
            }

            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            // The first run does not seek (-1) unless the duration changed; later runs always
            // seek. Example: first execute with no duration change sends -1; a redo sends
            // _seekTime.
            bool seek = !_firstExecute;
            int? totalTime = null;
            if (_picBscEffectCommand.DurationChanged)
            {
                seek = true;
                // Total time is fetched only when the duration changed; otherwise it stays null.
                totalTime = GetTotalTime();
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterPicBscChange,
                ClipContent = _stClipContent,
                Tag = _picBscEffectCommand.DurationChanged,
                SeekTime = seek ? _seekTime : -1,
                TotalTime = totalTime,
            });

            // Same seek rule as the first notification; the status follows the duration flag.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = _picBscEffectCommand.DurationChanged ? ProjectOperStatus.AfterTimelineDurationChanged : ProjectOperStatus.AfterTimelineDataChange,
                SeekTime = seek ? _seekTime : -1
            });
            SetSelection();
            // Cleared after SetSelection so the first selection goes out with UpdateSelectionEdit
            // false.
            _firstExecute = false;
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
            _picBscEffectCommand?.AfterCPPCmd(msg);
            foreach (var cmd in _lstTextAnimationCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel command = new CommandModel();
            if (_picBscEffectCommand != null)
            {
                CommandModel basicCmd = _picBscEffectCommand.Execute();
                command.Combine(basicCmd);
            }
            // Built on the first Execute only; later calls reuse the same command.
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
            return command;
        }

        public override CommandModel UnExecute()
        {
            // Undoes in the same order as Execute; the placeholder command is skipped if Execute
            // never ran.
            _executeType = "UnExecute";
            CommandModel command = new CommandModel();
            if (_picBscEffectCommand != null)
            {
                CommandModel basicCmd = _picBscEffectCommand.UnExecute();
                command.Combine(basicCmd);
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
            return command;
        }

        private void InitCommand()
        {
            InitTextAnimationCommand();
        }

        private void InitTextAnimationCommand()
        {
            _lstTextAnimationCommand = new List<BaseCommand>();
            // Without a duration change, no texts or animations are touched and the list stays
            // empty.
            if (!_picBscEffectCommand.DurationChanged)
            {
                return;
            }
            int duration = _picBscEffectCommand.Duration;
            List<TextAnimationEntity> lstText = new List<TextAnimationEntity>();
            using (TrackLogic logic = new TrackLogic())
            {
                // Scoped to this clip's ID, with its new duration.
                lstText = logic.FindTextAnimationChangeByMediaApplyAll(_stClipContent.ID, duration, out _totalChangeDuration);
            }
            lstText.ForEach(t =>
            {
                if (t.Action == TextAnimationAction.ToUpdate)
                {
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.ToDelete)
                {
                    // Only VideoTitle and Animation clips marked for deletion get a delete
                    // command; other types are left in place.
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
        private void InitPlaceholderMedia()
        {
            // Guard flag, so the placeholder command is requested only once per command instance.
            if (_onitPlaceholderMedia)
            {
                return;
            }
            _onitPlaceholderMedia = true;
            _placeholderMediaCommand = SingleFlow.Project.PlaceholderMedia.PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _selectionEneity.UpdateSelectionEdit = true;
            // The flag is read here but cleared by AfterExecuteCmd after this call returns.
            if (_firstExecute)
            {
                _selectionEneity.UpdateSelectionEdit = false;
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}
