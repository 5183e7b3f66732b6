// Stand-in for Syncfusion's RibbonToggleButton (Syncfusion.Tools.Wpf, not served): a plain WPF toggle button on a ribbon bar; it
// renders nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows.Controls.Primitives;

    public class RibbonToggleButton : ToggleButton
    {
        public void Dispose()
        {
        }

        /// <summary>The button's text.</summary>
        public string Label { get; set; }

        /// <summary>Whether the button is pressed (a ribbon toggle button has no third state).</summary>
        public new bool IsChecked
        {
            get { return base.IsChecked == true; }
            set { base.IsChecked = value; }
        }
    }
}
