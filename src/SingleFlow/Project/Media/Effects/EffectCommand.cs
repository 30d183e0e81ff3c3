/*
 * Two undoable commands edit a clip's visual filter effects through EffectLogic. The delete
 * command removes either the given materials or, when none are given, all of the clip's video
 * effects. It keeps the filter contents that EffectLogic reports as removed, so undo can add them
 * back. The add command applies one material and keeps the filter contents it created, so undo
 * deletes exactly those. Both commands report through an optional callback after execution.
 */
using SelneTro.Bll.Services;

using SelneTro.Infrastructure;

using SelneTro.Models;
using SelneTro.Models.JsonModels;

using SelneTro.ProjectService.TrackOper.Logic.Effect;
using SelneTro.Communication;

using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Bridge.Models;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Effects
{
    /// <summary>
    /// 删除视频特效
    /// </summary>
    class EffectDeleteCommand : BaseCommand
    {
        //同一视频删除特效应该作为一个命令
        private readonly SelneTro.Models.JsonModels.AddClipContent _stClipContent;
        private readonly Action<ProjectOperEntity> _afterExecCmd;
        private readonly SelectionEneity _selectionEneity;

        private List<AddFilterContent> _delFilterContents;

        /// <summary>
        /// 要删除的特效
        /// </summary>
        private List<MaterialModel> _delVisualEffects;

        /// <summary>
        /// Wraps a single effect in a one-item list.
        /// </summary>
        public EffectDeleteCommand(AddClipContent stClipContent, MaterialModel visualEffect, Action<ProjectOperEntity> afterExecCmd = null) : this(stClipContent, new List<MaterialModel>() { visualEffect }, afterExecCmd)
        {
        }

        /// <summary>
        /// An empty list means Execute deletes all of the clip's video effects rather than nothing.
        /// </summary>
        public EffectDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null) : this(stClipContent, new List<MaterialModel>(), afterExecCmd)
        {
        }

        public EffectDeleteCommand(AddClipContent stClipContent, List<MaterialModel> visualEffects, Action<ProjectOperEntity> afterExecCmd = null) 
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            _selectionEneity = new SelectionEneity();
            _delVisualEffects = new List<MaterialModel>();
            // A null or empty list is treated the same way and leaves the command in delete-all
            // mode.
            if (visualEffects != null && visualEffects.Any())
            {
                _delVisualEffects.AddRange(visualEffects);
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            this.RefreshProject();
            // The seek time is computed after the refresh, so it reflects the project state after
            // the deletion.
            var seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            // Two notifications go out in order: first that the visual effects changed, then the
            // deletion event carrying the seek time.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.VisualEffectChange,
                ClipContent = _stClipContent,
            });
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.AfterMotionEffectDelete,
                ClipContent = _stClipContent,
                SeekTime = seekTime,
            });
        }

        public override CommandModel Execute()
        {
            return DeleteVideoEffects();
        }

        public override CommandModel UnExecute()
        {
            return this.UndoRestoreVisual();
        }

        private CommandModel DeleteVideoEffects()
        {
            CommandModel cmd = new CommandModel();
            using (EffectLogic effectLogic = new EffectLogic())
            {
                // The two branches differ only in scope. Both store the removed filter contents,
                // and undo relies on them.
                if (_delVisualEffects.Any()) //删除多个特效
                {
                    Tuple<CommandModel, List<AddFilterContent>> deleteResult = effectLogic.DeleteEffects(_stClipContent, _delVisualEffects);
                    cmd = deleteResult.Item1;
                    _delFilterContents = deleteResult.Item2;
                }
                else
                {
                    Tuple<CommandModel, List<AddFilterContent>> deleteResult = effectLogic.DeleteVideoEffects(_stClipContent);
                    cmd = deleteResult.Item1;
                    _delFilterContents = deleteResult.Item2;
                }
            }
            return cmd;
        }


        /// <summary>
        /// 撤销时恢复到删除之前的特效
        /// </summary>
        /// <returns></returns>
        private CommandModel UndoRestoreVisual()
        {
            CommandModel cmd = new CommandModel();
            // Before Execute has run, or if nothing was removed, undo returns an empty
            // CommandModel and leaves EffectLogic untouched.
            if (_delFilterContents != null && _delFilterContents.Any())
            {
                using (EffectLogic effectLogic = new EffectLogic())
                {
                    cmd = effectLogic.AddVisualEffects(_stClipContent, _delFilterContents.ToArray());
                }
            }
            return cmd;
        }

        private void SetSelection()
        {
            this._selectionEneity.Clear();
            this._selectionEneity.AddClips.Add(this._stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }

    /// <summary>
    /// 添加视频特效
    /// </summary>
    class EffectAddCommand : BaseCommand
    {
        //同一视频添加特效应该作为一个命令
        private readonly SelneTro.Models.JsonModels.AddClipContent _stClipContent;
        private readonly Action<ProjectOperEntity> _afterExecCmd;
        private List<SelneTro.Models.MaterialModel> _srcMaterialList;
        /// <summary>
        /// 要应用的特效材质
        /// </summary>
        private MaterialModel _currMaterial;

        private List<AddFilterContent> _effectFilters;

        private int _seekFrame;

        public int SeekFrame => _seekFrame;

        public SelneTro.Models.JsonModels.AddClipContent CurrentClipContent => _stClipContent;

        public EffectAddCommand(SelneTro.Models.JsonModels.AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _currMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            // The seek frame is computed once at construction, before any effect is added, and is
            // then exposed through SeekFrame.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);
            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            _srcMaterialList = _stClipContent.EffectIds.Where(n => n.RawModel._Type == MaterialType.VisualFilter).Select(n => n.RawModel ).ToList();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Only the change notification is sent; unlike the delete command, there is no refresh
            // and no seek time.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = SelneTro.Bridge.Models.ProjectOperStatus.VisualEffectChange,
                ClipContent = _stClipContent
            });
        }

        public override CommandModel Execute()
        {
            return AddVisualEffects();
        }

        private CommandModel AddVisualEffects()
        {
            CommandModel cmd = new CommandModel();
            using (EffectLogic effectLogic = new EffectLogic())
            {
                // Only the one material given at construction is applied. The filter contents it
                // produced are kept so undo can remove exactly them.
                Tuple<CommandModel, List<AddFilterContent>> addResult = effectLogic.AddVisualEffects(_stClipContent, new[] { _currMaterial });
                cmd = addResult.Item1;
                _effectFilters = addResult.Item2;
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            return this.UndoRestoreVisual();
        }

        /// <summary>
        /// 撤销时回滚到添加之前的特效
        /// </summary>
        /// <returns></returns>
        private CommandModel UndoRestoreVisual()
        {
            // Undo deletes only the filters this command added. Before Execute, or when nothing
            // was added, it returns an empty CommandModel.
            if (_effectFilters != null && _effectFilters.Any())
            {
                CommandModel cmd2 = new CommandModel();

                using (EffectLogic effectLogic = new EffectLogic())
                {
                    cmd2 = effectLogic.DeleteEffects(_stClipContent, _effectFilters.ToArray());
                }
                return cmd2;
            }
            return new CommandModel();
        }
    }
}
