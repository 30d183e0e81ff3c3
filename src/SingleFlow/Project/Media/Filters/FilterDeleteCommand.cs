/*
 * Removes the Effect-type material from one clip, and undoes that by putting back the material the
 * clip had when the command was built. The constructor records the first Effect-type material.
 * Execute deletes Effect-type material through FilterLogic. UnExecute deletes again and then
 * re-adds the record, unless it is null or a NoneEffect material. AfterExecuteCmd sends a
 * MedisEffectChange notice whose tag is true only after an undo that restored a real effect.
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
    class FilterDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        /// <summary>
        /// Recorded in the constructor. It is null when the clip had no Effect-type material, and
        /// undo then leaves the clip with none.
        /// </summary>
        private MaterialModel _stMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private MaterialType _materialType = MaterialType.Effect;

        public FilterDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            var lstMaterial = _stClipContent.EffectIds.Where(n => n.RawModel._Type == _materialType).Select(n => n.RawModel).ToList();
            if (lstMaterial != null && lstMaterial.Count > 0)
            {
                _stMaterial = lstMaterial[0];
            }
        }

        public override void AfterExecuteCmd()
        {
            var addEffectFlag = false;
            // After Execute the tag stays false, because the effect has just been removed.
            if (_executeType == "UnExecute")
            {
                if (_stMaterial != null && !_stMaterial.NoneEffect)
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
            return DeleteEffect();
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            return AddEffect();
        }

        private CommandModel AddEffect()
        {
            var cm = new CommandModel();
            using (var filterLogic = new FilterLogic())
            {
                // Any Effect-type material present is deleted before the recorded one is re-added,
                // so the restored effect takes its place rather than sitting beside it.
                var cm1 = filterLogic.DeleteEffect(_stClipContent, _materialType);
                cm.Combine(cm1);
                if (_stMaterial != null  && !_stMaterial.NoneEffect)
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
            }
            return cm;
        }
    }
}
