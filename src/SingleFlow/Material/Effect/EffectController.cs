using System;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Material.Animation;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.SingleFlow.Material.Effect
{
    /// <summary>
    /// Filter panel: loads, categorises and searches like the animation panel.
    /// </summary>
    internal class EffectController : AnimationController
    {
        public EffectController(Action<MaterialEventEntity> materialEvent) : base(materialEvent)
        {
            ResourceType = ResourceTypes.Filter;
            CategoryType = MaterialCategoryType.Filter;
        }
    }
}
