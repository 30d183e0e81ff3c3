/*
 * Moves a text clip to a new time and track, and undoes the move. The constructor records the
 * clip's begin time, end time and track ID. Execute passes the destination to TextLogic.MoveClip.
 * UnExecute writes the recorded times back onto the same clip object and calls AlterClip with the
 * original track. Both return a combined command model, and neither follow-up hook does anything.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    class MoveTextCommand : BaseCommand
    {
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType = null;
        AddClipContent _clipContent = null;
        string _srcTrack = null;
        int _srcBeginTime = 0;
        int _srcEndTime = 0;
        int _destTime;
        string _desTrackId;


        public MoveTextCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            this._afterExecCmd = afterExecCmd;
            // The undo target is recorded at construction, so the command must be created while
            // the clip still has its original position; otherwise undo restores the already moved
            // values.
            _srcBeginTime = _clipContent.BeginTime;
            _srcEndTime = _clipContent.EndTime;
            _srcTrack = _clipContent.TrackID;
            _desTrackId = desTrackId;
        }

        public override void AfterExecuteCmd()
        {
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();

            CommandModel model = Move();
            stCmd.Combine(model);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            CommandModel model = Recover();
            stCmd.Combine(model);
            return stCmd;
        }

        private CommandModel Recover()
        {
            CommandModel stCmd = new CommandModel();
            using (TextLogic logic = new TextLogic())
            {
                // The recorded times are written onto the shared clip object before AlterClip
                // reads it. For example, a clip recorded at 100–200 gets BeginTime 100 and EndTime
                // 200 back on undo, on its original track.
                _clipContent.BeginTime = _srcBeginTime;
                _clipContent.EndTime = _srcEndTime;
                CommandModel rtCmd = logic.AlterClip(_clipContent, _srcTrack);
                stCmd.Combine(rtCmd);
            }
            return stCmd;
        }

        private CommandModel Move()
        {
            CommandModel stCmd = new CommandModel();
            using (TextLogic logic = new TextLogic())
            {
                // Only the destination time and track ID are passed; the clip's current times are
                // not changed here.
                CommandModel rtCmd = logic.MoveClip(_clipContent, _destTime, _desTrackId);
                stCmd.Combine(rtCmd);
            }
            return stCmd;
        }
    }
}
