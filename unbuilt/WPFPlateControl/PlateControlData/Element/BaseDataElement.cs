/*
 * Holds the display state shared by plate data elements: an identifier, three colours, hover text
 * and flags. Each value is exposed both as a typed property and as a string XML attribute. The
 * string forms parse or format the typed values: the ID through invariant integer parsing, the
 * colours through ColourTransformer. XmlSerializer therefore reads and writes the typed values
 * only indirectly. GetDataColour resolves a transparent data colour to DefaultColour for drawing.
 */
namespace WPFPlateControl.PlateControlData.Element
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using WPFPlateControl.Exceptions;
    using WPFPlateControl.Utils;
    using System.Globalization;

    using Pair = System.Collections.Generic.KeyValuePair<string, string>;

    using System.Windows.Media;


    public class BaseDataElement
    {
        private int id;
        private Color colourInner;
        private Color colourOuter;
        private Color dataColour;
        private string hoverText;
        private bool isFlagged;
        private bool isSelected;
        private bool isHighlighted;
        private bool isCrossed;
        private bool isFlashing;

        /// <summary>
        /// Fallback colour that GetDataColour returns when DataColour is transparent; it is static,
        /// so every element shares it.
        /// </summary>
        [XmlIgnore]
        internal static Color DefaultColour = Colors.Black;
        // ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDataElement"/> class.
        /// </summary>
        public BaseDataElement()
        {
            this.ColourInner = Colors.White;
            this.ColourOuter = Colors.Transparent;
            // Data colour starts transparent, so GetDataColour falls back to DefaultColour and
            // DataColourStr writes "Black" until a colour is set.
            this.DataColour = Colors.Transparent;
        }

        /// <summary>
        /// Serialized form of ID, parsed with the invariant culture. Null, empty, unparsable,
        /// overflowing, zero or negative input raises PlateXmlFormatException; e.g. "12" sets ID to
        /// 12 while "0" or "-3" is rejected.
        /// </summary>
        [XmlAttribute("id")]
        public string IDStr
        {
            get { return ID.ToString(CultureInfo.InvariantCulture); }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new PlateXmlFormatException("Error converting string to int");

                try
                {
                    this.ID = Int32.Parse(value, CultureInfo.InvariantCulture);
                    // ID is assigned before this check, so a rejected non-positive value is still
                    // left in ID.
                    if (this.ID <= 0)
                        throw new PlateXmlFormatException("Error converting string to int");
                }
                catch (Exception)
                {
                    // This also catches the exception from the non-positive check, so every
                    // failure surfaces with the same message.
                    throw new PlateXmlFormatException("Error converting string to int");
                }
            }
        }

        [XmlIgnore]
        public int ID { get => id; set => id = value; }

        [XmlIgnore]
        public Color ColourInner { get => colourInner; set => colourInner = value; }

        /// <summary>
        /// Both directions go through ColourTransformer; the getter turns the colour's hex string
        /// into a name.
        /// </summary>
        [XmlAttribute("colourInner"), DefaultValue("White")]
        public string ColourInnerStr
        {
            get
            {
                return ColourTransformer.GetColorNameFromHex(this.ColourInner.ToString());
            }
            set
            {
                this.ColourInner = ColourTransformer.GetColorFromName(value);
            }
        }

        [XmlIgnore]
        public Color ColourOuter { get => colourOuter; set => colourOuter = value; }

        [XmlAttribute("colourOuter"), DefaultValue("Transparent")]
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
        public Color DataColour { get => dataColour; set => dataColour = value; }

        /// <summary>
        /// A transparent data colour is written as "Black", the colour GetDataColour draws with
        /// through DefaultColour. That equals the DefaultValue, so the serializer can leave the
        /// attribute out.
        /// </summary>
        [XmlAttribute("dataColour"), DefaultValue("Black")]
        public string DataColourStr
        {
            get
            {
                string aColor = ColourTransformer.GetColorNameFromHex(this.DataColour.ToString());
                if (aColor == "Transparent")
                    aColor = "Black";
                return aColor;
            }
            set
            {
                this.DataColour = ColourTransformer.GetColorFromName(value);
            }
        }

        [XmlAttribute("hoverText")]
        public string HoverText { get => hoverText; set => hoverText = value; }

        [XmlAttribute("isFlagged"), DefaultValue(false)]
        public bool IsFlagged { get => isFlagged; set => isFlagged = value; }

        [XmlAttribute("isSelected"), DefaultValue(false)]
        public bool IsSelected { get => isSelected; set => isSelected = value; }

        [XmlAttribute("isHighlighted"), DefaultValue(false)]
        public bool IsHighlighted { get => isHighlighted; set => isHighlighted = value; }

        [XmlAttribute("isCrossed"), DefaultValue(false)]
        public bool IsCrossed { get => isCrossed; set => isCrossed = value; }

        [XmlAttribute("isFlashing"), DefaultValue(false)]
        public bool IsFlashing { get => isFlashing; set => isFlashing = value; }

        /// <summary>
        /// Colour to draw data with: DataColour unless it is transparent, otherwise DefaultColour.
        /// </summary>
        public Color GetDataColour()
        {
            if (DataColour != Colors.Transparent)
                return DataColour;
            else
                return DefaultColour;
        }
    }
}
