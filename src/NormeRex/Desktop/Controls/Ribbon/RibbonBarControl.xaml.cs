/*
 * Code-behind for a Syncfusion ribbon bar whose content comes from its XAML.
 */
using Syncfusion.Windows.Tools.Controls;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls.Ribbon
{
    public partial class RibbonBarControl : RibbonBar
    {
        public RibbonBarControl()
        {
            InitializeComponent();
        }
    }
}
