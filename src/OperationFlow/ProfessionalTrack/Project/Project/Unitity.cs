/*
 * Multi-clip edits and checks of the professional track. Each check creates a parameterless
 * ProClipLogic inside a using block, so it is disposed after its one query. Each edit builds its
 * command through MainTrackOper.Edit, and a null input gives no command.
 */
using SelneTro.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using ProClipLogic = SelneTro.ProjectService.ProfessionalTrack.Logic.Clip.ClipLogic;
using ProEdit = SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.MainTrackOper;
using ProNotify = System.Func<SelneTro.Bridge.Models.ProfessionalEntity.Track.ProfessionalTrackEventEntity, System.Threading.Tasks.Task>;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Project
{
    /// <summary>
    /// 专业轨多片段的操作与判断
    /// </summary>
    internal static class Unitity
    {
        /// <summary>
        /// Checks whether the main-track clip can go to desTrackId at time, before a move is
        /// attempted.
        /// </summary>
        public static bool CheckMainTrackCanMoveToAttachTrack(string id, int time, string desTrackId)
        {
            using (var logic = new ProClipLogic())
            {
                return logic.CanMoveMainClipToTrack(id, time, desTrackId);
            }
        }

        public static IExecuteCommand MaterialAddFromMaterial(Bridge.Models.ProfessionalEntity.Project.MaterialsAddEntity materialsAddEntity, ProNotify notifyTrackEvent)
        {
            // No entity or no material list means nothing to add, so no command is made.
            if (materialsAddEntity?.Materials == null)
            {
                return null;
            }
            // No seek frame is passed, so adding materials does not move the player.
            return ProEdit.Edit(l => l.Add(materialsAddEntity.Materials, materialsAddEntity.TrackId, materialsAddEntity.Time), notifyTrackEvent);
        }

        /// <summary>
        /// The clips split at once, one step of the history; the frame is shown again after it.
        /// </summary>
        public static IExecuteCommand BatchSplit(Bridge.Models.ProfessionalEntity.ClipAnimation.BatchSplitClipEntity batchSplitEntity, ProNotify notifyTrackEvent)
        {
            // Guards the Ids and Time reads inside the lambda.
            if (batchSplitEntity == null)
            {
                return null;
            }
            // All clips split in one command, so one undo rejoins them. The split time is the seek
            // frame, and TimelineCommand clamps it to the new length.
            return ProEdit.Edit(l => l.Split(batchSplitEntity.Ids, batchSplitEntity.Time), notifyTrackEvent, batchSplitEntity.Time);
        }

        public static bool CanShowSplit(int trackId)
        {
            using (var logic = new ProClipLogic())
            {
                // Asks whether the track allows a split; the track is given as an int here.
                return logic.CanSplit(trackId);
            }
        }

        public static IExecuteCommand BatchDelete(List<Bridge.Models.ProfessionalEntity.ClipAnimation.DeleteClipEntity> deleteClips, int currentFrameIndex, ProNotify notifyTrackEvent)
        {
            if (deleteClips == null)
            {
                return null;
            }
            // Only the IDs are used. The seek frame is clamped afterwards: deleting down to 100
            // frames with the current frame at 150 seeks to 99.
            return ProEdit.Edit(l => l.Delete(deleteClips.Select(c => c.ID)), notifyTrackEvent, currentFrameIndex);
        }

        /// <summary>
        /// Lets callers test a speed before building a SetMediaSpeed command.
        /// </summary>
        public static bool CanSpeed(string id, string trackId, double speed)
        {
            using (var logic = new ProClipLogic())
            {
                return logic.CanSpeed(id, trackId, speed);
            }
        }
    }
}
