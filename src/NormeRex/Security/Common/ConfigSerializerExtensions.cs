namespace NormeRex.Security.Common
{
    /// <summary>
    /// The XML text of a security configuration object, as ConfigSerializer writes it (the XML authentication logs the
    /// users file it reads and saves with it).
    /// </summary>
    public static class ConfigSerializerExtensions
    {
        public static string Stringify<T>(this T dataObject)
        {
            return ConfigSerializer.SerializeToString(dataObject);
        }
    }
}
