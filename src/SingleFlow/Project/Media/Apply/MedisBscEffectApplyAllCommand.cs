/*
 * Applies one basic-property change (flip, rotation, filter, motion, visual effect) to every media
 * clip in the project as one undoable command. The constructor asks MediaLogic for all media clips
 * and builds one MedisBscEffectCommand per clip, each marked as part of an apply-all batch.
 * Execute and UnExecute run every child in list order and merge their results into one
 * CommandModel, and AfterCPPCmd fans out to the children the same way. AfterExecuteCmd forwards to
 * the children, then reports once for the clip given to the constructor, sends a seek update and
 * reselects that clip.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    internal class MedisBscEffectApplyAllCommand : BaseCommand
    {
        private AddClipContent _stClipContent = null;
        private MedisBasicEditPropertiesModel _srcPropertiesModel = null;
        private MedisBasicEditPropertiesModel _changePropertiesModel = null;
        private Action<ProjectOperEntity> _afterExecCmd = null;
        private string _executeType = null;

        /// <summary>
        /// One child command per media clip found at construction; the list is built only in the
        /// constructor, so clips added later are not touched by Execute or UnExecute.
        /// </summary>
        private List<MedisBscEffectCommand> _lstMedisBscEffectCommand = null;
        /// <summary>
        /// Cleared by the first SetSelection, so only the first run sends a selection with
        /// UpdateSelectionEdit false; later runs send true.
        /// </summary>
        private bool _firstExecute = true;
        private SelectionEneity _selectionEneity = null;
        private int _seekTime = 0;

        public MedisBscEffectApplyAllCommand(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel,
            MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _srcPropertiesModel = srcPropertiesModel;
            _changePropertiesModel = changePropertiesModel;
            _afterExecCmd = afterExecCmd;
            InitEffectCommand();

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                cmd.AfterExecuteCmd();
            }

            // The seek position comes from the clip given to the constructor, not from each child
            // clip, and both notifications below carry it.
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterMedisBscApplyAll,
                ClipContent = _stClipContent,
                SeekTime = _seekTime
            });
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime
            });

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                var stCmdTemp = cmd.Execute();
                // Each child's result is merged in list order so the whole batch goes out as one
                // command; with no media clips the result is an empty CommandModel.
                stCommand.Combine(stCmdTemp);
            }

            return stCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            foreach (var cmd in _lstMedisBscEffectCommand)
            {
                // Undo walks the children in the same order as Execute, not in reverse.
                var stCmdTemp = cmd.UnExecute();
                stCommand.Combine(stCmdTemp);
            }

            return stCommand;
        }

        private void InitEffectCommand()
        {
            _lstMedisBscEffectCommand = new List<MedisBscEffectCommand>();
            List<AddClipContent> lstMedisClip = new List<AddClipContent>();
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                lstMedisClip = mediaLogic.FindAllMediaClip();
            }
            foreach (var medisClip in lstMedisClip)
            {
                // Rotation stays 0 when the clip has no rotate filter or that filter has no
                // fix_rotate_x entry; when present, the value's text is parsed with int.Parse,
                // which throws in the constructor if it is not an integer.
                var iFlipRotation = 0;
                if (medisClip.AttributeInfo != null && medisClip.AttributeInfo.FilterRotate != null && medisClip.AttributeInfo.FilterRotate.Property.TryGetValue("transition.fix_rotate_x", out var transitionFixRotateX))
                {
                    iFlipRotation = int.Parse(transitionFixRotateX.ToString());
                }
                // The source state of each clip comes from that clip's own flip flags and
                // rotation; Frames is 0 and the visual effect is left unset.
                MedisBasicEditPropertiesModel tempSrcProperty = new MedisBasicEditPropertiesModel
                {
                    FlipV = medisClip.AttributeInfo.FlipV,
                    FlipH = medisClip.AttributeInfo.FlipH,
                    MediaRotation = iFlipRotation,
                    Frames = 0
                };

                // Passing true as applyAll makes each child skip its own change status, selection
                // and seek update, which this command sends once instead.
                MedisBscEffectCommand command = new MedisBscEffectCommand(medisClip, tempSrcProperty, _changePropertiesModel, _afterExecCmd, true);
                _lstMedisBscEffectCommand.Add(command);
            }
        }

        private void SetSelection()
        {
            // The selection is rebuilt to hold only the constructor's clip.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _selectionEneity.UpdateSelectionEdit = true;
            if (_firstExecute)
            {
                _selectionEneity.UpdateSelectionEdit = false;
                _firstExecute = false;
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}
