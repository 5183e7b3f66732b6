namespace NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl
{
    /// <summary>
    /// Defines what ends of links will have arrow heads
    /// </summary>
    internal enum ArrowEnds
    {
        /// <summary>No Arrows</summary>
        None  = 0,
        /// <summary>Arrow on start of link</summary>
        Start = 1,
        /// <summary>Arrow on end of link</summary>
        End   = 2,
        /// <summary>Arrows on both ends</summary>
        Both  = Start + End,
    }
}
