/*
 * Changes one picture clip's basic properties and can also change its length. Like the media
 * variant it builds filter, motion and visual effect child commands from a source and a target
 * state, but it also compares source and target Frames and, when they differ, asks TrackLogic how
 * far the clip can be trimmed and builds a MedisTrimCommand. Execute runs the trim first, then the
 * effect children, then a transition update when a trim exists, then the target flip and rotation;
 * UnExecute follows the same order with undo and the source flip and rotation. Duration and
 * DurationChanged expose the planned length and whether a trim was made, and AfterExecuteCmd only
 * forwards to the children, sending no notifications of its own.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Media.Effects;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Linq;
using SelneTro.Bridge.SingleFlow.Project.Media.Filters;
using SelneTro.Models;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    class PicBscEffectCommand : BaseCommand
    {
        private AddClipContent _stClipContent = null;
        private EffectStruct _srcEffect; // fault mended: was "= null", which a struct (EffectStruct) cannot take
        private EffectStruct _changeEffect; // fault mended: was "= null", which a struct (EffectStruct) cannot take
        private FilterAddCommand _effectAddCommand = null;
        private FilterDeleteCommand _effectDeleteCommand = null;
        private MotionAddCommand _motionAddCommand = null;
        private MotionDeleteCommand _motionDeleteCommand = null;
        /// <summary>
        /// Null unless InitTrimCommand found a trim CanTrim allows; its presence also decides
        /// whether transitions are updated.
        /// </summary>
        private MedisTrimCommand _medisTrimCommand = null;
        private Action<ProjectOperEntity> _afterExecCmd = null;
        private EffectDeleteCommand _visualEffectDeleteCommand = null;
        private string _executeType = null;
        /// <summary>
        /// Starts as the clip's Duration and is replaced by InitTrimCommand with the planned
        /// visible length.
        /// </summary>
        private int _duration = 0;

        /// <summary>
        /// True only when a trim with a nonzero offset was planned at construction.
        /// </summary>
        public bool DurationChanged => _medisTrimCommand != null;
        /// <summary>
        /// Fixed at construction: the clip's length after the planned trim minus the frames shared
        /// with neighbouring transitions, not a value read back after Execute.
        /// </summary>
        public int Duration => _duration;
        public AddClipContent ClipContent => _stClipContent;

        public PicBscEffectCommand(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel,
            MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _srcEffect = new EffectStruct {
                FlipV = srcPropertiesModel.FlipV,
                FlipH = srcPropertiesModel.FlipH,
                Rotation = srcPropertiesModel.MediaRotation,
                EffectMaterial = _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == MaterialType.Filter)?.RawModel,
                MotionMaterial= _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == MaterialType.Motion)?.RawModel,
                VisualEffectModel = srcPropertiesModel.VisualEffectModel
            };
            _changeEffect = new EffectStruct
            {
                FlipV = changePropertiesModel.FlipV,
                FlipH = changePropertiesModel.FlipH,
                Rotation = changePropertiesModel.MediaRotation,
                EffectMaterial = changePropertiesModel.EffectMaterialModel,
                MotionMaterial = changePropertiesModel.MotionMaterialModel,
                VisualEffectModel = changePropertiesModel.VisualEffectModel
            };
            _afterExecCmd = afterExecCmd;
            // Overwritten by InitTrimCommand, which always runs next in the constructor.
            _duration = _stClipContent.Duration;
            InitCommand(srcPropertiesModel, changePropertiesModel);
        }

        public override void AfterExecuteCmd()
        {
            // Forwards in trim-first order; unlike MedisBscEffectCommand, nothing is refreshed,
            // selected or sought here.
            _medisTrimCommand?.AfterExecuteCmd();
            _effectAddCommand?.AfterExecuteCmd();
            _effectDeleteCommand?.AfterExecuteCmd();
            _motionAddCommand?.AfterExecuteCmd();
            _motionDeleteCommand?.AfterExecuteCmd();
            _visualEffectDeleteCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
            _medisTrimCommand?.AfterCPPCmd(msg);
            _effectAddCommand?.AfterCPPCmd(msg);
            _effectDeleteCommand?.AfterCPPCmd(msg);
            _motionAddCommand?.AfterCPPCmd(msg);
            _motionDeleteCommand?.AfterCPPCmd(msg);
            _visualEffectDeleteCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            // The trim is combined first, so its entries come ahead of the effect, transition and
            // rotation entries in the merged command.
            if (_medisTrimCommand != null)
            {
                CommandModel stCmdTemp = _medisTrimCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }

            if (_effectAddCommand != null)
            {
                CommandModel stCmdTemp = _effectAddCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }
            else if (_effectDeleteCommand != null)
            {
                CommandModel stCmdTemp = _effectDeleteCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }
            if (_motionAddCommand != null)
            {
                CommandModel stCmdTemp = _motionAddCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }
            else if (_motionDeleteCommand != null)
            {
                var stCmdTemp = _motionDeleteCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }
            if (_visualEffectDeleteCommand != null)
            {
                var stCmdTemp = _visualEffectDeleteCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }
            // Without a trim this adds an empty CommandModel, so the transition update only
            // happens when the length changes.
            stCommand.Combine(UpdateAllVideoTransition());
            CommandModel stRotation = ChangeRotation(_changeEffect.FlipH, _changeEffect.FlipV, _changeEffect.Rotation);
            if (stRotation != null)
            {
                stCommand.Combine(stRotation);
            }
            return stCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            // Undo keeps the same order as Execute: trim undo first, then the effects, transitions
            // and source flip and rotation.
            if (_medisTrimCommand != null)
            {
                CommandModel stCmdTemp = _medisTrimCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }
            if (_effectAddCommand != null)
            {
                CommandModel stCmdTemp = _effectAddCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }
            else if (_effectDeleteCommand != null)
            {
                var stCmdTemp = _effectDeleteCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }
            if (_motionAddCommand != null)
            {
                var stCmdTemp = _motionAddCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }
            else if (_motionDeleteCommand != null)
            {
                var stCmdTemp = _motionDeleteCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }
            if (_visualEffectDeleteCommand != null)
            {
                var stCmdTemp = _visualEffectDeleteCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }
            // Transitions are updated again after the trim is undone.
            stCommand.Combine(UpdateAllVideoTransition());
            var stRotation = ChangeRotation(_srcEffect.FlipH, _srcEffect.FlipV, _srcEffect.Rotation);
            if (stRotation != null)
            {
                stCommand.Combine(stRotation);
            }
            return stCommand;
        }

        private void InitCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            // Effect commands are built before the trim command, and neither depends on the other.
            InitEffectCommand(srcPropertiesModel, changePropertiesModel);
            InitTrimCommand(srcPropertiesModel, changePropertiesModel);
        }

        private void VerifyChangeEffect()
        {
            // Same matching rule as the media command: equal materials on both sides mean no
            // command, and a matching visual effect clears only the target.
            if (_srcEffect.EffectMaterial == _changeEffect.EffectMaterial)
            {
                _changeEffect.EffectMaterial = null;
                _srcEffect.EffectMaterial = null;
            }
            if (_srcEffect.MotionMaterial == _changeEffect.MotionMaterial)
            {
                _changeEffect.MotionMaterial = null;
                _srcEffect.MotionMaterial = null;
            }
            if (_srcEffect.VisualEffectModel == _changeEffect.VisualEffectModel)
            {
                _changeEffect.VisualEffectModel = null;
            }
        }

        private void InitEffectCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            VerifyChangeEffect();

            if (_changeEffect.EffectMaterial != null)
            {
                _effectAddCommand = new FilterAddCommand(_stClipContent, _changeEffect.EffectMaterial, _afterExecCmd);
            }
            else if (_srcEffect.EffectMaterial != null)
            {
                _effectDeleteCommand = new FilterDeleteCommand(_stClipContent, _afterExecCmd);
            }
            if(_changeEffect.MotionMaterial != null)
            {
                _motionAddCommand = new MotionAddCommand(_stClipContent, _changeEffect.MotionMaterial, _afterExecCmd);
            }
            else if(_srcEffect.MotionMaterial != null)
            {
                _motionDeleteCommand = new MotionDeleteCommand(_stClipContent, _afterExecCmd);
            }
            if(_changeEffect.VisualEffectModel != null)
            {
                _visualEffectDeleteCommand = new EffectDeleteCommand(_stClipContent, _changeEffect.VisualEffectModel, _afterExecCmd);
            }
        }

        private void InitTrimCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            int leftOffsetFrames = 0, rightOffsetFrames = 0;
            // A trim is considered only when the source Frames is a number and differs from the
            // target; a NaN source skips it and leaves both offsets 0.
            if (!double.IsNaN(srcPropertiesModel.Frames) && srcPropertiesModel.Frames != changePropertiesModel.Frames)
            {
                int iFrontLength = 0, iBackLength = 0;
                using (MediaLogic mediaLogic = new MediaLogic())
                {
                    // Gets the frames this clip shares with the transitions before and after it,
                    // so the comparison uses the visible length.
                    mediaLogic.GetUpNextTransitionInOut(_stClipContent, ref iFrontLength, ref iBackLength);
                }
                // Difference between the requested and visible length. Example: Duration 150 with
                // transitions of 10 and 15 gives a visible 125; a target of 100 gives -25 and a
                // target of 140.6 gives 15, since the cast truncates toward zero.
                var lengthFrames =
                    (int)(changePropertiesModel.Frames - (_stClipContent.Duration - iFrontLength - iBackLength));
                if (lengthFrames != 0)
                {
                    //计算正常的真实帧长
                    double dSpeed = ClipHelper.GetSpeed(_stClipContent.Resource);
                    // The length given to the trim check is the raw frame count, or the
                    // speed-adjusted length when the clip's speed is not 1.0.
                    int iNormalLength = _stClipContent.RawModel.FpsLength;
                    if (dSpeed != 1.0)
                    {
                        iNormalLength = ClipHelper.GetSpeedPropertyLength(_stClipContent, dSpeed, false);
                    }

                    using (TrackLogic trackLogic = new TrackLogic())
                    {
                        // Passes 0 and lengthFrames as the two requested changes; CanTrim returns
                        // the offsets it allows through the out parameters.
                        trackLogic.CanTrim(_stClipContent, iNormalLength, 0, lengthFrames, out leftOffsetFrames,
                            out rightOffsetFrames);
                    }

                    // A trim command is made only when CanTrim allows some change; if both offsets
                    // are 0, DurationChanged stays false.
                    if (leftOffsetFrames != 0 || rightOffsetFrames != 0)
                    {
                        _medisTrimCommand = new MedisTrimCommand(_stClipContent, leftOffsetFrames, rightOffsetFrames,
                            _afterExecCmd, false);
                    }
                }
            }
            // Runs on every path, so without a trim the offsets are 0 and Duration becomes the
            // visible length. Example: Duration 150, transitions 10 and 15, offsets 0 and -25 give
            // 150 + 0 - 25 - 10 - 15 = 100.
            _duration = GetClipDuration(_stClipContent, leftOffsetFrames, rightOffsetFrames);
        }

        private CommandModel ChangeRotation(bool in_bFlipH, bool in_bFlipV, int in_iRotation)
        {
            CommandModel stCommand = new CommandModel();
            using (var mediaLogic = new MediaLogic())
            {
                stCommand = mediaLogic.ChangeFlipRotation(_stClipContent, in_bFlipH, in_bFlipV, in_iRotation);
            }
            return stCommand;
        }

        private int GetClipDuration(AddClipContent clipContent, int leftChange, int rightChange)
        {
            int iLengthFront = 0;
            int iLengthBack = 0;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // Asks for the transition overlaps again instead of reusing InitTrimCommand's
                // values, so it works for whatever clip is passed in.
                mediaLogic.GetUpNextTransitionInOut(clipContent, ref iLengthFront, ref iLengthBack);
            }
            return clipContent.Duration + leftChange + rightChange - iLengthFront - iLengthBack;
        }

        private CommandModel UpdateAllVideoTransition()
        {
            // Without a trim the clip's length is unchanged, so no transition update is requested.
            if (_medisTrimCommand == null)
            {
                return new CommandModel();
            }
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                // Called without a clip argument; the returned CommandModel is combined into this
                // command's result by both Execute and UnExecute.
                return transitionLogic.UpdateAllVideoTransition();
            }
        }
    }
}
