/*
 * Code-behind for a user control that adds no behaviour of its own; constructing it only loads the
 * layout defined in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using FillSettingsEditorHost;
using NormeRex.Desktop.Controls.LayoutEditor.Observer;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl;


namespace NormeRex.Desktop.Controls.LayoutEditor.Controls
{
    public partial class FillSettingsEditorControl : UserControl
    {
        /// <summary>
        /// Its contents and bindings are defined in XAML.
        /// </summary>
        public FillSettingsEditorControl()
        {
            // Builds the named elements from the markup, so any code added to this constructor
            // must come after this call to use them.
            InitializeComponent();
        }
    }
}
