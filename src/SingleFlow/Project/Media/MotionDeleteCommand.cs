/*
 * Removes the motion effect from a clip and can restore it. The constructor records the first
 * Motion-type material in EffectIds. Execute only deletes effects of that type through
 * FilterLogic, while UnExecute deletes them and re-adds the recorded material when it exists and
 * is not NoneEffect. AfterExecuteCmd reports MedisMotionChange with Tag true only after such a
 * restore.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.DependencyInjection;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 视频动效删除命令
    /// </summary>
    internal class MotionDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        /// <summary>
        /// Null when the clip had no Motion effect at construction, in which case UnExecute sends
        /// only a delete and the Tag stays false.
        /// </summary>
        private MaterialModel _stMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private MaterialType _materialType = MaterialType.Motion;
        public MotionDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            // When several Motion entries exist, only the first in EffectIds order is recorded.
            List<MaterialModel> dellist = _stClipContent.EffectIds.Where(n => { return n.RawModel._Type == _materialType; })
                .Select(n => { return n.RawModel; }).ToList();
            if (dellist != null && dellist.Count > 0)
            {
                _stMaterial = dellist[0];
            }

        }

        /// <summary>
        /// C# 执行完之后的后续处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            bool isUpdate = false;
            // Execute always reports false; UnExecute reports true only when the recorded material
            // exists and is not NoneEffect.
            if (_executeType == "UnExecute" && _stMaterial != null && !_stMaterial.NoneEffect)
            {
                isUpdate=true;
            }

            ProjectOperEntity item = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.MedisMotionChange,
                ClipContent = _stClipContent,
                Tag = isUpdate
            };
            _afterExecCmd?.Invoke(item);
        }

        /// <summary>
        /// CPP 执行完之后的后续处理
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 执行正向命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return DeleteEffect();
        }

        /// <summary>
        /// 执行反向命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            // Undo re-adds the material captured in the constructor, not whatever the clip holds
            // at undo time.
            return AddEffect();
        }

        private CommandModel AddEffect()
        {
            CommandModel cmdmodel = new CommandModel();
            using (FilterLogic filterLogic = new FilterLogic())
            {
                // The delete runs even when nothing is re-added, and its command is combined
                // first.
                CommandModel deletecmd = filterLogic.DeleteEffect(_stClipContent, _materialType);
                cmdmodel.Combine(deletecmd);

                if (_stMaterial!=null && !_stMaterial.NoneEffect)
                {
                    var addResult = filterLogic.AddByMaterial(_stClipContent, _stMaterial);
                    cmdmodel.Combine(addResult.Item2);
                }
            }

            return cmdmodel;
        }

        private CommandModel DeleteEffect()
        {
            CommandModel cmdmodel = new CommandModel();
            using (FilterLogic filterLogic = new FilterLogic())
            {
                // Deletion is by material type, so it does not depend on _stMaterial having been
                // found.
                CommandModel deletecmd = filterLogic.DeleteEffect(_stClipContent, _materialType);
                cmdmodel.Combine(deletecmd);

            }

            return cmdmodel;
        }
    }
}
