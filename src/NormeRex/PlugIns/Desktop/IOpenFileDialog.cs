/*
 * Open-file dialog options set before calling ShowDialog, which returns a bool. FileName is both
 * settable and readable.
 */
using System.Windows;

namespace NormeRex.PlugIns.Desktop
{
    public interface IOpenFileDialog
    {
        string Title { get; set; }

        string Filter { get; set; }

        bool Multiselect { get; set; }

        string InitialDirectory { get; set; }

        Window Owner { get; set; }

        string FileName { get; set; }

        bool ShowDialog();
    }
}
