using NormeRex.Data.Xml;

namespace BuildInfo
{
    internal sealed class MultiplexSettingsCast
    {
        /// <summary>The curve fit settings item as multiplex settings, or null when it is another kind.</summary>
        internal static MultiplexSettings AsMultiplexSettings(object value) => value as MultiplexSettings;
    }
}
