using System;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Material.Animation;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.SingleFlow.Material.BubbleText
{
    /// <summary>
    /// Bubble-text panel: loads, categorises and searches like the animation panel.
    /// </summary>
    internal class BubbleTextController : AnimationController
    {
        public BubbleTextController(Action<MaterialEventEntity> materialEvent) : base(materialEvent)
        {
            ResourceType = ResourceTypes.BubbleText;
            CategoryType = MaterialCategoryType.BubbleText;
        }
    }
}
