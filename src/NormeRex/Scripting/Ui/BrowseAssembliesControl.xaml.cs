/*
 * Code-behind for the assembly browser view; its only job is to load the components defined in its
 * XAML.
 */
using System.Windows.Controls;

namespace NormeRex.Scripting.Ui
{
    /// <summary>
    ///     Interaction logic for BrowseAssembliesControl.xaml
    /// </summary>
    public partial class BrowseAssembliesControl : UserControl
    {
        public BrowseAssembliesControl()
        {
            InitializeComponent();
        }
    }
}
