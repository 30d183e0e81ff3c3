/*
 * Undoable command that sets a text or animation clip's begin and end times. The constructor
 * captures the clip's current times as the undo values. Execute writes the new times and UnExecute
 * writes the captured ones, and both push the clip through AlterClip on AnimationLogic or
 * TextLogic, combining the returned command into the result. AfterExecuteCmd reports the clip with
 * the same status after both directions.
 */
using SelneTro.Bridge.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project
{


    /// <summary>
    /// 根据播放器时长变化，更新对应文字，动画等
    /// </summary>
    internal class UpdateTextAnimationBeginEndTimeCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        /// <summary>
        /// These are absolute times, not offsets: with a clip at 100 to 300 and values 150 and 400,
        /// Execute sets 150 to 400 and UnExecute restores 100 to 300.
        /// </summary>
        private int _changeBegin = 0;
        private int _changeEnd = 0;
        private int _begin = 0;
        private int _end = 0;
        private System.Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        public UpdateTextAnimationBeginEndTimeCommand(AddClipContent stClipContent, int changeBegin, int changeEnd, System.Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _changeBegin = changeBegin;
            _changeEnd = changeEnd;
            // Captured at construction, so undo restores the times the clip had when the command
            // was built, not when it was executed.
            _begin = _stClipContent.BeginTime;
            _end = _stClipContent.EndTime;
            _afterExecCmd = afterExecCmd;
        }



        public override void AfterExecuteCmd()
        {
           // No IsBatchUpdate check is made, so the callback runs on every call when one is
           // supplied.
           _afterExecCmd?.Invoke(new ProjectOperEntity()
           {
               Status = ProjectOperStatus.UpdateTextAnimationBeginEndTime,
               ClipContent = _stClipContent,
           });
        }


        public override void AfterCPPCmd(string msg)
        {

        }


        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return Change(_changeBegin, _changeEnd);
        }

        public override CommandModel UnExecute()
        {
            _executeType = "Execute";
            return Change(_begin, _end);
        }

        private CommandModel Change(int in_iChangeBegin, int in_iChangeEnd)
        {
            CommandModel stCmd = new CommandModel();
            // The times are written onto the shared clip object before any logic call, so they
            // change even for types that the branches below do not handle.
            _stClipContent.BeginTime = in_iChangeBegin;
            _stClipContent.EndTime = in_iChangeEnd;
            // Only animation and text clips are sent to their logic; for any other type, the
            // returned command stays empty.
            if (_stClipContent.RawModel._Type == MaterialType.MT_Animation)
            {
                using (AnimationLogic logic = new AnimationLogic())
                {
                    CommandModel animationCmd = logic.AlterClip(_stClipContent);
                    stCmd.Combine(animationCmd);
                }
            }
            else if (_stClipContent.RawModel._Type == MaterialType.MT_Text)
            {
                using (TextLogic logic = new TextLogic())
                {
                    CommandModel innerCmd = logic.AlterClip(_stClipContent);
                    stCmd.Combine(innerCmd);
                }
            }
            return stCmd;
        }
    }
}
