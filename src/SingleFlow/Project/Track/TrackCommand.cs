/*
 * Undoable track commands. TrackAddCommand wraps a single AddTrackCommand to create one blank
 * track. TrackDeleteEmptyCommand compacts the track stack by deleting every track, recreating one
 * track per track that had clips, and moving each clip to its new level. Both report
 * ProjectOperStatus.AfterTrackAdd through the callback after execute and after undo alike.
 * TrackOper is the entry point: it checks the track limits with Unitity and returns null when the
 * operation is not allowed.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.Project.Track
{
    //新建空白轨道
    class TrackAddCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        /// <summary>
        /// Created once in the constructor, so Execute and UnExecute always act on the same inner
        /// command.
        /// </summary>
        private AddTrackCommand _addTrackCommand;

        public TrackAddCommand(Action<ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;

            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            _addTrackCommand.AfterExecuteCmd();

            // Sent after both execute and undo; the status does not tell them apart.
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.AfterTrackAdd });
        }

        public override void AfterCPPCmd(string msg)
        {
            _addTrackCommand.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            CommandModel stCmd2 = _addTrackCommand.Execute();
            stCmd.Combine(stCmd2);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            CommandModel stCmd2 = _addTrackCommand.UnExecute();
            stCmd.Combine(stCmd2);

            return stCmd;
        }

        private void InitCommand()
        {
            _addTrackCommand = new AddTrackCommand(_afterExecCmd);
        }
    }

    //删除空轨道
    class TrackDeleteEmptyCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        /// <summary>
        /// The three lists are filled once from the tracks present at construction, so later
        /// changes to the project are not seen by this command.
        /// </summary>
        private List<DeleteEmptyTrackCommand> _lstDeleteTrackCommand;
        private List<AddTrackCommand> _lstAddTrackCommand;
        private List<AlterTextAnimationTrackCommand> _lstAlterTextAnimationTrackCommand;

        public TrackDeleteEmptyCommand(Action<ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;

            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // RefreshProject runs before the after-hooks are forwarded. The hooks then follow the
            // same group order as the matching Execute or UnExecute.
            RefreshProject();
            if (_executeType == "Execute")
            {
                foreach (var item in _lstDeleteTrackCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in _lstAddTrackCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in _lstAlterTextAnimationTrackCommand)
                {
                    item.AfterExecuteCmd();
                }
            }
            else
            {
                foreach (var item in _lstAddTrackCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in _lstDeleteTrackCommand)
                {
                    item.AfterExecuteCmd();
                }
                foreach (var item in _lstAlterTextAnimationTrackCommand)
                {
                    item.AfterExecuteCmd();
                }
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.AfterTrackAdd });
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var item in _lstDeleteTrackCommand)
            {
                item.AfterCPPCmd(msg);
            }
            foreach (var item in _lstAddTrackCommand)
            {
                item.AfterCPPCmd(msg);
            }
            foreach (var item in _lstAlterTextAnimationTrackCommand)
            {
                item.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// Order matters: all tracks are deleted, then the compacted set of tracks is added, and
        /// only then are clips moved onto the new levels.
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            foreach (var item in _lstDeleteTrackCommand)
            {
                CommandModel stCmd2 = item.Execute();
                stCmd.Combine(stCmd2);
            }
            foreach (var item in _lstAddTrackCommand)
            {
                CommandModel stCmd2 = item.Execute();
                stCmd.Combine(stCmd2);
            }
            foreach (var item in _lstAlterTextAnimationTrackCommand)
            {
                CommandModel stCmd2 = item.Execute();
                stCmd.Combine(stCmd2);
            }

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            // Undo swaps the add and delete groups, but the clip moves are still undone last, and
            // each group runs in its forward order.
            foreach (var item in _lstAddTrackCommand)
            {
                CommandModel stCmd2 = item.UnExecute();
                stCmd.Combine(stCmd2);
            }
            foreach (var item in _lstDeleteTrackCommand)
            {
                CommandModel stCmd2 = item.UnExecute();
                stCmd.Combine(stCmd2);
            }
            foreach (var item in _lstAlterTextAnimationTrackCommand)
            {
                CommandModel stCmd2 = item.UnExecute();
                stCmd.Combine(stCmd2);
            }

            return stCmd;
        }

        private void InitCommand()
        {
            _lstDeleteTrackCommand = new List<DeleteEmptyTrackCommand>();
            _lstAddTrackCommand = new List<AddTrackCommand>();
            _lstAlterTextAnimationTrackCommand = new List<AlterTextAnimationTrackCommand>();
            using (TrackLogic logic = new TrackLogic())
            {
                // Example: track A with two clips, empty track B and track C with one clip give
                // three deletes and two adds, with A's clips moved to level 1 and C's clip to
                // level 2.
                var trackInfos = logic.GetAllTrack();
                InitDeleteTrackCommand(trackInfos);
                InitAlterTextAnimationCommand(trackInfos);
            }
        }

        private void InitDeleteTrackCommand(List<SelneTro.Models.JsonModels.AddTrackContent> tracks)
        {
            // Every track is queued for deletion, not only empty ones; non-empty tracks come back
            // through the add and alter lists.
            foreach (var item in tracks)
            {
                _lstDeleteTrackCommand.Add(new DeleteEmptyTrackCommand(item, _afterExecCmd));
            }
        }

        private void InitAlterTextAnimationCommand(List<SelneTro.Models.JsonModels.AddTrackContent> tracks)
        {
            // level counts only tracks that have segments, so clips are packed onto consecutive
            // levels starting at 1, in the order GetAllTrack returns the tracks.
            int level = 1;
            foreach (var item in tracks)
            {
                if (item.Segments.Count > 0)
                {
                    foreach (var clipContent in item.Segments)
                    {
                        _lstAlterTextAnimationTrackCommand.Add(new AlterTextAnimationTrackCommand(clipContent, level, _afterExecCmd));
                    }
                    level++;
                    // One new track is added per non-empty track, so the number of added tracks
                    // equals the highest level handed out.
                    _lstAddTrackCommand.Add(new AddTrackCommand(_afterExecCmd));
                }
            }
        }
    }

    /// <summary>
    /// Factory for the track commands. A null result means the limit check failed and there is
    /// nothing to execute.
    /// </summary>
    class TrackOper
    {
        //新建空白轨道
        public static BaseCommand AddEmptyTrack(Action<ProjectOperEntity> afterExecCmd)
        {
            if (!Unitity.CanAddTrack())
            {
                return null;
            }

            return new TrackAddCommand(afterExecCmd);
        }

        public static BaseCommand DeleteEmptyTrack(Action<ProjectOperEntity> afterExecCmd)
        {
            if (!Unitity.CanDeleteTrack())
            {
                return null;
            }

            return new TrackDeleteEmptyCommand(afterExecCmd);
        }
    }
}
