/*
 * Keeps the list of video transitions in the current timeline and turns each change into a command
 * for the engine. Every add, delete, replace and edit changes the shared list through the static
 * Transitions property, then builds one command whose payload comes from Describe. Checks and
 * lookups open a fresh MediaLogic to find the neighbouring clips by index or id.
 * UpdateAllVideoTransition must run after clips change, because it drops transitions whose clips
 * are no longer neighbours and shortens overlaps that no longer fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.ProjectService.TrackOper.Logic.Transition
{
    /// <summary>The track a transition sits on.</summary>
    public enum TransitionCategory
    {
        Video
    }

    /// <summary>Transitions between neighbouring media clips of the simple track. A transition of Duration seconds overlaps
    /// In frames of the tail of clip A and Out frames of the head of clip B (half each, at 25 frames a second).</summary>
    public class TransitionLogic : IDisposable
    {
        /// <summary>
        /// Converts seconds into frames in Frames and, through In/Out, into the overlap split
        /// between the two clips.
        /// </summary>
        private const int FramesPerSecond = 25;
        /// <summary>
        /// Read again on every access, so it follows whichever project's timeline TrackUtil returns
        /// at that moment.
        /// </summary>
        private static IList<AddTransitionContent> Transitions => TrackUtil.Timeline._transitions;

        public Tuple<AddTransitionContent, CommandModel> AddTransition(MaterialModel material, double duration, TransitionType type, int index)
        {
            // A new id is made for each call; the N format gives 32 hex digits with no dashes.
            AddTransitionContent transition = CreateTransitionOfProperty(material, duration, type, index, Guid.NewGuid().ToString("N"));
            // A null result means the checks in CanApplyTransionType failed, and the list is left
            // unchanged.
            return transition == null ? null : Tuple.Create(transition, AddTransition(transition));
        }

        public CommandModel AddTransition(AddTransitionContent transition)
        {
            Transitions.Add(transition);
            // The caller receives the command, and the list change takes effect at once.
            return ClipHelper.Command("CM_TRANSITION_ADD", Describe(transition));
        }

        public CommandModel DeleteTransition(AddTransitionContent transition)
        {
            Transitions.Remove(transition);
            // Only the id is sent, because the engine needs nothing else to remove the transition.
            return ClipHelper.Command("CM_TRANSITION_DELETE", new { transition.ID });
        }

        public CommandModel ReplaceTransition(AddTransitionContent transition, MaterialModel material)
        {
            // Swaps only the material; clips, indexes and overlap stay as they were.
            transition.RawModel = material;
            return ClipHelper.Command("CM_TRANSITION_UPDATE", Describe(transition));
        }

        public CommandModel EditProperty(AddTransitionContent src, AddTransitionContent dest)
        {
            // The four timing and type fields are copied over, while ID, clip ids, indexes and
            // RawModel of src are kept.
            src.Duration = dest.Duration;
            src.TransitionType = dest.TransitionType;
            src.In = dest.In;
            src.Out = dest.Out;
            return ClipHelper.Command("CM_TRANSITION_UPDATE", Describe(src));
        }

        /// <summary>The transition the material makes between the clips at index and index + 1, or null when it does not fit.</summary>
        public AddTransitionContent CreateTransitionOfProperty(MaterialModel material, double duration, TransitionType type, int index, string id)
        {
            // This check also guarantees that a and b below are not null.
            if (!CanApplyTransionType(material, duration, type, index))
                return null;
            using (var media = new MediaLogic())
            {
                AddClipContent a = media.FindByIndex(index), b = media.FindByIndex(index + 1);
                // For example, 1.0 s gives 25 frames, so In is 12 and Out is 13 (integer halving
                // puts the odd frame on Out); 1.5 s gives 37.5, which rounds away from zero to 38,
                // so In and Out are 19 each.
                int frames = Frames(duration);
                return new AddTransitionContent
                {
                    ID = id, ClipAID = a.ID, ClipBID = b.ID, Index_A = a.Index, Index_B = b.Index,
                    In = (frames / 2).ToString(), Out = (frames - frames / 2).ToString(),
                    Duration = duration, TransitionType = type, TrackType = TransitionCategory.Video, RawModel = material
                };
            }
        }

        public string CreateThumbImage(MaterialModel material) => material?.ThumImagePath;

        /// <summary>Both neighbours exist and each is at least as long as the transition.</summary>
        public bool CanApplyTransionType(MaterialModel material, double duration, TransitionType type, int index)
        {
            int frames = Frames(duration);
            using (var media = new MediaLogic())
            {
                AddClipContent a = media.FindByIndex(index), b = media.FindByIndex(index + 1);
                // Clip durations are compared directly with the frame count, so a transition of 25
                // frames needs clips at least 25 long.
                return material != null && frames > 0 && a != null && b != null && a.Duration >= frames && b.Duration >= frames;
            }
        }

        /// <summary>A transition moves to another pair of neighbours that has none yet and is long enough for it.</summary>
        public bool CanMoveTransition(AddTransitionContent transition, int toIndex) =>
            toIndex != transition.Index_A && FindTransitionByMediaIndex(toIndex) == null
            && CanApplyTransionType(transition.RawModel, transition.Duration, transition.TransitionType, toIndex);

        /// <summary>
        /// A match needs both the same clip A and the same material id.
        /// </summary>
        public bool TransitionsExist(MaterialModel material, string clipAId) =>
            Transitions.Any(t => t.ClipAID == clipAId && t.RawModel?.ID == material.ID);

        /// <summary>An empty id matches any clip: ("", B) is the transition into B, (A, "") the one out of A.</summary>
        public AddTransitionContent FindTransition(string clipAId, string clipBId)
        {
            // Without this guard, two empty ids would match the first transition in the list.
            if (string.IsNullOrEmpty(clipAId) && string.IsNullOrEmpty(clipBId))
                return null;
            return Transitions.FirstOrDefault(t => (string.IsNullOrEmpty(clipAId) || t.ClipAID == clipAId) && (string.IsNullOrEmpty(clipBId) || t.ClipBID == clipBId));
        }

        public Tuple<AddClipContent, AddClipContent> FindTransitionABClip(AddTransitionContent transition)
        {
            using (var media = new MediaLogic())
            {
                return Tuple.Create(media.FindByClipID(transition.ClipAID), media.FindByClipID(transition.ClipBID));
            }
        }

        /// <summary>
        /// Only the A side is compared, so an index finds the transition that starts after that
        /// clip.
        /// </summary>
        public AddTransitionContent FindTransitionByMediaIndex(int index) => Transitions.FirstOrDefault(t => t.Index_A == index);
        public List<AddTransitionContent> GetAllTransition() => Transitions.ToList();

        public CommandModel SetAspectRatio(AspectRatioModel ratio)
        {
            var model = new CommandModel();
            // One update is made for each transition and combined into a single model; no
            // transitions give an empty model.
            foreach (AddTransitionContent t in Transitions)
                model.Combine(ClipHelper.Command("CM_TRANSITION_UPDATE", Describe(t)));
            return model;
        }

        /// <summary>After clips changed: a transition is kept only between clips that are still neighbours, with its
        /// indexes renewed and its overlap no longer than either clip.</summary>
        public CommandModel UpdateAllVideoTransition()
        {
            var model = new CommandModel();
            using (var media = new MediaLogic())
            {
                // The loop walks a copy so that DeleteTransition can remove items from the live
                // list during the loop.
                foreach (AddTransitionContent t in Transitions.ToList())
                {
                    AddClipContent a = media.FindByClipID(t.ClipAID), b = media.FindByClipID(t.ClipBID);
                    // The transition is dropped when either clip is gone or is a placeholder, or
                    // when B no longer directly follows A.
                    if (a == null || b == null || a.PlaceholderMedia || b.PlaceholderMedia || b.Index != a.Index + 1)
                    {
                        model.Combine(DeleteTransition(t));
                        continue;
                    }
                    // For example, 2.0 s gives 50 frames, but clips of 30 and 80 frames cap it at
                    // 30, so In and Out become 15 each; Duration itself is not changed.
                    int frames = Math.Min(Frames(t.Duration), Math.Min(a.Duration, b.Duration));
                    t.Index_A = a.Index;
                    t.Index_B = b.Index;
                    t.In = (frames / 2).ToString();
                    t.Out = (frames - frames / 2).ToString();
                    model.Combine(ClipHelper.Command("CM_TRANSITION_UPDATE", Describe(t)));
                }
            }
            return model;
        }

        /// <summary>
        /// Holds nothing to release; it lets callers use the same using pattern as MediaLogic.
        /// </summary>
        public void Dispose() { }

        public static int Frames(double duration) => (int)Math.Round(duration * FramesPerSecond, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Material is null when the transition has no RawModel.
        /// </summary>
        private static object Describe(AddTransitionContent t) => new { t.ID, t.ClipAID, t.ClipBID, t.Index_A, t.Index_B, t.In, t.Out, Type = t.TransitionType.ToString(), Material = t.RawModel?.ID };
    }
}
