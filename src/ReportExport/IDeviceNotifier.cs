/*
 * Declares a four-level log scale and three holder classes, each exposing one settable static
 * field.
 */
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
    internal sealed class AssemblyHolder
    {
        /// <summary>
        /// Stays null until assigned; every reader shares one value.
        /// </summary>
        internal static System.Reflection.Assembly ExecutingAssembly;
    }
    internal sealed class ReportFooterHolder
    {
        internal static ReportFooter Footer;
    }
    internal sealed class StringHolder
    {
        internal static string Value;
    }
}
