/*
 * Names a routed controller class or handler method; Order sorts controllers only.
 */
using System;

namespace SelneTro.Bridge.FlowController
{
    internal class RouteAttribute : Attribute
    {
        public string Name { get; set; }
        public int Order { get; set; } = 1;
    }
}
