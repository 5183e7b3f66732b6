using System.Windows;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.RackLayoutEditor.Control;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.LayoutDialog
{
    /// <summary>
    /// The window of the <see cref="LayoutEditorDialog"/> for racks: the rack layout editor
    /// (RackLayoutEditor.Control.RackLayoutEditor) on the layout to edit, closed when the editor saves (its save checks
    /// the layout first) or by the user (cancel).
    /// </summary>
    internal class RackLayoutEditorWindow : MonitoredWindow
    {
        private readonly RackLayoutEditor.Control.RackLayoutEditor editor;
        private UserLayoutType savedLayout;

        private RackLayoutEditorWindow(IDependencyContainer container, UserLayoutType layoutToEdit)
        {
            Container = container;
            Title = "Rack Layout Editor";
            Width = 900;
            Height = 650;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            editor = new RackLayoutEditor.Control.RackLayoutEditor(new RackLayoutEditorSession(layoutToEdit));
            editor.LayoutSaved += OnLayoutSaved;
            Content = editor;
        }

        /// <summary>
        /// Shows the editor until it is closed; the saved layout, or null when it was closed without saving.
        /// </summary>
        internal static UserLayoutType ShowEditor(IDependencyContainer container, UserLayoutType layoutToEdit)
        {
            var window = new RackLayoutEditorWindow(container, layoutToEdit);
            try
            {
                window.ShowDialog();
                return window.savedLayout;
            }
            finally
            {
                window.editor.LayoutSaved -= window.OnLayoutSaved;
            }
        }

        private void OnLayoutSaved(UserLayoutType layout)
        {
            savedLayout = layout;
            DialogResult = true;
        }
    }
}
