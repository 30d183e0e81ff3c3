/*
 * Moves one clip from its current index to a target index through MediaLogic.MoveClip, and undo
 * moves it back between the same two indices. After each run the callback gets the clip with a
 * (from, to) tag that matches the direction just taken.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class MoveMediaCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _toIndex;
        private int _srcIndex;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        public MoveMediaCommand(AddClipContent clipContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _toIndex = toIndex;
            // The source index is read once at construction, so the command always moves between
            // these two positions even if the clip's Index changes later.
            _srcIndex = clipContent.Index;
            _afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            Tuple<int, int> tag = Tuple.Create(_srcIndex, _toIndex);

            if (_executeType == "UnExecute")
            {
                // After undo the pair is swapped so the tag still reads (from, to); for example,
                // moving 2 to 5 reports (2, 5) and its undo reports (5, 2).
                tag = Tuple.Create(_toIndex, _srcIndex);
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.MedisMove, ClipContent = _clipContent, Tag = tag });
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            Move(_srcIndex, _toIndex, stCommand);
            return stCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            Move(_toIndex, _srcIndex, stCommand);
            return stCommand;
        }

        private void Move(int srcIndex, int toIndex, CommandModel stCmd)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                var result = logic.MoveClip(srcIndex, toIndex);

                stCmd.Combine(result);
            }
        }
    }
}
