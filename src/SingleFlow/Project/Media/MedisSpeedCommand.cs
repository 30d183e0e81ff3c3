/*
 * Changes a clip's speed, optionally with reverse, by composing sub-commands built at
 * construction. These are a SpeedMedisCommand for the clip itself, an AudioEditCommand made only
 * when the audio calculation returns a pair, and update or delete commands for text and animation
 * clips. A placeholder-media command is added lazily on the first Execute. Both directions run the
 * sub-commands in the same order, combine their results into one CommandModel and finish by
 * updating all video transitions. Afterwards the callback gets the speed result with the total
 * time, a total-seek update and the clip as selection.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class MedisSpeedCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// Requested speed; a value of 1 is handled specially in CalcSpeedLength and
        /// RecodeUserOper.
        /// </summary>
        private double _speed;
        /// <summary>
        /// Speed read from the clip's resource at construction; after an undo, this is the value
        /// reported to the callback.
        /// </summary>
        private double _srcSpeed;

        private bool _reverse;

        /// <summary>
        /// Clip length in frames at the new speed and, in _srcSpeedLength, at the source speed; the
        /// speed, audio and text-animation calculations all take both.
        /// </summary>
        private int _speedLength;
        private int _srcSpeedLength;

        private SpeedMedisCommand _speedMedisCommand;
        private AudioEditCommand _medisAudioEditCommand;
        /// <summary>
        /// Set to "Execute" or "UnExecute" by the last run; AfterExecuteCmd reads it to choose
        /// which speed to report.
        /// </summary>
        private string _executeType;

        private List<BaseCommand> _lstTextAnimationCommand;
        private BaseCommand _placeholderMediaCommand;

        private SelectionEneity _selectionEneity;
        private int _seekTime;
        /// <summary>
        /// Guards InitPlaceholderMedia so the placeholder command is created once and then reused
        /// by later redo and undo.
        /// </summary>
        private bool _onitPlaceholderMedia;
        public MedisSpeedCommand(AddClipContent stClipContent, double speed, bool reverse, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _speed = speed;
            _reverse = reverse;
            _afterExecCmd = afterExecCmd;
            _srcSpeed = stClipContent.Resource.GetSpeed();
            RecodeUserOper();

            // All sub-commands are built here from the clip as it is now, so later runs replay the
            // same computed values.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _speedMedisCommand?.AfterExecuteCmd();
            _medisAudioEditCommand?.AfterExecuteCmd();
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            var totalTime = GetTotalTime();
            // The tag is (speed, reverse), with the new speed after Execute and the source speed
            // after UnExecute. For example, changing 1.0 to 2.0 reports (2.0, reverse) and its
            // undo (1.0, reverse); the reverse flag is the requested one both times.
            var tag = Tuple.Create(_executeType == "Execute" ? _speed : _srcSpeed, _reverse);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.AfterMedisSpeedChange, ClipContent = _stClipContent, Tag = tag, SeekTime = _seekTime, TotalTime = totalTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UpdateTotalSeekFrame, SeekTime = _seekTime });

            _lstTextAnimationCommand.ForEach(t => t.AfterExecuteCmd());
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
            _speedMedisCommand?.AfterCPPCmd(msg);
            _medisAudioEditCommand?.AfterCPPCmd(msg);
            _lstTextAnimationCommand.ForEach(t =>  t.AfterCPPCmd(msg));
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            if (_speedMedisCommand != null)
            {
                var speedMedisCommand = _speedMedisCommand.Execute();
                stCommand.Combine(speedMedisCommand);
            }
            if (_medisAudioEditCommand != null)
            {
                var medisAudioEditCommand = _medisAudioEditCommand.Execute();
                stCommand.Combine(medisAudioEditCommand);
            }

            // The placeholder command is created on the first Execute, not in the constructor,
            // after the speed and audio steps above have run. If UnExecute is called before any
            // Execute, the field is still null and that step is skipped.
            InitPlaceholderMedia();

            if (_placeholderMediaCommand != null)
            {
                var medisAudioEditCommand = _placeholderMediaCommand.Execute();
                stCommand.Combine(medisAudioEditCommand);
            }

            _lstTextAnimationCommand.ForEach(t =>
            {
                var textAnimationCommand = t.Execute();
                stCommand.Combine(textAnimationCommand);
            });
            // Transitions are recalculated last in both directions, after every clip length
            // change.
            stCommand.Combine(UpdateAllVideoTransition());
            return stCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            if (_speedMedisCommand != null)
            {
                var speedMedisCommand = _speedMedisCommand.UnExecute();
                stCommand.Combine(speedMedisCommand);
            }
            if (_medisAudioEditCommand != null)
            {
                var medisAudioEditCommand = _medisAudioEditCommand.UnExecute();
                stCommand.Combine(medisAudioEditCommand);
            }
            if (_placeholderMediaCommand != null)
            {
                var medisAudioEditCommand = _placeholderMediaCommand.UnExecute();
                stCommand.Combine(medisAudioEditCommand);
            }
            _lstTextAnimationCommand.ForEach(t =>
            {
                var textAnimationCommand = t.UnExecute();
                stCommand.Combine(textAnimationCommand);
            });
            stCommand.Combine(UpdateAllVideoTransition());
            return stCommand;
        }

        private void RecodeUserOper()
        {
            // The reverse operation is logged whenever reverse is requested, but the analytics
            // event is recorded only when the clip's resource is not already reversed.
            if (_reverse)
            {
                _userOperate?.GeneralOperate("reverse", "Video Reverse:" + _stClipContent.RawModel.FileName, false);

                if (!_stClipContent.Resource.GetIsReverse())
                {
                    _gAService?.RecordBehavior(new MaterialSpeedReverseModel(true));
                }
            }

            // Logged only for a speed other than 1 that also differs from the source. For example,
            // 2.0 from 1.0 logs "fast speed" and 0.5 logs "slow speed", while going back to 1.0 or
            // keeping 2.0 logs nothing.
            if (_speed != 1 && _speed != _srcSpeed)
            {
                var type = _speed > 1;
                _userOperate?.GeneralOperate($"{(type ? "fast" : "slow")} speed", $"Video Speed({_speed}):{_stClipContent.RawModel.FileName}", false);

                _gAService.RecordBehavior(new MaterialSpeedModel(type));
            }
        }

        private void InitCommand()
        {
            // Lengths must be computed first, because the speed, audio and text-animation
            // calculations below all take them.
            CalcSpeedLength();
            _speedMedisCommand = new SpeedMedisCommand(_stClipContent, _speed, _speedLength, _srcSpeed, _srcSpeedLength, _reverse, _afterExecCmd);
            InitUpdateMediaAudioPropertiesCommand();
            InitTrimAndDeleteClipCommand();
        }

        private void InitTrimAndDeleteClipCommand()
        {
            _lstTextAnimationCommand = new List<BaseCommand>();

            List<TextAnimationEntity> lstTextAnimation = new List<TextAnimationEntity>();
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // Each returned entry carries an action and the clip it applies to; Trim entries
                // also carry the begin and end times used below.
                lstTextAnimation = trackLogic.FindTrimAndDeleteClipByMediaSpeed(_stClipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }

            InitTextAnimationCommand(lstTextAnimation);
        }

        private void InitTextAnimationCommand(List<TextAnimationEntity> in_lstTextAnimation)
        {
            in_lstTextAnimation.ForEach(t =>
            {
                var addClip = t;
                // Trim entries get new begin and end times. Delete entries get a delete command
                // only for Text or Animation material, and any other type or action is skipped.
                if (t.Action == TextAnimationAction.Trim)
                {
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(addClip.ClipContent, addClip.BeginTime, addClip.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Delete)
                {
                    if (t.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstTextAnimationCommand.Add(new DeleteTextCommand(addClip.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommand.Add(new DeleteAnimationCommand(addClip.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        private void InitUpdateMediaAudioPropertiesCommand()
        {
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> mediaAudioProperties = null;
            using (MediaLogic logic = new MediaLogic())
            {
                mediaAudioProperties = logic.CalcAudioFadeInOutBySetSpeed(_stClipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }

            // When the logic returns null, no audio command is built, and both Execute and
            // UnExecute skip that step.
            if (mediaAudioProperties != null)
            {
                _medisAudioEditCommand = new AudioEditCommand(_stClipContent, mediaAudioProperties.Item1, mediaAudioProperties.Item2, _afterExecCmd);
            }
        }

        private void CalcSpeedLength()
        {
            // At speed 1 the raw frame count is used directly instead of asking the helper; for
            // example, a 300-frame clip gives 300.
            if (_speed == 1)
            {
                _speedLength = _stClipContent.RawModel.FpsLength;
            }
            else
            {
                _speedLength = GetSpeedPropertyLength(_stClipContent, _speed);
            }

            if (_srcSpeed == 1)
            {
                _srcSpeedLength = _stClipContent.RawModel.FpsLength;
            }
            else
            {
                // For the source length the helper gets its default speed of 0, not _srcSpeed.
                _srcSpeedLength = GetSpeedPropertyLength(_stClipContent);
            }
        }

        private int GetSpeedPropertyLength(AddClipContent addClip, double speed = 0)
        {
            return ClipHelper.GetSpeedPropertyLength(addClip, speed);
        }

        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }

            _onitPlaceholderMedia = true;
            // The result is null-checked in both directions, so a missing placeholder command just
            // drops that step.
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }

        private CommandModel UpdateAllVideoTransition()
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                return logic.UpdateAllVideoTransition();
            }
        }
    }
}
