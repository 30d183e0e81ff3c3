/*
 * Timeline commands that tell the track view what changed after they run. TimelineCommand hands
 * its change lambda to TimelineEdit. After execution it compares the materials of From and To to
 * announce each material gained or lost, sends the timeline, and seeks when a frame was given.
 * AspectRatioTimelineCommand replaces both execute and undo with setting a ratio, and its
 * notification only sends the current ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model.RatioModel;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MultiSelect;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    /// <summary>
    /// A change of the professional timeline (TimelineEdit) that then tells the track view: a use more or less of each material
    /// (NotifySelectChanged), the timeline and that the player reads its length again (TrackEvents.NotifyTimeline) and,
    /// when a frame is given, that frame shown again (UpdateSeekFrameEvent).
    /// </summary>
    internal class TimelineCommand : TimelineEdit
    {
        /// <summary>
        /// Protected so subclasses can send their own events.
        /// </summary>
        protected readonly Func<ProfessionalTrackEventEntity, Task> _notifyTrackEvent;
        /// <summary>
        /// Null means the player does not seek.
        /// </summary>
        private readonly int? _seekFrame;

        public TimelineCommand(Action<ProTimeline> change, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent, int? seekFrame = null) : base(change)
        {
            _notifyTrackEvent = notifyTrackEvent;
            _seekFrame = seekFrame;
        }

        public override void AfterExecuteCmd()
        {
            // The base step runs first, so the view is notified about the finished change.
            base.AfterExecuteCmd();
            NotifyView();
        }

        protected virtual void NotifyView()
        {
            // Each clip adds one entry, so a material used by three clips appears three times.
            List<MaterialModel> added = Materials(To), removed = Materials(From);
            // Iterates over a copy because removed is changed inside the loop.
            foreach (MaterialModel material in removed.ToList())
            {
                // Each match cancels one occurrence from each list. Example: material M in 2 clips
                // before and 3 after leaves one M in added and none in removed, so one IsAdd event
                // is sent.
                int index = added.FindIndex(m => m.ID == material.ID);
                if (index >= 0)
                {
                    added.RemoveAt(index);
                    removed.Remove(material);
                }
            }
            added.ForEach(m => _notifyTrackEvent.Notify(ProfessionalTrackEventType.NotifySelectChanged, new MaterialSelectCounterEntity { MaterialModel = m, IsAdd = true }));
            removed.ForEach(m => _notifyTrackEvent.Notify(ProfessionalTrackEventType.NotifySelectChanged, new MaterialSelectCounterEntity { MaterialModel = m, IsAdd = false }));
            // Sends the current timeline after the change.
            _notifyTrackEvent.NotifyTimeline(TrackLogic.Timeline);
            if (_seekFrame != null)
                _notifyTrackEvent.Notify(ProfessionalTrackEventType.UpdateSeekFrameEvent, new PreviewSeekEntity { SeekTime = Math.Max(0, Math.Min(_seekFrame.Value, new TrackLogic().GetMaxTime() - 1)), ForcRefresh = true });
        }

        /// <summary>
        /// Clips without a RawModel are skipped.
        /// </summary>
        private static List<MaterialModel> Materials(ProTimeline timeline) =>
            timeline.Tracks.SelectMany(t => t.Clips).Select(c => c.RawModel).Where(m => m != null).ToList();
    }

    /// <summary>Sets the project's aspect ratio (undo puts back the one it had) and tells the engine and the track view.</summary>
    internal class AspectRatioTimelineCommand : TimelineCommand
    {
        /// <summary>
        /// _oldRatio is read when the command is built, not when it runs, so undo restores the
        /// ratio from that moment.
        /// </summary>
        private readonly AspectRatioModel _ratio, _oldRatio;

        /// <summary>
        /// No change lambda is given because Execute and UnExecute are overridden.
        /// </summary>
        public AspectRatioTimelineCommand(AspectRatioModel ratio, Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent) : base(null, notifyTrackEvent)
        {
            _ratio = ratio;
            _oldRatio = new AspectRatioLogic().CurrentAspectRatio();
        }

        public override CommandModel Execute() => Set(_ratio);

        public override CommandModel UnExecute() => Set(_oldRatio);

        /// <summary>
        /// The ratio is read back after setting, so the view gets what AspectRatioLogic now holds.
        /// </summary>
        protected override void NotifyView() => _notifyTrackEvent.Notify(ProfessionalTrackEventType.AspectRatioChanged, new AspectRatioLogic().CurrentAspectRatio());

        private static CommandModel Set(AspectRatioModel ratio)
        {
            new AspectRatioLogic().SetAspectRatio(ratio);
            // The engine command carries only width and height; a null ratio sends both as null.
            return ClipHelper.Command("PT_SetAspectRatio", new { ratio?.Width, ratio?.Height });
        }
    }
}
