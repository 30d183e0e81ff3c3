/*
 * The kinds of serializer the factory can be asked for; one kind is defined.
 */
namespace SelneTro.Common.Model
{
    public enum SerializerProviderType
    {
        XmlSplitFileSerilizer
    }
}
