// Stand-in for Syncfusion's TabControlExt (Syncfusion.Tools.Wpf, not served): a plain WPF tab control; it renders
// nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public partial class TabControlExt : TabControl
    {
        private bool reverting;

        /// <summary>
        /// Raised when the user changes the tab, while the tab left is still selected; a handler may cancel the change
        /// (the tab left stays selected).
        /// </summary>
        public event PreviewSelectedItemChangedEventHandler PreviewSelectedItemChangedEvent;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!this.reverting && this.PreviewSelectedItemChangedEvent != null && e.RemovedItems.Count == 1 && e.AddedItems.Count == 1)
            {
                // WPF has selected the new tab before this runs: the tab left is selected again for the preview, and
                // the new one after it unless the change is cancelled.
                var args = new PreviewSelectedItemChangedEventArgs(e.RemovedItems[0], e.AddedItems[0]);
                this.reverting = true;
                this.SelectedItem = args.OldSelectedItem;
                this.PreviewSelectedItemChangedEvent(this, args);
                this.SelectedItem = args.Cancel ? args.OldSelectedItem : args.NewSelectedItem;
                this.reverting = false;
                return;
            }

            base.OnSelectionChanged(e);
        }
    }
}
