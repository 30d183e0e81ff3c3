using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;

namespace SelneTro.Bridge.SingleFlow.Material
{
    internal class OnlineMaterialTypeController
    {
        /// <summary>
        /// The resource types that have online materials (List&lt;ResourceTypes&gt;).
        /// </summary>
        public object LoadOnlineMaterialType()
        {
            return Host.Current?.GetService<IElementsService>()?.LoadOnlineMaterialTypes();
        }
    }
}
