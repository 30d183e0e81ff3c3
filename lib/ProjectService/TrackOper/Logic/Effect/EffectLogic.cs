/*
 * Adds visual filters to a media clip's EffectIds list or removes them, and returns the engine
 * command that names the clip and the material IDs. The overloads that take materials build or
 * select filter objects and pass them to the overloads that take filters. They return those
 * objects with the command, and the filter overloads accept them back to reverse the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;

namespace SelneTro.ProjectService.TrackOper.Logic.Effect
{
    /// <summary>Visual effects (VisualFilter materials) on a media clip; a clip holds any number of them.</summary>
    public class EffectLogic : IDisposable
    {
        public Tuple<CommandModel, List<AddFilterContent>> AddVisualEffects(AddClipContent clip, MaterialModel[] effects)
        {
            // Null materials and those marked NoneEffect give no filter. The title falls back to
            // the file name.
            List<AddFilterContent> filters = effects.Where(m => m != null && !m.NoneEffect)
                .Select(m => new AddFilterContent { Title = m.DisplayName ?? m.FileName, FilterType = MaterialType.VisualFilter.ToString(), RawModel = m }).ToList();
            return Tuple.Create(AddVisualEffects(clip, filters.ToArray()), filters);
        }

        public CommandModel AddVisualEffects(AddClipContent clip, AddFilterContent[] filters)
        {
            // Duplicates are not checked, so adding the same material twice leaves two entries.
            clip.EffectIds.AddRange(filters);
            // A filter without RawModel contributes a null ID.
            return ClipHelper.Command("CM_CLIP_EFFECT_ADD", new { clip.ID, Materials = filters.Select(f => f.RawModel?.ID).ToList() });
        }

        public Tuple<CommandModel, List<AddFilterContent>> DeleteEffects(AddClipContent clip, List<MaterialModel> effects)
        {
            // Matches by material ID among visual entries only, so the clip's other entries stay.
            List<AddFilterContent> filters = clip.EffectIds.Where(f => IsVisual(f) && effects.Any(m => m.ID == f.RawModel.ID)).ToList();
            return Tuple.Create(DeleteEffects(clip, filters.ToArray()), filters);
        }

        public CommandModel DeleteEffects(AddClipContent clip, AddFilterContent[] filters)
        {
            // Compares by AddFilterContent's equality, so the filters should be objects taken from
            // this clip's list.
            clip.EffectIds.RemoveAll(filters.Contains);
            return ClipHelper.Command("CM_CLIP_EFFECT_DELETE", new { clip.ID, Materials = filters.Select(f => f.RawModel?.ID).ToList() });
        }

        public Tuple<CommandModel, List<AddFilterContent>> DeleteVideoEffects(AddClipContent clip)
        {
            List<AddFilterContent> filters = clip.EffectIds.Where(IsVisual).ToList();
            return Tuple.Create(DeleteEffects(clip, filters.ToArray()), filters);
        }

        public void Dispose() { }

        /// <summary>
        /// A filter with no RawModel counts as not visual.
        /// </summary>
        private static bool IsVisual(AddFilterContent f) => f.RawModel?._Type == MaterialType.VisualFilter || f.RawModel?._Type == MaterialType.VisualEffect;
    }
}
