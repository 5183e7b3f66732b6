namespace NormeRex.Desktop.PlateControl.PlateControlData.Element
{
    using System.Xml.Serialization;

    using NormeRex.Desktop.PlateControl.Enumerations;
    using NormeRex.Desktop.PlateControl.Exceptions;

    /// <summary>
    /// Represents data for a single instance of a position on the plate.
    /// </summary>
    [XmlRoot("pos")]
    public class NumericDataElement : BaseDataElement
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="NumericDataElement"/> class.
        /// </summary>
        public NumericDataElement()
        {
        }

        #endregion

        #region Properties (Public)

        /// <summary>
        /// Gets or sets the data value of a positon as a string for XML serialisation
        /// </summary>
        [XmlText]
        public string Value { get; set; }
 
        #endregion
    }
}
