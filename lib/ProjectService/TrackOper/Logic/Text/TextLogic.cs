using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.ProjectService.TrackOper.Logic.Text
{
    /// <summary>Text clips of the simple track.</summary>
    public class TextLogic : TextAnimationLogic
    {
        public TextLogic() : base("TEXT") { }
    }

    /// <summary>
    /// Text and animation clips: they lie on the numbered tracks ("Track1", ...) of TrackUtil.Timeline,
    /// from BeginTime to EndTime (both included, as Out is); In is 0 and Out = EndTime - BeginTime. Every
    /// change returns the engine command that makes the same change.
    /// </summary>
    public abstract class TextAnimationLogic : IDisposable
    {
        private readonly string _kind;

        protected TextAnimationLogic(string kind)
        {
            _kind = kind;
        }

        private static List<AddTrackContent> Tracks => TrackUtil.Timeline.Tracks ?? (TrackUtil.Timeline.Tracks = new List<AddTrackContent>());

        /// <summary>Every text and animation clip, on whatever track.</summary>
        public static IEnumerable<AddClipContent> AllClips => Tracks.Where(t => t.Segments != null).SelectMany(t => t.Segments);

        private static List<AddClipContent> Segments(string trackId)
        {
            AddTrackContent track = Tracks.Find(t => TrackUtil.GetTextTrackID(t.Level) == trackId)
                ?? throw new InvalidOperationException("No track " + trackId + " on the timeline.");
            return track.Segments ?? (track.Segments = new List<AddClipContent>());
        }

        /// <summary>A new clip of the material on the track of the level (the last track for a level below 1).</summary>
        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(MaterialModel material, int startTime, int duration, int trackLevel) =>
            AddClipByMaterial(new AddClipContent { RawModel = material, Resource = material.SourceFileAddress }, startTime, duration, trackLevel);

        /// <summary>A copy of the source clip (material, look, size) placed anew.</summary>
        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(AddClipContent source, int startTime, int duration, int trackLevel)
        {
            var clip = new AddClipContent
            {
                ID = Guid.NewGuid().ToString("N"),
                TrackID = TrackUtil.GetTextTrackID(trackLevel > 0 ? trackLevel : Tracks.Select(t => t.Level).DefaultIfEmpty(1).Max()),
                BeginTime = startTime,
                EndTime = startTime + TimeConverter.GetOut(duration),
                Type = source.Type,
                MltService = source.MltService,
                Resource = source.Resource,
                RawModel = source.RawModel,
                AttributeInfo = source.AttributeInfo,
                Resize = source.Resize,
            };
            return Tuple.Create(clip, AddClip(clip));
        }

        public CommandModel AddClip(AddClipContent clip)
        {
            List<AddClipContent> segments = Segments(clip.TrackID);
            if (!segments.Contains(clip))
                segments.Add(clip);
            return Command("ADD", clip);
        }

        public CommandModel DeleteClip(AddClipContent clip)
        {
            foreach (AddTrackContent track in Tracks)
                track.Segments?.RemoveAll(c => c.ID == clip.ID);
            return Command("DELETE", clip);
        }

        /// <summary>Sends the clip's current times again; a given track id puts it on that track.</summary>
        public CommandModel AlterClip(AddClipContent clip, string srcTrackId = null)
        {
            if (!string.IsNullOrEmpty(srcTrackId) && srcTrackId != clip.TrackID)
            {
                Segments(srcTrackId);
                DeleteClip(clip);
                clip.TrackID = srcTrackId;
                AddClip(clip);
            }
            return Command("ALTER", clip);
        }

        public CommandModel AlterTrack(AddClipContent clip, int trackLevel) => AlterClip(clip, TrackUtil.GetTextTrackID(trackLevel));

        public CommandModel MoveClip(AddClipContent clip, int destTime, string destTrackId)
        {
            int length = clip.EndTime - clip.BeginTime;
            clip.BeginTime = destTime;
            clip.EndTime = destTime + length;
            return AlterClip(clip, destTrackId);
        }

        /// <summary>Alignment 0 moves the left edge by the change, 1 the right edge.</summary>
        public CommandModel TrimClip(AddClipContent clip, int alignment, int changed)
        {
            if (alignment == 0)
                clip.BeginTime += changed;
            else
                clip.EndTime += changed;
            return AlterClip(clip);
        }

        public bool Exists(AddClipContent clip) => clip != null && AllClips.Any(c => c.ID == clip.ID);

        protected CommandModel Command(string action, AddClipContent clip)
        {
            clip.BlankLength = clip.BeginTime.ToString();
            clip.In = "0";
            clip.Out = (clip.EndTime - clip.BeginTime).ToString();
            clip.Duration = clip.EndTime - clip.BeginTime + 1;
            var model = new CommandModel();
            model.Commands.Add(new CommandItem
            {
                Command = $"CM_{_kind}_{action}",
                Content = new { clip.ID, clip.TrackID, Begin = clip.BeginTime, End = clip.EndTime, clip.In, clip.Out, clip.Resource, clip.AttributeInfo, clip.Resize }
            });
            return model;
        }

        /// <summary>
        /// Clamps a trim (deltas of the left and right edge) so that the clip stays within 0..maxTime,
        /// does not run into its neighbours on the track and keeps at least the minimum length.
        /// </summary>
        public static bool CanTrim(AddClipContent clip, int leftChange, int rightChange, int maxTime, out int newLeftChange, out int newRightChange)
        {
            newLeftChange = newRightChange = 0;
            if (clip == null)
                return false;
            var others = AllClips.Where(c => c.TrackID == clip.TrackID && c.ID != clip.ID).ToList();
            int low = others.Where(c => c.EndTime < clip.BeginTime).Select(c => c.EndTime + 1).DefaultIfEmpty(0).Max();
            int high = others.Where(c => c.BeginTime > clip.EndTime).Select(c => c.BeginTime - 1).DefaultIfEmpty(maxTime - 1).Min();
            int length = clip.EndTime - clip.BeginTime + 1, min = TimeConverter.GetMinFPS();
            newLeftChange = Math.Min(Math.Max(leftChange, low - clip.BeginTime), length - min);
            newRightChange = Math.Max(Math.Min(rightChange, Math.Max(high - clip.EndTime, 0)), min - length);
            return true;
        }

        /// <summary>The clips of the destination track that a clip moved to destTime covers (see FindCovered).</summary>
        public static List<TextAnimationEntity> FindTrimAndDeleteByMove(AddClipContent clip, int destTime, string destTrackId) =>
            FindCovered(destTime, destTime + clip.EndTime - clip.BeginTime, destTrackId, clip.ID);

        /// <summary>
        /// The clips of the track (but the excepted one) that the range begin..end covers: a covered clip
        /// is deleted, a partly covered one trimmed (BeginTime/EndTime give its new range).
        /// </summary>
        public static List<TextAnimationEntity> FindCovered(int begin, int end, string trackId, string exceptId = null) =>
            AllClips.Where(c => c.TrackID == trackId && c.ID != exceptId && c.BeginTime <= end && c.EndTime >= begin).ToList()
                .Select(c => c.BeginTime < begin ? Change(c, c.BeginTime, begin - 1, TextAnimationAction.Trim) : Change(c, end + 1, c.EndTime, TextAnimationAction.Trim))
                .ToList();

        /// <summary>What a timeline shortened to maxTime does to the text and animation clips: those past it are trimmed or deleted.</summary>
        public static List<TextAnimationEntity> FitInto(int maxTime) =>
            AllClips.Where(c => c.EndTime >= maxTime).Select(c => Change(c, c.BeginTime, maxTime - 1, TextAnimationAction.Update)).ToList();

        private static TextAnimationEntity Change(AddClipContent clip, int begin, int end, TextAnimationAction trim) => new TextAnimationEntity
        {
            Action = end - begin + 1 < TimeConverter.GetMinFPS() ? TextAnimationAction.Delete : trim,
            ClipContent = clip,
            BeginTime = begin,
            EndTime = end
        };

        public void Dispose()
        {
        }
    }
}
