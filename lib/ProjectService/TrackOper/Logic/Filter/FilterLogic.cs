using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.TrackOper.Logic.Filter
{
    /// <summary>Filters (motion and the like) on a media clip.</summary>
    public class FilterLogic : IDisposable
    {
        public Tuple<AddFilterContent, CommandModel> AddByMaterial(AddClipContent clip, MaterialModel material) => throw new NotImplementedException();
        public CommandModel DeleteEffect(AddClipContent clip, MaterialType type) => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}
