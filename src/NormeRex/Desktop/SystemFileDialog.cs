/*
 * Wraps the WPF open-file dialog behind the plug-in interface: settings held on a
 * WinOpenFileDialog are copied into a fresh system dialog on each ShowDialog call, and the chosen
 * file name is copied back.
 */
using System.Windows;
using NormeRex.PlugIns.Desktop;
using FolderSelectionDialog;

namespace NormeRex.Desktop
{
    public class SystemFileDialog : ISystemFileDialog
    {
        public IOpenFileDialog OpenFile()
        {
            // Each call returns a new wrapper, so callers never share settings.
            return new WinOpenFileDialog();
        }
    }
}

namespace FolderSelectionDialog
{
    internal class WinOpenFileDialog : IOpenFileDialog
    {
        public string Title { get; set; }
        public string Filter { get; set; }
        public bool Multiselect { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }
        public Window Owner { get; set; }

        public bool ShowDialog()
        {
            var dialog = CreateDialog();
            // A null dialog result becomes false.
            var result = dialog.ShowDialog(Owner).GetValueOrDefault();

            // Copied back whatever the result, so the next ShowDialog starts from this name.
            FileName = dialog.FileName;

            return result;
        }

        private Microsoft.Win32.OpenFileDialog CreateDialog()
        {
            return new Microsoft.Win32.OpenFileDialog {
                Title = Title,
                Filter = Filter,
                Multiselect = Multiselect,
                InitialDirectory = InitialDirectory,
                FileName = FileName
            };
        }
    }
}
