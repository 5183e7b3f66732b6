// Stand-in for Syncfusion's PreviewSelectedItemChangedEventArgs (Syncfusion.Tools.Wpf, not served): the tab change a
// TabControlExt is about to make, which a handler may cancel.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.ComponentModel;

    public delegate void PreviewSelectedItemChangedEventHandler(object sender, PreviewSelectedItemChangedEventArgs e);

    public class PreviewSelectedItemChangedEventArgs : CancelEventArgs
    {
        public PreviewSelectedItemChangedEventArgs(object oldSelectedItem, object newSelectedItem)
        {
            this.OldSelectedItem = oldSelectedItem;
            this.NewSelectedItem = newSelectedItem;
        }

        public object OldSelectedItem { get; }

        public object NewSelectedItem { get; }
    }
}
