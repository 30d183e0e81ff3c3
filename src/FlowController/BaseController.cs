/*
 * Base for routed controllers, resolving siblings by route name through Entry.
 */
namespace SelneTro.Bridge.FlowController
{
    class BaseController
    {
        protected BaseController GetController(string name)
        {
            return Entry.Instance.GetController(name);
        }
    }
}
