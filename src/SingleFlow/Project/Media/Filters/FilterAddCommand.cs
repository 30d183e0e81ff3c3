/*
 * Replaces the Effect-type material on one clip with a given material, and undoes that by
 * restoring what the clip had before. The constructor records the clip's first Effect-type
 * material. Execute and UnExecute each delete the clip's Effect-type material through FilterLogic,
 * then add either the new material or the recorded one, and return the combined CommandModel.
 * AfterExecuteCmd tells the callback whether the clip now has an effect, judged by which of the
 * two ran last.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Infrastructure;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Filter;
using System;
using System.Data.Common;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Filters
{
    class FilterAddCommand  : BaseCommand
    {
        private AddClipContent _stClipContent;
        private MaterialModel _stMaterial;
        /// <summary>
        /// Effect material the clip had when the command was built, or null. UnExecute puts this
        /// back, so the record comes from construction time, not from when Execute runs.
        /// </summary>
        private MaterialModel _stSrcMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Set to "Execute" or "UnExecute" by the last run. It is null before either has run, which
        /// sends AfterExecuteCmd to its undo branch.
        /// </summary>
        private string _executeType;
        private MaterialType _materialType = MaterialType.Effect;
        public AddClipContent Selection;

        public FilterAddCommand(AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            // Only the first matching entry is kept. With no Effect-type entries the record stays
            // null, and undo then only removes the effect.
            var lstMaterial = _stClipContent.EffectIds.Where(n => n.RawModel._Type == _materialType).Select(n => n.RawModel).ToList();
            if (lstMaterial != null && lstMaterial.Count > 0)
            {
                _stSrcMaterial = lstMaterial[0];
            }
        }

        public override void AfterExecuteCmd()
        {
            // Example: the clip has effect A and the command adds B. After Execute the tag is
            // true; after UnExecute A is restored and the tag is true. If B is a NoneEffect
            // material, Execute only removes A and the tag is false.
            var addEffectFlag = false;
            if (_executeType == "Execute")
            {
                if (!_stMaterial.NoneEffect)
                {
                    addEffectFlag = true;
                }
            }
            else
            {
                if (_stSrcMaterial != null)
                {
                    addEffectFlag = true;
                }
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.MedisEffectChange, ClipContent = _stClipContent, Tag = addEffectFlag });
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cm = AddEffect();
            Selection = _stClipContent;

            return cm;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cm = DeleteEffect();
            Selection = _stClipContent;
            return cm;
        }

        private CommandModel AddEffect()
        {
            var cm = new CommandModel();
            using (var filterLogic = new FilterLogic())
            {
                // The delete comes first, so the new effect replaces the old one instead of being
                // added next to it. A NoneEffect material therefore acts as plain removal.
                var cm1 = filterLogic.DeleteEffect(_stClipContent, _materialType);
                cm.Combine(cm1);
                if (!_stMaterial.NoneEffect)
                {
                    var tuple = filterLogic.AddByMaterial(_stClipContent, _stMaterial);
                    cm.Combine(tuple.Item2);
                }
            }

            return cm;
        }

        private CommandModel DeleteEffect()
        {
            var cm = new CommandModel();
            using (var filterLogic = new FilterLogic())
            {
                var cm1 = filterLogic.DeleteEffect(_stClipContent, _materialType);
                cm.Combine(cm1);
                // With no recorded material, undo leaves the clip without an Effect-type material.
                if (_stSrcMaterial != null )
                {
                    var tuple = filterLogic.AddByMaterial(_stClipContent, _stSrcMaterial);
                    cm.Combine(tuple.Item2);
                }
            }

            return cm;
        }
    }
}
