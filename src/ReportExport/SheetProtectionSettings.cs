/*
 * Groups the sheet protection choice with its specified flag and its password.
 */
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class SheetProtectionSettings
    {
        internal bool ProtectSpecified { get; set; }
        internal Protect Protect { get; set; }
        internal string ProtectionPassword { get; set; }
    }
}
