using System;
using SelneTro.Bridge.Models;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.SingleFlow.Material.Effect
{
    internal class EffectController : MaterialController
    {
        private readonly Action<MaterialEventEntity> _materialEvent;

        public EffectController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            ResourceType = ResourceTypes.Filter;
            CategoryType = MaterialCategoryType.Filter;
        }
    }
}
