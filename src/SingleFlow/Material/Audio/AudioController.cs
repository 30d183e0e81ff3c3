using System;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Material.Animation;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.SingleFlow.Material.Audio
{
    /// <summary>
    /// Music panel: loads, categorises and searches like the animation panel.
    /// </summary>
    internal class AudioController : AnimationController
    {
        public AudioController(Action<MaterialEventEntity> materialEvent) : base(materialEvent)
        {
            ResourceType = ResourceTypes.Music;
            CategoryType = MaterialCategoryType.Music;
        }
    }
}
