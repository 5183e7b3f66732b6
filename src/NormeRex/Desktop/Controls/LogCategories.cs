using System;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// The second argument of the SAAM host's log entries. The log (<see cref="NormeRex.PlugIns.Logging.ILog"/>)
    /// takes an exception there, not a category: these entries carry none.
    /// </summary>
    internal static class LogCategories
    {
        public static readonly Exception Saam = null;
    }
}
