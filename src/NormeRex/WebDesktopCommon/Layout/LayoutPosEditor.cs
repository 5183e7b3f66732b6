namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// One position of the layout editor, holding the position it edits.
    /// </summary>
    public class LayoutPosEditor
    {
        public LayoutPos LayoutPos { get; set; }
    }
}
