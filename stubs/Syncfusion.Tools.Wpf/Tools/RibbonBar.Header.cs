// Stand-in for Syncfusion's RibbonBar (Syncfusion.Tools.Wpf, not served): its header.
namespace Syncfusion.Windows.Tools.Controls
{
    public partial class RibbonBar
    {
        /// <summary>The bar's caption.</summary>
        public object Header { get; set; }
    }
}
