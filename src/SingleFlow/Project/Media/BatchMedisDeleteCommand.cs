/*
 * Deletes several timeline clips as one undoable step by wrapping one MedisDeleteCommand per clip,
 * built in ascending Index order. Execute runs the per-clip deletes from the highest index down,
 * and UnExecute replays their undo from the lowest index up. Both then renumber transition
 * relations and merge a refresh of all video transitions into the returned CommandModel. The
 * recorded execute type decides the order of the child post-execution hooks, so AfterExecuteCmd
 * belongs after Execute or UnExecute.
 */
using System.Linq;
using Collections = System.Collections.Generic;
using Models = SelneTro.Models.JsonModels;
using BridgeModels = SelneTro.Bridge.Models;
using CommunicationModels = SelneTro.Communication;
using SelneTro.Communication;
using Linq = System.Linq;
using ProjectServiceLogic = SelneTro.ProjectService.TrackOper.Logic;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 批量删除片段
    /// </summary>
    class BatchMedisDeleteCommand : BridgeModels.BaseCommand
    {
        /// <summary>
        /// Holds the clips sorted by Index in InitCommand; position i here matches position i in
        /// _lstCommand.
        /// </summary>
        Collections::List<Models::AddClipContent> _lstClipContent;
        Collections::List<MedisDeleteCommand> _lstCommand;
        System.Action<BridgeModels.ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Either "Execute" or "UnExecute", set by the last run; before any run it is null, and
        /// AfterExecuteCmd then takes the forward branch.
        /// </summary>
        string _executeType;

        public BatchMedisDeleteCommand(Collections::List<Models::AddClipContent> lstClipContent, System.Action<BridgeModels.ProjectOperEntity> afterExecCmd = null)
        {
            _lstClipContent = lstClipContent;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }

        /// <summary>
        /// 初始化操作
        /// </summary>
        void InitCommand()
        {
            RefreshProject();
            // The ascending sort lets Execute walk the list backwards so later clips are removed
            // first; for example, indexes 5, 2, 7 become 2, 5, 7 and are deleted as 7, 5, 2, then
            // restored as 2, 5, 7.
            _lstClipContent = Linq::Enumerable.OrderBy(_lstClipContent, t => t.Index).ToList();
            _lstCommand = new Collections::List<MedisDeleteCommand>();
            foreach (var clip in _lstClipContent)
            {
                // Every child gets the same callback, so clip notifications come from the children
                // rather than from this batch.
                _lstCommand.Add(new MedisDeleteCommand(clip, _afterExecCmd));
            }
        }
        public override void AfterExecuteCmd()
        {
            // Hooks run in the same order as the work: reverse after Execute, and list order after
            // UnExecute or before any run.
            if (_executeType == "Execute")
            {
                for (int i = _lstCommand.Count - 1; i >= 0; i--)
                {
                    _lstCommand[i].AfterExecuteCmd();
                }
            }
            else
            {
                foreach (var command in _lstCommand)
                {
                    command.AfterExecuteCmd();
                }
            }
        }

        /// <summary>
        /// Forwards the message to every child in list order, whatever the last direction was.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (var command in _lstCommand)
            {
                command.AfterCPPCmd(msg);
            }
        }

        public override CommunicationModels.CommandModel Execute()
        {
            _executeType = "Execute";
            CommunicationModels.CommandModel stCmd = new CommunicationModels.CommandModel();
            // Runs the children in reverse and merges each child's command into one result.
            for (int i = _lstCommand.Count - 1; i >= 0; i--)
            {
                CommunicationModels.CommandModel stTempCmd = _lstCommand[i].Execute();
                stCmd.Combine(stTempCmd);
            }
            // Renumbering happens only after all children have run, so it sees the final track
            // state; it returns nothing to merge.
            UpdateTransitionRelationIndex();
            // The transition refresh is merged last, after every child's command.
            stCmd.Combine(UpdateAllVideoTransition());
            return stCmd;
        }

        public override CommunicationModels.CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommunicationModels.CommandModel stCmd = new CommunicationModels.CommandModel();
            for (int i = 0; i < _lstCommand.Count; i++)
            {
                CommunicationModels.CommandModel stTempCmd = _lstCommand[i].UnExecute();
                stCmd.Combine(stTempCmd);
            }
            UpdateTransitionRelationIndex();
            stCmd.Combine(UpdateAllVideoTransition());
            return stCmd;
        }

        void UpdateTransitionRelationIndex()
        {
            // The TrackLogic instance lives only for this one call and is disposed by the using
            // block.
            using (var playListLogic = new ProjectServiceLogic::Track.TrackLogic())
            {
                playListLogic.UpdateTransitionRelationIndex();
            }
        }

        CommunicationModels.CommandModel UpdateAllVideoTransition()
        {
            using (var playListLogic = new ProjectServiceLogic::Transition.TransitionLogic())
            {
                return playListLogic.UpdateAllVideoTransition();
            }
        }
    }
}
