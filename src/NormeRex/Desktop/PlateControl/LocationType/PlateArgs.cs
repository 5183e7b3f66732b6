using System;

namespace NormeRex.Desktop.PlateControl.LocationType
{
    /// <summary>
    /// Event Arguments for Plate 
    /// </summary>
    class PlateArgs : EventArgs
    {
        /// <summary>
        /// Plate Args Constructor
        /// </summary>
        public PlateArgs() { }
        /// <summary>
        /// Plate Args Constructor 
        /// </summary>
        public PlateArgs(uint id, double value, string hoverText)
        {
            // Id is unsigned, so callers cannot pass a negative id.
            Id = id;
            Value = value;
            HoverText = hoverText;
        }
        /// <summary>
        /// Id of the Plate
        /// </summary>
        public uint Id { get; set; }
        /// <summary>
        /// Value of the Plate
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// Hover text to display on Plate hover event
        /// </summary>
        public string HoverText { get; set; }
    }
}
