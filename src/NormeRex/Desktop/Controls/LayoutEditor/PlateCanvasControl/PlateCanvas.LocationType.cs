namespace NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl
{
    /// <summary>
    /// Enumerates the different types of locations that can be encountered when manipulating a layout
    /// </summary>
    public enum LocationType
    {
        /// <summary>Location returned did not fit on the plate, this would usually happen when a layout is created with a plate orientation different to the one being used</summary>
        NotOnPlate,
        /// <summary>Location under pointer was a position on the plate</summary>
        Position,
        /// <summary>Location under pointer was a plate column header</summary>
        ColHeader,
        /// <summary>Location under pointer was a plate row header</summary>
        RowHeader,
    }
}
