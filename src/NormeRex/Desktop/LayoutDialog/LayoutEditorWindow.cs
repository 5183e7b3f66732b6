using System.Windows;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Controls.LayoutEditor;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.LayoutDialog
{
    /// <summary>
    /// The window of the <see cref="LayoutEditorDialog"/>: the layout editor on the editor's container, closed when
    /// the editor saves (its save button checks the layout first) or by the user (cancel).
    /// </summary>
    internal class LayoutEditorWindow : MonitoredWindow
    {
        private readonly Controls.LayoutEditor.LayoutEditor editor;
        private readonly LayoutEditorViewModel viewModel;
        private Data.Layout.LayoutDetails.Layout savedLayout;

        private LayoutEditorWindow(IDependencyContainer editorContainer)
        {
            Container = editorContainer;
            Title = "Layout Editor";
            Width = 1100;
            Height = 750;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            viewModel = new LayoutEditorViewModel(editorContainer);
            viewModel.LayoutSaved += OnLayoutSaved;
            editor = new Controls.LayoutEditor.LayoutEditor { Container = editorContainer, DataContext = viewModel };
            Content = editor;
        }

        /// <summary>
        /// Shows the editor until it is closed; the saved layout, or null when it was closed without saving.
        /// </summary>
        internal static Data.Layout.LayoutDetails.Layout ShowEditor(IDependencyContainer editorContainer)
        {
            var window = new LayoutEditorWindow(editorContainer);
            try
            {
                window.ShowDialog();
                return window.savedLayout;
            }
            finally
            {
                window.viewModel.LayoutSaved -= window.OnLayoutSaved;
                // Disposes the view model too, and with it the editor's container.
                window.editor.Dispose();
            }
        }

        private void OnLayoutSaved(Data.Layout.LayoutDetails.Layout layout)
        {
            savedLayout = layout;
            DialogResult = true;
        }
    }
}
