/*
 * Removes a clip from the project as an undoable step. Execute asks MediaLogic to delete the clip,
 * and UnExecute re-inserts the same clip object at its Index. AfterExecuteCmd then sends two
 * notices whose content depends on which of the two ran last, recorded in _executeType.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;
using System.Linq;
 

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    class MedisDeleteCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        /// <summary>
        /// 删除媒体
        /// </summary>
        public MedisDeleteCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            this._clipContent = clipContent;
            this._afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            //发送给主界面，删除媒体，需要新增媒体同样的代码
            ProjectOperEntity stParam = new ProjectOperEntity
            {
                Status = ProjectOperStatus.MaterialSelectCounter,
                ClipContent = this._clipContent,
                Tag = _executeType == "UnExecute"
            };
            _afterExecCmd?.Invoke(stParam);
            ProjectOperEntity stMedisParam = new ProjectOperEntity
            {
                Status = ProjectOperStatus.MedisDelete,
                ClipContent = _clipContent
            };
            // The second notice reports MedisDelete after Execute and MedisAdd after UnExecute, so
            // listeners add the clip back on undo.
            if (_executeType == "UnExecute")
            {
                stMedisParam.Status = ProjectOperStatus.MedisAdd;
            }
            _afterExecCmd?.Invoke(stMedisParam);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return Delete();
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            return Add();
        }

        /// <summary>
        /// 新增媒体
        /// </summary>
        private CommandModel Add()
        {
            CommandModel newStCmd = new CommandModel();
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The clip is inserted at the Index value it holds when undo runs, and the result
                // is merged into a new CommandModel.
                CommandModel stCmd = mediaLogic.InsertClip(_clipContent, _clipContent.Index);
                newStCmd.Combine(stCmd);
            }

            return newStCmd;
        }

        /// <summary>
        /// 删除媒体
        /// </summary>
        private CommandModel Delete()
        {
            CommandModel stCmd = new CommandModel();
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // Delete returns MediaLogic's model directly; the new CommandModel created above
                // is replaced.
                stCmd = mediaLogic.DeleteClip(_clipContent);
            }

            return stCmd;
        }
    }
}
