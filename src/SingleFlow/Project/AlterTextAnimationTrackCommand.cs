/*
 * Moves one text or animation clip to another track level as an undoable command. Execute moves it
 * to the level given at construction. UnExecute moves it back to the level and track the clip had
 * when the command was built. Both directions call the matching logic class's AlterTrack and merge
 * its result into a new CommandModel. AfterExecuteCmd then reports the clip and a track ID, and
 * _executeType tells it which direction ran last.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using System;

namespace SelneTro.Bridge.SingleFlow.Project
{
    internal class AlterTextAnimationTrackCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _trackLevel;
        private int _srcTrackLevel;
        private string _srcTrackID;
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Set at the start of Execute or UnExecute and read by AfterExecuteCmd. It stays null
        /// until one of them runs, and in that case the clip's current TrackID is reported.
        /// </summary>
        private string _executeType;

        public AlterTextAnimationTrackCommand(AddClipContent clipContent, int trackLevel, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _trackLevel = trackLevel;
            _afterExecCmd = afterExecCmd;
            // The original level and track are captured at construction so UnExecute can return
            // the clip there and report it.
            _srcTrackLevel = _clipContent.GetTrackLevel();
            _srcTrackID = _clipContent.TrackID;
        }

        public override void AfterExecuteCmd()
        {
            // After Execute this is the clip's TrackID as read at this moment, not the value
            // captured when the command was built.
            string tragetTrackID = _clipContent.TrackID;
            // After an undo, the reported track is the clip's original one, where it is back.
            if (_executeType == "UnExecute")
            {
                tragetTrackID = _srcTrackID;
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AlterTextAnimationTrack,
                ClipContent = _clipContent,
                Tag = tragetTrackID
            });
        }

        /// <summary>
        /// No work is done here, and the message is ignored.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel result = new CommandModel();
            AlterTextAnimationTrack(_trackLevel, result);
            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel result = new CommandModel();
            AlterTextAnimationTrack(_srcTrackLevel, result);
            return result;
        }

        /// <summary>
        /// 改变轨道
        /// </summary>
        private void AlterTextAnimationTrack(int trackLevel, CommandModel stCmd)
        {
            // Only the Text and Animation material types are handled. For any other type stCmd is
            // left as created, so Execute or UnExecute returns an empty CommandModel.
            if (_clipContent.RawModel._Type == MaterialType.Text)
            {
                // Each call creates its own logic object, and using disposes it once the returned
                // command has been merged.
                using (TextLogic textLogic = new TextLogic())
                {
                    var xmlCmd = textLogic.AlterTrack(_clipContent, trackLevel);
                    stCmd.Combine(xmlCmd);
                };
            }
            else if (_clipContent.RawModel._Type == MaterialType.Animation)
            {
                using (AnimationLogic animationLogic = new AnimationLogic())
                {
                    var xmlCmd = animationLogic.AlterTrack(_clipContent, trackLevel);
                    stCmd.Combine(xmlCmd);
                };
            }
        }
    }
}
