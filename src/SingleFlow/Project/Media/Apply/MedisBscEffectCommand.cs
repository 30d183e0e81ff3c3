/*
 * Changes one clip's basic properties: flip and rotation, its filter, its motion and a visual
 * effect. The constructor captures a source state from the property model plus the clip's current
 * filter and motion materials, and a target state from the change model, then builds at most one
 * filter add-or-delete command, one motion add-or-delete command and one visual effect command for
 * the parts that differ. Execute runs those children and then applies the target flip and
 * rotation; UnExecute undoes the children and applies the source flip and rotation, each merging
 * results into one CommandModel. AfterExecuteCmd forwards to the children and, unless the command
 * belongs to an apply-all batch, notifies the change, selects the clip and on later runs moves the
 * seek frame.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Media.Effects;
using SelneTro.Bridge.SingleFlow.Project.Media.Filters;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Linq;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    class MedisBscEffectCommand : BaseCommand
    {
        private AddClipContent _stClipContent = null;
        /// <summary>
        /// Source state; VerifyChangeEffect nulls its filter and motion materials when they match
        /// the target, so after construction a non-null material here means the clip had a
        /// different one.
        /// </summary>
        private EffectStruct _srcEffect; // fault mended: was "= null", which a struct (EffectStruct) cannot take
        /// <summary>
        /// Target state; a non-null material here after construction means an add command was made
        /// for it, and Execute reads its flip and rotation.
        /// </summary>
        private EffectStruct _changeEffect; // fault mended: was "= null", which a struct (EffectStruct) cannot take
        private FilterAddCommand _effectAddCommand = null;
        private FilterDeleteCommand _effectDeleteCommand = null;
        private MotionAddCommand _motionAddCommand = null;
        private MotionDeleteCommand _motionDeleteCommand = null;
        private EffectDeleteCommand _visualEffectDeleteCommand = null;
        private Action<ProjectOperEntity> _afterExecCmd = null;
        private string _executeType = null;
        private SelectionEneity _selectionEneity = null;
        /// <summary>
        /// When true, AfterExecuteCmd sends no change status, selection or seek update, leaving
        /// those to the batch command.
        /// </summary>
        private bool _applyAll = false;
        private int _seekTime = 0;
        /// <summary>
        /// True until the first AfterExecuteCmd finishes; that first run sends SeekTime -1,
        /// UpdateSelectionEdit false and no UpdateSeekFrame.
        /// </summary>
        private bool _firstExecute = true;

        public MedisBscEffectCommand(AddClipContent stClipContent,
            MedisBasicEditPropertiesModel srcPropertiesModel,
            MedisBasicEditPropertiesModel changePropertiesModel,
            Action<ProjectOperEntity> afterExecCmd = null,
            bool applyAll = false)
        {
            _stClipContent = stClipContent;
            // Filter and motion come from the clip's first effect of each material type, not from
            // srcPropertiesModel; the ?. gives null when the clip has none of that type.
            _srcEffect = new EffectStruct {
                FlipH = srcPropertiesModel.FlipH,
                FlipV = srcPropertiesModel.FlipV,
                Rotation = srcPropertiesModel.MediaRotation,
                EffectMaterial = _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == MaterialType.Filter) ?.RawModel,
                MotionMaterial = _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == MaterialType.Motion)?.RawModel,
                VisualEffectModel = srcPropertiesModel.VisualEffectModel
            };
            _changeEffect = new EffectStruct
            {
                FlipH = changePropertiesModel.FlipH,
                FlipV = changePropertiesModel.FlipV,
                Rotation = changePropertiesModel.MediaRotation,
                EffectMaterial = changePropertiesModel.EffectMaterialModel,
                MotionMaterial = changePropertiesModel.MotionMaterialModel,
                VisualEffectModel = changePropertiesModel.VisualEffectModel
            };
            _afterExecCmd = afterExecCmd;
            // Logs the operation with the clip's file name through _userOperate before any child
            // command is built.
            RecodeOperate(_stClipContent?.RawModel);
            // Must run after both states are filled, because it compares and rewrites them.
            InitEffectCommand(srcPropertiesModel, changePropertiesModel);

            _selectionEneity = new SelectionEneity();
            this._applyAll = applyAll;
        }

        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("property", "Video Property:" + material.FileName, false);
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Add and delete are never both built for the same kind, so the else-if only picks
            // whichever exists; the same holds for motion below.
            if (_effectAddCommand != null)
            {
                _effectAddCommand.AfterExecuteCmd();
            }
            else if (_effectDeleteCommand != null)
            {
                _effectDeleteCommand.AfterExecuteCmd();
            }
            if (_motionAddCommand != null)
            {
                _motionAddCommand.AfterExecuteCmd();
            }
            else if( _motionDeleteCommand != null)
            {
                _motionDeleteCommand.AfterExecuteCmd();
            }
            _visualEffectDeleteCommand?.AfterExecuteCmd();
            //计算当前需要显示的帧在播放器中的时间点
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            if (!_applyAll)
            {
                // On the first run SeekTime is -1 here and the UpdateSeekFrame below is skipped;
                // on every later run (undo or redo) both carry the computed time.
                _afterExecCmd?.Invoke(new ProjectOperEntity
                {
                    Status = ProjectOperStatus.AfterMedisBscChange,
                    ClipContent = _stClipContent,
                    SeekTime = _firstExecute == false ? _seekTime : -1
                });
                SetSelection();
            }

            if (!_applyAll && !_firstExecute)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity
                {
                    Status = ProjectOperStatus.UpdateSeekFrame,
                    SeekTime = _seekTime
                });
            }
            // Cleared only after the checks above and SetSelection, so they still treat this run
            // as the first.
            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg)
        {
            // Every existing child gets the message; null ones are skipped.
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
                var stCmdTemp = _motionAddCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }
            else if(_motionDeleteCommand != null)
            {
                var stCmdTemp = _motionDeleteCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }

            if (_visualEffectDeleteCommand != null)
            {
                var stCmdTemp = _visualEffectDeleteCommand.Execute();
                stCommand.Combine(stCmdTemp);
            }
            // Flip and rotation are sent on every Execute with the target values, even when they
            // equal the source, and come after the effect children in the merged command.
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
            else if(_motionDeleteCommand != null)
            {
                var stCmdTemp = _motionDeleteCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }

            if (_visualEffectDeleteCommand != null)
            {
                var stCmdTemp = _visualEffectDeleteCommand.UnExecute();
                stCommand.Combine(stCmdTemp);
            }
            // Restores the flip and rotation captured from the source model at construction.
            var stRotation = ChangeRotation(_srcEffect.FlipH, _srcEffect.FlipV, _srcEffect.Rotation);
            if (stRotation != null)
            {
                stCommand.Combine(stRotation);
            }
            return stCommand;
        }

        private void VerifyChangeEffect()
        {
            // Materials are compared with ==; when equal, both sides are nulled so neither an add
            // nor a delete is made. Example: source A and target A gives no filter command; source
            // A and target null gives a delete; target B gives an add of B whatever the source.
            if(_srcEffect.EffectMaterial == _changeEffect.EffectMaterial)
            {
                _changeEffect.EffectMaterial = null;
                _srcEffect.EffectMaterial = null;
            }
            if(_srcEffect.MotionMaterial == _changeEffect.MotionMaterial)
            {
                _changeEffect.MotionMaterial = null;
                _srcEffect.MotionMaterial = null;
            }
            // For the visual effect only the target is nulled, since only the target decides
            // whether a command is made.
            if (_srcEffect.VisualEffectModel == _changeEffect.VisualEffectModel)
            {
                _changeEffect.VisualEffectModel = null;
            }
        }

        private void InitEffectCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            VerifyChangeEffect();

            //滤镜
            if (_changeEffect.EffectMaterial != null)
            {
                // When a new filter is set, only the add command is made, even if the clip already
                // had a filter.
                _effectAddCommand = new FilterAddCommand(_stClipContent, _changeEffect.EffectMaterial, _afterExecCmd);
            }
            else if (_srcEffect.EffectMaterial != null)
            {
                _effectDeleteCommand = new FilterDeleteCommand(_stClipContent, _afterExecCmd);
            }

            //特效
            if (_changeEffect.MotionMaterial != null)
            {
                _motionAddCommand = new MotionAddCommand(_stClipContent, _changeEffect.MotionMaterial, _afterExecCmd);
            }
            else if(_srcEffect.MotionMaterial != null)
            {
                _motionDeleteCommand = new MotionDeleteCommand(_stClipContent, _afterExecCmd);
            }

            //视频特效
            if (_changeEffect.VisualEffectModel != null)
            {
                // A visual effect in the target that differs from the source yields an
                // EffectDeleteCommand built from the target model; a match yields none.
                _visualEffectDeleteCommand = new EffectDeleteCommand(_stClipContent, _changeEffect.VisualEffectModel, _afterExecCmd);
            }
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _selectionEneity.UpdateSelectionEdit = true;
            // Unlike the batch command, this method does not clear _firstExecute; AfterExecuteCmd
            // does that after calling it.
            if (_firstExecute)
            {
                _selectionEneity.UpdateSelectionEdit = false;
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }

        private CommandModel ChangeRotation(bool in_bFlipH, bool in_bFlipV, int in_iRotation)
        {
            // The empty CommandModel is replaced by whatever ChangeFlipRotation returns, and the
            // MediaLogic is disposed before returning; callers check the result for null before
            // combining it.
            CommandModel stCommand = new CommandModel();
            using (var mediaLogic = new MediaLogic())
            {
                stCommand = mediaLogic.ChangeFlipRotation(_stClipContent, in_bFlipH, in_bFlipV, in_iRotation);
            }
            return stCommand;
        }
    }
}
