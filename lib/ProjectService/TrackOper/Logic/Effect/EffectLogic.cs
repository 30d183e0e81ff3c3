using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.TrackOper.Logic.Effect
{
    /// <summary>Visual effects on a media clip.</summary>
    public class EffectLogic : IDisposable
    {
        public Tuple<CommandModel, List<AddFilterContent>> AddVisualEffects(AddClipContent clip, MaterialModel[] effects) => throw new NotImplementedException();
        public CommandModel AddVisualEffects(AddClipContent clip, AddFilterContent[] filters) => throw new NotImplementedException();
        public Tuple<CommandModel, List<AddFilterContent>> DeleteEffects(AddClipContent clip, List<MaterialModel> effects) => throw new NotImplementedException();
        public CommandModel DeleteEffects(AddClipContent clip, AddFilterContent[] filters) => throw new NotImplementedException();
        public Tuple<CommandModel, List<AddFilterContent>> DeleteVideoEffects(AddClipContent clip) => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}
