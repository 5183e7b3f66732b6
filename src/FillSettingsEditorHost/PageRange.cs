/*
 * Mutable holder of three integer page values, Start, End and Latest, with no ordering checks.
 */
namespace FillSettingsEditorHost
{
    internal class PageRange
    {
        public int Start { get; set; }

        public int End { get; set; }

        public int Latest { get; set; }
    }
}
