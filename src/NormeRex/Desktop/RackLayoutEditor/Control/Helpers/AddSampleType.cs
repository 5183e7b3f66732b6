/*
 * Positions for adding samples (before the selection, after it, or appended), each with a
 * Description attribute for display.
 */
using System.ComponentModel;

namespace NormeRex.Desktop.RackLayoutEditor.Control.Helpers
{
    internal enum AddSampleType : int
    {
        [Description("Before Selection")]BeforeSelection,
        [Description("After Selection")] AfterSelection,
        [Description("Append")] Append
    }
}
