/*
 * Applies one set of brightness, saturation, contrast and LUT values to every video clip, or to
 * every picture clip, as one undoable command. The parent command builds one MedisRotationCommand
 * for each matching clip when it is constructed. Execute, UnExecute and AfterCPPCmd walk that list
 * in order and merge each child's CommandModel into a single result. Each child emits an effect
 * change only when the target values differ from that clip's own, and builds a LUT3DCommand only
 * when the clip's LUT label differs from the target. After execution the parent reports the seek
 * time of the clip it was given and selects that clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Bll.Services;
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Infrastructure;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    /// <summary>
    /// The clip passed in sets the scope: its category decides which clips are changed, and it is
    /// the clip that is reported and selected after execution.
    /// </summary>
    class MedisRotationApplyAllCommand : BaseCommand
    {
        private readonly SelneTro.Models.JsonModels.AddClipContent _stClipContent;
        private readonly MedisRotationEditPropertiesModel _srcPropertiesModel;
        /// <summary>
        /// The same target model instance is handed to every child command, so every clip receives
        /// identical brightness, saturation, contrast and LUT values.
        /// </summary>
        private readonly MedisRotationEditPropertiesModel _changePropertiesModel;
        private readonly Action<ProjectOperEntity> _afterExecCmd;
        private readonly List<MedisRotationCommand> _medisRotationCommands;
        private readonly SelectionEneity _selectionEneity;

        private int _seekTime;

        /// <summary>
        /// Starts true, so the first SetSelection sends UpdateSelectionEdit as false and every
        /// later run, such as a redo, sends true.
        /// </summary>
        private bool _firstExecute = true;

        public MedisRotationApplyAllCommand(
            SelneTro.Models.JsonModels.AddClipContent stClipContent,
            MedisRotationEditPropertiesModel srcPropertiesModel,
            MedisRotationEditPropertiesModel changePropertiesModel,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            _medisRotationCommands = new List<MedisRotationCommand>();
            _selectionEneity = new SelectionEneity();
            _stClipContent = stClipContent;
            _srcPropertiesModel = srcPropertiesModel;
            _changePropertiesModel = changePropertiesModel;
            _afterExecCmd = afterExecCmd;

            // Children are built only here, so a clip added or removed after construction is not
            // covered by later Execute or UnExecute calls.
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
            // Passes the native-side message to each child, which hands it to its LUT command if
            // it has one.
            foreach (MedisRotationCommand cmd in this._medisRotationCommands)
            {
                cmd.AfterCPPCmd(msg);
            }
        }
        public override void AfterExecuteCmd()
        {
            this.RefreshProject();
            // The children run after the refresh and invoke the same callback for their own clips,
            // so their clip-level notifications arrive before the summary notifications below.
            foreach (MedisRotationCommand cmd in this._medisRotationCommands)
            {
              cmd.AfterExecuteCmd();
            }
            // The seek time is computed from the clip this command was given, not from any of the
            // children's clips.
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.AfterMedisBscApplyAll,
                ClipContent = this._stClipContent,
                SeekTime = _seekTime
            });
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime
            });
            // Selection is sent last, after both seek notifications.
            SetSelection();
        }

        public override CommandModel Execute()
        {
            CommandModel combinedCmd = new CommandModel();
            // Children run in list order. If the category matched neither videos nor pictures the
            // list is empty, and an empty CommandModel is returned.
            foreach (MedisRotationCommand cmd in this._medisRotationCommands)
            {
                CommandModel cmdModel = cmd.Execute();
                combinedCmd.Combine(cmdModel);
            }
            return combinedCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel combinedCmd = new CommandModel();
            // Undo walks the children in the same forward order as Execute, and each child
            // restores its own clip's source values.
            foreach (MedisRotationCommand cmd in this._medisRotationCommands)
            {
                CommandModel cmdModel = cmd.UnExecute();
                combinedCmd.Combine(cmdModel);   
            }
            return combinedCmd;
        }

        private void InitCommand()
        {
            List<SelneTro.Models.JsonModels.AddClipContent> stClips = new List<AddClipContent>();
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // Only the Videos and Pictures categories select clips; any other category leaves
                // stClips empty.
                if (this._stClipContent.RawModel.Category == MediaType.Videos)
                {
                    stClips = mediaLogic.FindAllMediaClip();
                }
                if (this._stClipContent.RawModel.Category == MediaType.Pictures)
                {
                    stClips = mediaLogic.FindAllPicClip();
                }
            }
            List<LabelledValue<string>> lut3dItems = CubeLUTFilesService.GetLutsCache();
            foreach (var stClip in stClips)
            {
                // A clip whose LUT3D label is not in the cache gets the first cached entry as its
                // source LUT, so this fallback needs the cache to hold at least one item.
                var lutItem = lut3dItems.FirstOrDefault(t => t.Label == stClip.AttributeInfo.LUT3D) ?? lut3dItems[0];
                // Source values are read from each clip, so undo restores that clip's previous
                // brightness, saturation and contrast rather than those of the given clip.
                MedisRotationEditPropertiesModel srcPropertiesModel = new MedisRotationEditPropertiesModel()
                {
                    Contrast = stClip.AttributeInfo.Contrast,
                    Saturation = stClip.AttributeInfo.Saturation,
                    Brightness = stClip.AttributeInfo.Brightness,
                    LUTItem = lutItem
                };
                this._medisRotationCommands.Add(new MedisRotationCommand(stClip, srcPropertiesModel, _changePropertiesModel, _afterExecCmd));
            }
        }

        private void SetSelection()
        {
            this._selectionEneity.Clear();
            this._selectionEneity.AddClips.Add(this._stClipContent);
            this._selectionEneity.UpdateSelectionEdit = true;
            if (_firstExecute)
            {
                this._selectionEneity.UpdateSelectionEdit = false;
                this._firstExecute = false;
            }

            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }

    /// <summary>
    /// Changes the basic colour values of one clip and, when its LUT differs from the target, also
    /// delegates a LUT change to a LUT3DCommand.
    /// </summary>
    class MedisRotationCommand : BaseCommand
    {
        private MedisRotationEditPropertiesModel _srcPropertiesModel;
        private MedisRotationEditPropertiesModel _changePropertiesModel;
        private SelneTro.Models.JsonModels.AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        private RotationStruct _srcRotation;
        private RotationStruct _changeRotation;
        private SelectionEneity _selectionEneity;

        private int _seekTime;

        private LUT3DCommand _LUT3DCommand;

        private bool _firstExecute = true;

        public MedisRotationCommand(SelneTro.Models.JsonModels.AddClipContent stClipContent,
            MedisRotationEditPropertiesModel srcPropertiesModel,
            MedisRotationEditPropertiesModel changePropertiesModel,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _srcPropertiesModel = srcPropertiesModel;
            _changePropertiesModel = changePropertiesModel;
            _afterExecCmd = afterExecCmd;
            _srcRotation = new RotationStruct()
            {
                Brightness = srcPropertiesModel.Brightness,
                Saturation = srcPropertiesModel.Saturation,
                Contrast = srcPropertiesModel.Contrast
            };
            _changeRotation = new RotationStruct()
            {
                Brightness = _changePropertiesModel.Brightness,
                Saturation = _changePropertiesModel.Saturation,
                Contrast = _changePropertiesModel.Contrast
            };
            _selectionEneity = new SelectionEneity();

            InitCommand();
        }


        public override void AfterExecuteCmd()
        {
            this.RefreshProject();
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            // On the first run the seek time is sent as -1 and no UpdateSeekFrame follows; later
            // runs send the real seek time and then ask for a frame update.
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.AfterMedisRotationChange,
                ClipContent = _stClipContent,
                SeekTime = _firstExecute ? -1 : _seekTime
            });

            if (!_firstExecute)
            {
                this._afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = SelneTro.Bridge.Models.ProjectOperStatus.UpdateSeekFrame,
                    SeekTime = _seekTime
                });   
            }
            // The LUT command's follow-up runs after this clip's own notifications but before the
            // selection is sent.
            _LUT3DCommand?.AfterExecuteCmd();
            //更新当前选中
            SetSelection();
            // The flag must be cleared only after SetSelection, so that the first selection still
            // goes out with UpdateSelectionEdit false.
            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg)
        {
            _LUT3DCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// The colour change is merged first and the LUT change second; UnExecute keeps the same
        /// order with the restoring commands.
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel rotationCmd = new CommandModel();
            CommandModel changeRotationCmd = this.ChangeEffect();
            rotationCmd.Combine(changeRotationCmd);
            if (_LUT3DCommand != null)
            {
                CommandModel LUT3DCmd = _LUT3DCommand.Execute();
                rotationCmd.Combine(LUT3DCmd);
            }
            return rotationCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel rotationCmd = new CommandModel();
            CommandModel recoveryRotationCmd = this.RecoveryEffect();
            rotationCmd.Combine(recoveryRotationCmd);
            if (_LUT3DCommand != null)
            {
                CommandModel LUT3DCmd = _LUT3DCommand.UnExecute();
                rotationCmd.Combine(LUT3DCmd);
            }
            return rotationCmd;
        }

        public void InitCommand()
        {
            // For example, a clip labelled "A" with target "A" gets no LUT command, so Execute,
            // UnExecute and AfterCPPCmd all skip the LUT step. LUTItem on the target model must
            // not be null.
            if (_stClipContent.AttributeInfo.LUT3D != _changePropertiesModel.LUTItem.Label)
            {
                _LUT3DCommand = new LUT3DCommand(_stClipContent, _srcPropertiesModel, _changePropertiesModel);
            }
        }

        private void SetSelection()
        {
            this._selectionEneity.Clear();
            this._selectionEneity.AddClips.Add(this._stClipContent);
            this._selectionEneity.UpdateSelectionEdit = true;
            if (_firstExecute)
            {
                this._selectionEneity.UpdateSelectionEdit = false;
            }
            ProjectOperEntity projectOperEntity = new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.SetSelection,
                Selection = this._selectionEneity
            };
            _afterExecCmd?.Invoke(projectOperEntity);
        }

        private CommandModel ChangeEffect()
        {
            CommandModel changeEffectCmd = new CommandModel();
            // For example, source 0/0/0 and target brightness 10 gives one ChangeEffect call with
            // 10, 0, 0. If all three values match, an empty CommandModel is returned and
            // MediaLogic is not created.
            if (_changePropertiesModel.Brightness != _srcPropertiesModel.Brightness ||
                _changePropertiesModel.Saturation != _srcPropertiesModel.Saturation ||
                _changePropertiesModel.Contrast != _srcPropertiesModel.Contrast)
            {
                using (MediaLogic mediaLogic = new MediaLogic())
                {
                    CommandModel rotationCmd = mediaLogic.ChangeEffect(_stClipContent, _changePropertiesModel.Brightness,
                        _changePropertiesModel.Saturation, _changePropertiesModel.Contrast);
                    changeEffectCmd.Combine(rotationCmd);
                }
            }
            return changeEffectCmd;
        }

        private CommandModel RecoveryEffect()
        {
            CommandModel changeEffectCmd = new CommandModel();
            // This uses the same test as ChangeEffect, so undo emits a restore only when Execute
            // emitted a change, and the restore writes back the source values.
            if (_changePropertiesModel.Brightness != _srcPropertiesModel.Brightness ||
                _changePropertiesModel.Saturation != _srcPropertiesModel.Saturation ||
                _changePropertiesModel.Contrast != _srcPropertiesModel.Contrast)
            {
                using (MediaLogic mediaLogic = new MediaLogic())
                {
                    CommandModel rotationCmd = mediaLogic.ChangeEffect(_stClipContent, _srcPropertiesModel.Brightness,
                        _srcPropertiesModel.Saturation, _srcPropertiesModel.Contrast);
                    changeEffectCmd.Combine(rotationCmd);
                }
            }
            return changeEffectCmd;
        }
    }
}
