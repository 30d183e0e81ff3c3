/*
 * Undoable command that adds a timeline track. Execute adds the track through TrackLogic,
 * UnExecute deletes it, and AfterExecuteCmd reports TrackAdd or TrackDelete with the track
 * content. On the first Execute, TrackLogic creates the track and the returned content is kept.
 * Later Executes (redo) re-add that stored content, so every undo and redo works on the same track
 * object.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Track
{
    /// <summary>
    /// 添加轨道命令
    /// </summary>
    internal class AddTrackCommand : BaseCommand
    {
        /// <summary>
        /// Set from the level of the track created on the first Execute, and not changed
        /// afterwards.
        /// </summary>
        private int trackLevel = 0;
        private System.Action<Bridge.Models.ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private AddTrackContent _trackContent;
        private ProjectOperEntity _projectOper;

        public ProjectOperEntity ProjectOper
        {
            get { return _projectOper; }
        }

        public AddTrackCommand(Action<Bridge.Models.ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            // The entity is rebuilt on every call and kept in _projectOper, so ProjectOper always
            // reflects the most recent Execute or UnExecute.
            _projectOper = new ProjectOperEntity()
            {
                Status = Bridge.Models.ProjectOperStatus.TrackAdd,
                TrackContent = _trackContent
            };
            // Undo reports the removal of the track, so listeners see the reverse of the add.
            if (_executeType == "UnExecute")
            {
                _projectOper.Status = Bridge.Models.ProjectOperStatus.TrackDelete;
            }

            // During a batch update the callback is skipped; the entity is still available through
            // ProjectOper.
            if (!IsBatchUpdate)
            {
                _afterExecCmd?.Invoke(_projectOper);
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
           CommandModel stCmd = new CommandModel();
            // The CommandModel is returned as created, because Add does not fill it.
            Add(stCmd);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            Delete(stCmd);
            return stCmd;
        }



        private void Add(CommandModel stCmd)
        {
            using (TrackLogic logic = new TrackLogic())
            {
                // Null content means this is the first Execute, so the logic creates a new track
                // and its content is remembered for undo and redo.
                if (_trackContent == null)
                {
                    _trackContent = logic.Add();
                    this.trackLevel = _trackContent.Level;
                }
                else
                {
                    logic.Add(_trackContent);
                }
            }

        }

        private void Delete(CommandModel stCmd)
        {
            using (TrackLogic logic = new TrackLogic())
            {
                // Deletes the content captured by the first Execute; if UnExecute runs before any
                // Execute, null is passed.
                logic.Delete(_trackContent);
            }
        }
    }
}
