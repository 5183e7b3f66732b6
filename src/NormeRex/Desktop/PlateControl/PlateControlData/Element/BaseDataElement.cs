namespace NormeRex.Desktop.PlateControl.PlateControlData.Element
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Media;
    using System.Xml.Serialization;

    using NormeRex.Desktop.PlateControl.Exceptions;
    using NormeRex.Types;

    /// <summary>
    /// An abstracted base to derive ManagedDataElements from.
    /// A data point has a position and a generic ManagedDataElement.
    /// ManagedDataElement derived objects must derive from BaseDataElement.
    /// </summary>
    public class BaseDataElement
    {
        #region Attributes
        [XmlIgnore]
        internal static Color DefaultDataColour = Colors.Black;

        #endregion

        #region Properties (Attributes)

        /// <summary>
        /// Sets or Gets the ID of the position (string) for XML serialisation.
        /// Position must be greater than zero.
        /// </summary>
        /// <value>
        /// The ID String.
        /// </value>
        [XmlAttribute("id")]
        public string IDStr
        {
            get
            {
                return this.ID.ToString(CultureInfo.InvariantCulture);
            }

            set
            {
                // A missing or empty id marks the file as malformed.
                if (string.IsNullOrEmpty(value))
                {
                    throw new PlateXmlFormatException("Xml has corrupted structure");
                }
                try
                {
                    this.ID = int.Parse(value, CultureInfo.InvariantCulture);
                    // IDs are one-based; zero or negative is rejected.
                    if (this.ID <= 0)
                    {
                        throw new PlateXmlFormatException("Xml has corrupted structure");
                    }
                }
                catch (System.Exception)
                {
                    throw new PlateXmlFormatException("Xml has corrupted structure");
                }
            }
        }

        /// <summary>
        /// Gets or sets the position psotion on the plate.
        /// </summary>
        [XmlIgnore]
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the Position colour on the PlatePanel.
        /// </summary>
        [XmlIgnore]
        public Color ColourInner { get; set; }

        /// <summary>
        /// Gets or sets the Position colour (string) for XML serialisation.
        /// </summary>
        /// <value>
        /// The colourInner string.
        /// </value>
        [DefaultValue("White")]
        [XmlAttribute("colourInner")]
        public string ColourInnerStr
        {
            get
            {
                // Written as a colour name, so the file stores names rather than hex codes.
                return ColourTransformer.GetColorNameFromHex(this.ColourInner.ToString());
            }

            set
            {
                this.ColourInner = ColourTransformer.GetColorFromName(value);
            }
        }

        /// <summary>
        /// Gets or sets the Position outer colour on the PlatePanel.
        /// </summary>
        /// <value>
        /// The position colour.
        /// </value>
        [XmlIgnore]
        public Color ColourOuter { get; set; }

        /// <summary>
        /// Gets or sets the Position colour (string) for XML serialisation.
        /// </summary>
        /// <value>
        /// The colourOuter string.
        /// </value>
        [DefaultValue("Transparent")]
        [XmlAttribute("colourOuter")]
        public string ColourOuterStr
        {
            get
            {
                return ColourTransformer.GetColorNameFromHex(this.ColourOuter.ToString());
            }

            set
            {
                this.ColourOuter = ColourTransformer.GetColorFromName(value);
            }
        }

        [XmlIgnore]
        public Color DataColour
        {
            get;
            set;
        }

        [XmlAttribute("dataColour")]
        [DefaultValue("Black")]
        public string DataColourStr
        {
            get
            {
                var result = ColourTransformer.GetColorNameFromHex(this.DataColour.ToString());
                // Transparent means "no colour chosen" and is written as Black, matching the
                // colour used for display.
                if (result == "Transparent")
                {
                    result = "Black";
                }
                return result;
            }

            set
            {
                this.DataColour = ColourTransformer.GetColorFromName(value);
            }
        }

        /// <summary>
        /// Gets or sets the hover mouse text of the position.
        /// (This is set by user to display as a point is moused over.
        /// it can also be derived from the Position number.)
        /// </summary>
        [XmlAttribute("hoverText")]
        public string HoverText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the position is Flagged
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is flagged; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("isFlagged")]
        [DefaultValue(false)]
        public bool IsFlagged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the position is Selected
        /// </summary>
        /// <value>
        ///  <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("isSelected")]
        [DefaultValue(false)]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the position is Highlighted
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is highlighted; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("isHighlighted")]
        [DefaultValue(false)]
        public bool IsHighlighted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the position is Crossed
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is crossed; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("isCrossed")]
        [DefaultValue(false)]
        public bool IsCrossed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the position is Flashing
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is flashing; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("isFlashing")]
        [DefaultValue(false)]
        public bool IsFlashing { get; set; }

        #endregion

        #region Methods (Public)

        public Color GetDataColour()
        {
            // Transparent is treated as unset and shows in the default colour, Black.
            return (this.DataColour != Colors.Transparent) ? this.DataColour : BaseDataElement.DefaultDataColour;
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Initialises a new instance of the <see cref="BaseDataElement"/> class.
        /// </summary>
        public BaseDataElement()
        {
            // These defaults line up with the DefaultValue attributes, so unchanged colours are
            // left out of the XML.
            this.ColourInner = Colors.White;
            this.ColourOuter = Colors.Transparent;
            // Transparent rather than Black so SetPointNumeric and GetDataColour can tell an unset
            // data colour from a chosen one.
            this.DataColour = Colors.Transparent;
        }

        #endregion
    }
}
