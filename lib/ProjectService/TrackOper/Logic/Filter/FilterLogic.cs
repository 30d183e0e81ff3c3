/*
 * Adds a filter built from a material to a clip's EffectIds, or removes every filter of one
 * material type. Either way it changes the clip's list in place and returns the engine command,
 * built by ClipHelper.Command, that makes the same change.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;

namespace SelneTro.ProjectService.TrackOper.Logic.Filter
{
    /// <summary>Filters (effect, motion and the like) on a media clip, one per material type.</summary>
    public class FilterLogic : IDisposable
    {
        public Tuple<AddFilterContent, CommandModel> AddByMaterial(AddClipContent clip, MaterialModel material)
        {
            var filter = new AddFilterContent { Title = material.DisplayName ?? material.FileName, FilterType = material._Type.ToString(), RawModel = material };
            clip.EffectIds.Add(filter);
            return Tuple.Create(filter, ClipHelper.Command("CM_CLIP_FILTER_ADD", new { clip.ID, filter.FilterType, Material = material.ID }));
        }

        public CommandModel DeleteEffect(AddClipContent clip, MaterialType type)
        {
            // A filter whose RawModel is null never matches the type, so it survives any delete.
            clip.EffectIds.RemoveAll(t => t.RawModel?._Type == type);
            return ClipHelper.Command("CM_CLIP_FILTER_DELETE", new { clip.ID, FilterType = type.ToString() });
        }

        public void Dispose() { }
    }
}
