// Stand-in for Syncfusion's TabControlExt (Syncfusion.Tools.Wpf, not served): its SelectedIndexChanged event.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows;

    public partial class TabControlExt
    {
        static TabControlExt()
        {
            SelectedIndexProperty.OverrideMetadata(
                typeof(TabControlExt),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnSelectedIndexPropertyChanged));
        }

        /// <summary>Raised after the selected tab's index changed (the new index in the arguments' NewValue).</summary>
        public event PropertyChangedCallback SelectedIndexChanged;

        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabControlExt)d).SelectedIndexChanged?.Invoke(d, e);
        }
    }
}
