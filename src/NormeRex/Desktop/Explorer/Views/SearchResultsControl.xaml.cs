/*
 * Code-behind for a search results view that only loads its markup.
 */
using System.Windows.Controls;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class SearchResultsControl : UserControl
    {
        public SearchResultsControl()
        {
            this.InitializeComponent();
        }
    }
}
