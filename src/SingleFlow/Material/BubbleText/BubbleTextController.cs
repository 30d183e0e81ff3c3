using System;
using SelneTro.Bridge.Models;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.SingleFlow.Material.BubbleText
{
    internal class BubbleTextController : MaterialController
    {
        private readonly Action<MaterialEventEntity> _materialEvent;

        public BubbleTextController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            ResourceType = ResourceTypes.BubbleText;
            CategoryType = MaterialCategoryType.BubbleText;
        }
    }
}
