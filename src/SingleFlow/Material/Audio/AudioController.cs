using System;
using SelneTro.Bridge.Models;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.SingleFlow.Material.Audio
{
    internal class AudioController : MaterialController
    {
        private readonly Action<MaterialEventEntity> _materialEvent;

        public AudioController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            ResourceType = ResourceTypes.Music;
            CategoryType = MaterialCategoryType.Music;
        }
    }
}
