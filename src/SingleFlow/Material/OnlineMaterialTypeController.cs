using System;

namespace SelneTro.Bridge.SingleFlow.Material
{
    internal class OnlineMaterialTypeController
    {
        public object LoadOnlineMaterialType()
        {
            throw new NotImplementedException();
        }
    }
}
