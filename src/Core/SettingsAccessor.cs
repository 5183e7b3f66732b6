using System.Configuration;
using NormeRex.Desktop.LayoutEditor.Control.Properties;

namespace Core
{
    /// <summary>
    /// Casts the synchronized settings wrapper back to the layout editor's settings class.
    /// </summary>
    internal static class SettingsAccessor
    {
        internal static Settings AsSettings(SettingsBase value)
        {
            return (Settings)value;
        }
    }
}
