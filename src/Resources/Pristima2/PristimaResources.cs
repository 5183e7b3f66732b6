using NormeRex.Data;

namespace Resources.Pristima2
{
    /// <summary>
    /// The export method's resources. Its settings document is its own settings with their defaults, in the form
    /// ApplySettings reads back. The binding document that the host saves beside the settings is not in the
    /// repository and stands nowhere (README): none is given.
    /// </summary>
    internal static class PristimaResources
    {
        internal static string PristimaConfigXml => ModelSerializer.SerializeToString(new NormeRex.Data.Xml.Pristima());

        internal static string PristimaBindingXml => null;
    }
}
