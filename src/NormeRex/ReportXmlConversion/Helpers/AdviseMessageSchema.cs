/*
 * Pairs an icon string with a background colour as a plain settable data holder.
 */
using System.Drawing;

namespace NormeRex.ReportXmlConversion.Helpers
{
    public class AdviseMessageSchema
    {
        public string Icon { get; set; }
        public Color Background { get; set; }
    }
}
