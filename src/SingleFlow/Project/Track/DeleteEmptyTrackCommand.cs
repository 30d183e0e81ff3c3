/*
 * Undoable command that removes a given empty track. Execute deletes the track content passed to
 * the constructor through TrackLogic, UnExecute adds the same content back, and AfterExecuteCmd
 * reports TrackDelete, or TrackAdd after an undo, together with that content. Unlike
 * AddTrackCommand, it always invokes the callback, without checking IsBatchUpdate.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Track
{
    /// <summary>
    /// 删除空轨道命令
    /// </summary>
    internal class DeleteEmptyTrackCommand : BaseCommand
    {
        /// <summary>
        /// The track to remove; the same object is re-added on undo, so it must stay unchanged
        /// between Execute and UnExecute.
        /// </summary>
        private AddTrackContent _trackContent;
        private System.Action<Bridge.Models.ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        public DeleteEmptyTrackCommand(AddTrackContent trackContent, Action<Bridge.Models.ProjectOperEntity> afterExecCmd)
        {
            _trackContent = trackContent;
            _afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            ProjectOperEntity projectOper = new ProjectOperEntity()
            {
                Status = Bridge.Models.ProjectOperStatus.TrackDelete,
                TrackContent = _trackContent
            };
            // After an undo the track has reappeared, so listeners receive TrackAdd instead.
            if (_executeType == "UnExecute")
            {
                projectOper.Status = Bridge.Models.ProjectOperStatus.TrackAdd;
            }
            // Invoked on every call, including during batch updates.
            _afterExecCmd?.Invoke(projectOper);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            // The returned CommandModel stays empty, because Delete does not write to it.
            Delete(stCmd);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            Add(stCmd);
            return stCmd;
        }



        private void Add(CommandModel stCmd)
        {
            using (TrackLogic logic = new TrackLogic())
            {
                logic.Add(_trackContent);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (TrackLogic logic = new TrackLogic())
            {
                logic.Delete(_trackContent);
            }
        }
    }
}
