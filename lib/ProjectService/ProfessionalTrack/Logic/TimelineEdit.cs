using System;
using System.Linq;
using Newtonsoft.Json;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic
{
    /// <summary>
    /// One undoable change of the professional timeline, as URControl runs it. Execute makes the change (the first time through
    /// the change function, later by putting back the timeline it left); UnExecute puts back the timeline from before. Either
    /// gives the engine's ProfessionalBatchProcessor project the tracks that differ (Sync). A step put back replaces the
    /// timeline's objects, so code that keeps a clip or track across steps finds it again by its ID.
    /// </summary>
    public class TimelineEdit : IExecuteCommand
    {
        private readonly Action<ProTimeline> _change;
        private string _before, _after;
        private CommandModel _unsent;

        public TimelineEdit(Action<ProTimeline> change)
        {
            _change = t =>
            {
                change?.Invoke(t);
                Effects.TransitionsLogic.Update(t);
            };
        }

        /// <summary>The timeline before and after the last Execute (or UnExecute).</summary>
        protected ProTimeline From { get; private set; }
        protected ProTimeline To { get; private set; }

        public bool IsBatchUpdate { get; set; }

        /// <summary>The timeline the step changes: the current project's (TrackLogic.Timeline).</summary>
        protected virtual ProTimeline Timeline { get => TrackLogic.Timeline; set => TrackLogic.Timeline = value; }

        /// <summary>True when the change alters the timeline (it is tried on a copy).</summary>
        public bool Changes()
        {
            string now = Json(Timeline);
            ProTimeline copy = Parse(now);
            _change(copy);
            return Json(copy) != now;
        }

        /// <summary>This step when its change alters the timeline, otherwise null (nothing to do or undo).</summary>
        public TimelineEdit OrNull() => Changes() ? this : null;

        public virtual CommandModel Execute()
        {
            if (_after == null)
            {
                _before = Json(Timeline);
                _change(Timeline);
                _after = Json(Timeline);
            }
            return Put(_before, _after);
        }

        public virtual CommandModel UnExecute() => Put(_after, _before);

        /// <summary>The history has sent the engine commands.</summary>
        public virtual void AfterCPPCmd(string msg)
        {
            _unsent = null;
        }

        /// <summary>Marks the project changed; a step run outside the history sends its engine commands to ProfessionalBatchProcessor here.</summary>
        public virtual void AfterExecuteCmd()
        {
            if (_unsent != null)
                Host.Current?.GetService<IPCContainer>()?.Send(EPort.ProfessionalBatchProcessor, _unsent, 60000);
            _unsent = null;
            IProjectManager manager = Host.Current?.GetService<IProjectManager>();
            if (manager != null)
                manager.Changed = true;
        }

        public void BeginTransaction()
        {
        }

        public void EndTransaction()
        {
        }

        public virtual void Dispose()
        {
        }

        /// <summary>The engine commands that turn its tracks of the timeline "from" into those of "to": PT_RemoveTrack, then PT_SetTrack (with the layer index) for each track new, moved or changed.</summary>
        public static CommandModel Sync(ProTimeline from, ProTimeline to)
        {
            var model = new CommandModel();
            foreach (ProTrack gone in from.Tracks.Where(t => to.Tracks.All(n => n.ID != t.ID)))
                model.Commands.Add(new CommandItem { Command = "PT_RemoveTrack", Content = new { TrackID = gone.ID } });
            for (int i = 0; i < to.Tracks.Count; i++)
            {
                int old = from.Tracks.FindIndex(t => t.ID == to.Tracks[i].ID);
                if (old != i || Json(from.Tracks[old]) != Json(to.Tracks[i]))
                    model.Commands.Add(new CommandItem { Command = "PT_SetTrack", Content = new { Index = i, Track = to.Tracks[i] } });
            }
            return model;
        }

        private CommandModel Put(string from, string to)
        {
            From = Parse(from);
            To = Parse(to);
            Timeline = Parse(to);
            return _unsent = Sync(From, To);
        }

        private static string Json(object value) => JsonConvert.SerializeObject(value);

        private static ProTimeline Parse(string json) => JsonConvert.DeserializeObject<ProTimeline>(json);
    }
}
