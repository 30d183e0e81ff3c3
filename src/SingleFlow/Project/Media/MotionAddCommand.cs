/*
 * Sets the motion effect on a clip to a chosen material while remembering the one it had, so the
 * change can be undone. The constructor records the first Motion-type material already in
 * EffectIds. Execute deletes Motion effects through FilterLogic and adds the new material unless
 * it is marked NoneEffect. UnExecute deletes again and re-adds the recorded material if there was
 * one. AfterExecuteCmd then reports MedisMotionChange, with Tag true when the step put a motion
 * material on the clip, and Selection is set to the clip after either step.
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
    /// 视频动效添加命令
    /// </summary>
    internal class MotionAddCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private MaterialModel _stMaterial;
        /// <summary>
        /// Material present before the command; null when the clip had no Motion effect, which
        /// makes undo a pure delete.
        /// </summary>
        private MaterialModel _stSrcMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private MaterialType _materialType = MaterialType.Motion;
        public AddClipContent Selection;
        public MotionAddCommand(AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            // Matches on RawModel._Type; when several Motion entries exist, only the first in
            // EffectIds order is kept for restoring.
            List<MaterialModel> dellist = _stClipContent.EffectIds.Where(n => { return n.RawModel._Type == _materialType; })
                .Select(n => { return n.RawModel; }).ToList();
            if (dellist != null && dellist.Count > 0)
            {
                _stSrcMaterial = dellist[0];
            }
        }

        /// <summary>
        /// C# 执行完之后的后续处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // After Execute, Tag is true unless the chosen material is NoneEffect; after
            // UnExecute, it is true when a previous material was restored.
            bool isUpdate = false;
            if (_executeType == "Execute")
            {
                if (!_stMaterial.NoneEffect)
                {
                    isUpdate = true;
                }
            }
            else
            {
                if (_stSrcMaterial!=null)
                {
                    isUpdate = true;
                }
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
            CommandModel addcmd = AddEffect();
            Selection = _stClipContent;
            return addcmd;
        }

        /// <summary>
        /// 执行反向命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel deleteCmd = DeleteEffect();
            Selection = _stClipContent;
            return deleteCmd;
        }
        private CommandModel AddEffect()
        {
            CommandModel cmdmodel = new CommandModel();
            using (FilterLogic filterLogic = new FilterLogic())
            {
                // The delete by type runs before the add and its command is combined first, so
                // choosing a NoneEffect material leaves only the delete.
                CommandModel deletecmd = filterLogic.DeleteEffect(_stClipContent, _materialType);
                cmdmodel.Combine(deletecmd);

                if (!_stMaterial.NoneEffect)
                {
                    var addResult = filterLogic.AddByMaterial(_stClipContent, _stMaterial);
                    // Only the command part of the tuple returned by AddByMaterial is kept.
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
                CommandModel deletecmd = filterLogic.DeleteEffect(_stClipContent, _materialType);
                cmdmodel.Combine(deletecmd);

                // Mirrors AddEffect, using the recorded material in place of the chosen one.
                if (_stSrcMaterial != null)
                {
                    var addResult = filterLogic.AddByMaterial(_stClipContent, _stSrcMaterial);
                    cmdmodel.Combine(addResult.Item2);
                }
            }

            return cmdmodel;
        }
    }
}
