// Stand-in for Syncfusion's TabControlExt (Syncfusion.Tools.Wpf, not served): a plain WPF tab control; it renders
// nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls;

    public partial class TabControlExt : TabControl
    {
        private bool reverting;

        /// <summary>Raised when the user changes the tab; a handler may cancel the change (the tab left is selected again).</summary>
        public event PreviewSelectedItemChangedEventHandler PreviewSelectedItemChangedEvent;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!this.reverting && this.PreviewSelectedItemChangedEvent != null && e.RemovedItems.Count == 1 && e.AddedItems.Count == 1)
            {
                var args = new PreviewSelectedItemChangedEventArgs(e.RemovedItems[0], e.AddedItems[0]);
                this.PreviewSelectedItemChangedEvent(this, args);
                if (args.Cancel)
                {
                    this.reverting = true;
                    this.SelectedItem = args.OldSelectedItem;
                    this.reverting = false;
                    return;
                }
            }

            base.OnSelectionChanged(e);
        }
    }
}
