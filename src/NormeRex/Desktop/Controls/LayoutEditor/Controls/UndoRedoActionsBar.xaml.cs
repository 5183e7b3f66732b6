/*
 * Code-behind of a Syncfusion ribbon bar; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Tools;
using Syncfusion.Windows.Tools.Controls;


namespace NormeRex.Desktop.Controls.LayoutEditor.Controls
{
    public partial class UndoRedoActionsBar : RibbonBar
    {
        public UndoRedoActionsBar()
        {
            InitializeComponent();
        }
    }
}
