/*
 * Holds the service collection passed to its constructor in a read-only field and exposes nothing
 * else.
 */
using SelneTro.DependencyInjection;

namespace SelneTro.DataCache
{
    public class CacheFactory
    {
        private readonly IServiceCollection _services;

        public CacheFactory(IServiceCollection services)
        {
            _services = services;
        }
    }
}
