/*
 * Code-behind for a preview control that points its Browser at the URI of each
 * BrowserPreviewViewModel set as its data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class BrowserPreviewControl : UserControl
    {
        public BrowserPreviewControl()
        {
            InitializeComponent();
        }

        private void BrowserPreviewControl_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ignores data contexts of other types, leaving the previous page shown.
            if (e.NewValue as NormeRex.Desktop.Explorer.ViewModels.BrowserPreviewViewModel != null)
            {
                // The URI is read only when the data context changes, so later changes to it on
                // the same view model do not reach Browser.
                this.Browser.Source = ((NormeRex.Desktop.Explorer.ViewModels.BrowserPreviewViewModel)e.NewValue).URI;
            }
        }
    }
}
