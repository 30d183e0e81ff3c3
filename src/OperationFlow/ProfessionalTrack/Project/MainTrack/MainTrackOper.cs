/*
 * Wraps clip edits of the professional timeline as commands. Each public method passes a lambda
 * over ClipLogic to Edit or Property, which builds a TimelineCommand or ClipPropertyCommand around
 * it, and the lambda acts on the timeline the command is given. Property and LocationScale return
 * no command when there is no clip id. ClipPropertyCommand does the timeline notification of its
 * base first and then sends its one clip to the property panel, so the panel matches the edit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.DependencyInjection;
using SelneTro.OperationFlow.ProfessionalTrack.PropertyEdit.PropertyEditCacheController;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Clip;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effects;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    /// <summary>Clip edits of the professional timeline (ClipLogic) as undoable commands; null when the edit changes nothing.</summary>
    internal static class MainTrackOper
    {
        /// <summary>
        /// The source track is always TrackLogic.MainTrackID, so this trim only applies to clips on
        /// the main track.
        /// </summary>
        public static IExecuteCommand TrimMainTrackMedia(string id, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            Edit(l => l.Trim(id, TrackLogic.MainTrackID, trimLeft, trimRight), notifyTrackEvent);

        /// <summary>
        /// Moves a clip from the main track to desTrackId at the given time. Whether that move is
        /// allowed is a separate question, which Unitity.CheckMainTrackCanMoveToAttachTrack
        /// answers.
        /// </summary>
        public static IExecuteCommand MoveMedia(string id, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            Edit(l => l.Move(id, TrackLogic.MainTrackID, time, desTrackId), notifyTrackEvent);

        /// <summary>
        /// Sets speed and reverse in one command, so a single undo puts both back.
        /// </summary>
        public static IExecuteCommand SetMediaSpeedReverse(string id, string trackId, double speed, bool reverse, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            Edit(l => l.SetSpeed(id, trackId, speed, reverse), notifyTrackEvent);

        /// <summary>
        /// Passes null where SetMediaSpeedReverse passes the reverse flag, so only the speed is
        /// given to SetSpeed.
        /// </summary>
        public static IExecuteCommand SetMediaSpeed(string id, string trackId, double speed, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            Edit(l => l.SetSpeed(id, trackId, speed, null), notifyTrackEvent);

        /// <summary>
        /// Reverse gets no flag here, only the clip and its track.
        /// </summary>
        public static IExecuteCommand SetMediaReverse(string id, string trackId, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) =>
            Edit(l => l.Reverse(id, trackId), notifyTrackEvent);

        /// <summary>An edit of the timeline's clips.</summary>
        internal static IExecuteCommand Edit(Action<ClipLogic> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, int? seekFrame = null) =>
            new TimelineCommand(t => change(new ClipLogic(t)), notifyTrackEvent, seekFrame).OrNull();

        /// <summary>Position and size of a clip at the frame: with keyframes the keyframe there, else its own (EffectsLogic).</summary>
        internal static IExecuteCommand LocationScale(AddClipContent clip, ResizeEditPropertiesModel value, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, int currentFrameIndex) =>
            clip == null ? null : new ClipPropertyCommand(clip.ID, t => new EffectsLogic(t).SetLocationScale(clip.ID, currentFrameIndex, value), notifyTrackEvent, currentFrameIndex).OrNull();

        /// <summary>An edit of a clip's properties (none without a clip); the property panel then shows the clip again.</summary>
        internal static IExecuteCommand Property(string id, Action<ClipLogic> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, int? seekFrame = null) =>
            id == null ? null : new ClipPropertyCommand(id, t => change(new ClipLogic(t)), notifyTrackEvent, seekFrame).OrNull();
    }

    /// <summary>
    /// A TimelineCommand for one clip that also refreshes the property panel for that clip after it
    /// runs.
    /// </summary>
    internal class ClipPropertyCommand : TimelineCommand
    {
        /// <summary>
        /// The clip that the property panel is refreshed for.
        /// </summary>
        private readonly string _id;

        public ClipPropertyCommand(string id, Action<ProTimeline> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, int? seekFrame) : base(change, notifyTrackEvent, seekFrame)
        {
            _id = id;
        }

        protected override void NotifyView()
        {
            // The base notification goes first, so the timeline is sent before the panel asks for
            // the clip.
            base.NotifyView();
            // UpdatePropertyEdit looks the id up on the current timeline and drops it if it is
            // missing. If the edit removed the clip, the panel receives an empty list.
            new PropertyEditController(_notifyTrackEvent).UpdatePropertyEdit(new List<NotifyPropertyEditEntity> { new NotifyPropertyEditEntity { ID = _id } });
        }
    }
}
