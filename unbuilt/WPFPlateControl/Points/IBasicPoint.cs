namespace WPFPlateControl.Points
{
    /// <summary>
    /// The basic point.
    /// </summary>
    public interface IBasicPoint
    {
        /// <summary>
        /// Gets or sets Num.
        /// </summary>
        uint Num { get; set; }
        
        /// <summary>
        /// Gets or sets X.
        /// </summary>
        double X { get; set; }
        
        /// <summary>
        /// Gets or sets Y.
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsFlagged.
        /// </summary>
        bool IsFlagged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsSelected.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsHighlighted.
        /// </summary>
        bool IsHighlighted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsCrossed.
        /// </summary>
        bool IsCrossed { get; set; }
    }
}
