// Stand-in for SciChart's modifier mouse arguments (SciChart.Core.Utility.Mouse, not served): what a chart modifier is
// told of a mouse event (the stand-in surface raises none itself).
namespace SciChart.Core.Utility.Mouse
{
    public enum MouseModifier
    {
        None,
        Shift,
        Ctrl,
        Alt
    }

    public class ModifierMouseArgs
    {
        public MouseModifier Modifier { get; set; }

        public int Delta { get; set; }

        public bool Handled { get; set; }

        public System.Windows.Point MousePoint { get; set; }

        public MouseButtons MouseButtons { get; set; }
    }

    public enum MouseButtons
    {
        None,
        Left,
        Middle,
        Right
    }
}
