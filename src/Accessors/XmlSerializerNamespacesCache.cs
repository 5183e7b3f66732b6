namespace Accessors
{
    /// <summary>
    /// Shared slot for the namespaces the model serializer writes; while it is unset (null) the
    /// serializer writes its default namespace declarations.
    /// </summary>
    internal sealed class XmlSerializerNamespacesCache
    {
        internal static System.Xml.Serialization.XmlSerializerNamespaces CachedNamespaces;
    }
}
