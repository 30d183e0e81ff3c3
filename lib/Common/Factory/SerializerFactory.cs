/*
 * Declares a serializer contract that reads a T from a file path, and a static factory that takes
 * a provider type and a logger.
 */
using System;
using SelneTro.Common.Model;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Common.Factory
{
    public interface ISerializer
    {
        T DeSerialize<T>(string path);
    }

    public static class SerializerFactory
    {
        public static ISerializer GetSerilizer(SerializerProviderType type, ILog logger) => throw new NotImplementedException();
    }
}
