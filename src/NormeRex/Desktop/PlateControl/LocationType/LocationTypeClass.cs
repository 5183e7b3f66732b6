using System;

namespace NormeRex.Desktop.PlateControl.LocationType
{
    /// <summary>
    /// Describes one well position with its row and column labels.
    /// </summary>
    public class LocationTypeClass
    {

        public LocationTypeClass()
        {
        }

        /// <summary>
        /// Order position of Well
        /// </summary>
        public Int32 Position {get; set;}

        /// <summary>
        /// Row header value
        /// </summary>
        /// <remarks>
        /// Letter prefix (ie, B) or Double letter prefix (ie, AA)
        /// </remarks>
        public string RowHeader
        {
            get;set;
        }
        /// <summary>
        /// Column header value
        /// </summary>
        /// <remarks>
        /// Numerical index (1, 2,... 24, 25)
        /// </remarks>
        public string ColHeader
        {
            get;set;
        }

        /// <summary>
        /// RowColumn header value
        /// </summary>
        /// <remarks>
        /// Row + Column header (ie, B4 or AA4)
        /// </remarks>
        public string RowCol
        {
            get;
            set;
        }
        /// <summary>
        /// Flag for a position that is not on the plate.
        /// </summary>
        public bool NotOnPlate
        {
            get;
            set;
        }
    }
}
