/*
 * Holds the display settings and per-position state of a plate grid, and moves them to and from
 * XML. Subclasses store the positions; this class reaches them only through GetPositionElement and
 * addNewPositionByNumber. Load reads the dataType attribute, picks a concrete subclass to
 * deserialize, and then checks point counts, IDs and point numbers before returning it. The Set
 * methods create a position the first time it is written. The Get methods return fixed defaults
 * for positions that were never created. Save and PlateControlXML serialize whatever concrete type
 * the instance is.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;


using System.ComponentModel;

using WPFPlateControl.Exceptions;
using WPFPlateControl.Enumerations;
using WPFPlateControl.Lookups;

using WPFPlateControl.PlateControlData.Element;
using WPFPlateControl.Points;

namespace WPFPlateControl.PlateControlData
{
    /// <summary>
    /// Base for the plate data models; Load chooses the concrete subclass from the XML, and the
    /// abstract members at the end say how positions are stored.
    /// </summary>
    public abstract class PlateData
    {
        /// <summary>
        /// Text form of the position cursor, returned by PosMouseCursorStr; it is only updated
        /// through that setter and the constructor, not when PosMouseCursor is assigned directly.
        /// </summary>
        private String mousePosCursorString;
        private int intPositionsAcross;
        private int intPositionsDown;
        private int intNumericFormatData;
        private int intPosOuterSize;
        private int hoverTextInterval;
        private double dblFontSizeTarget;
        private Color headerColour;
        private Color plateColour;
        private Color backgroundColour;
        private Color selectedColour;
        private Color highlightedColour;

        private NumericFormat numFormat;
        private PlateControlPosShape plateCtrlPosShape;
        private bool displayHeaders;
        private Cursor mousePosCursor;
        private FontFamily platefontFamily;
        private bool batchMode;
        private Color dataColour;
        private SelectingMode selectionMode;
        private bool zScale, outline;

        /// <summary>
        /// When true, PositionIsNotNull neither looks up the position nor checks its range, and
        /// simply returns false.
        /// </summary>
        internal bool skipPositionChecks;

        /// <summary>
        /// Lower bound enforced by the FontSizeTarget setter.
        /// </summary>
        internal static readonly double MinimumFontSize = 0.01;

        /// <summary>
        /// These defaults should agree with the DefaultValue attributes below. XmlSerializer omits
        /// an attribute whose value equals its DefaultValue, and on load a missing attribute leaves
        /// the value set here.
        /// </summary>
        protected PlateData()
        {
            PosMouseCursor = Cursors.Arrow;
            mousePosCursorString = PosMouseCursor.ToString();

            FontFamily = new FontFamily();
            displayHeaders = true;
            NumericFormatData = 6;
            intPosOuterSize = 20;

            dblFontSizeTarget = 48;

            platefontFamily = new FontFamily("Calibri");
            // Goes through the property so the shared BaseDataElement.DefaultColour is set too;
            // constructing any instance therefore resets that shared default to black.
            DataColour = Colors.Black;
            plateColour = Colors.LightGray;
            // Headers start in the plate colour, which is LightGray, matching HeaderColourStr's
            // DefaultValue.
            headerColour = plateColour;
            backgroundColour = Colors.Transparent;
            zScale = true;
            outline =true;
        }

        #region Xml Serialization

        [XmlAttribute("positionsAcross")]
        public int PositionsAcross
        {
            get { return this.intPositionsAcross; }
            set
            {
                // Only negatives are rejected; zero is accepted, and then PositionIsNotNull treats
                // every position number as out of range.
                if (value < 0) throw new InvalidOperationException();
                this.intPositionsAcross = value;
            }
        }

        [XmlAttribute("positionsDown")]
        public int PositionsDown
        {
            get { return this.intPositionsDown; }
            set
            {
                // Accepts 0 to 702 inclusive; anything else throws InvalidOperationException,
                // including during deserialization.
                if (value < 0 || value > 702)
                    throw new InvalidOperationException();
                this.intPositionsDown = value;
            }
        }

        /// <summary>
        /// Not serialized itself; the dataType attribute is carried by DataTypeStr as the enum
        /// member name.
        /// </summary>
        [XmlIgnore]
        public PlateControlDataType PlateControlDataType
        {
            get; set;
        }

        [XmlAttribute("dataType")]
        public string DataTypeStr
        {
            get { return PlateControlDataType.ToString(); }
            // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
            set { PlateControlDataType = (PlateControlDataType)System.Enum.Parse(typeof(PlateControlDataType), value); }
        }

        [XmlIgnore]
        public NumericFormat NumericFormat
        {
            get { return this.numFormat; }
            set { this.numFormat = value; }
        }

        /// <summary>
        /// String form used by the serializer; an unknown name throws from Enum.Parse.
        /// </summary>
        [XmlAttribute("numericFormat")]
        public string NumericFormatStr
        {
            get { return NumericFormat.ToString(); }
            set { NumericFormat = (NumericFormat)System.Enum.Parse(typeof(NumericFormat), value); }
        }

        /// <summary>
        /// Default 6 matches the constructor, so a plate with 6 writes no numericFormatData
        /// attribute.
        /// </summary>
        [XmlAttribute("numericFormatData")]
        [DefaultValue(6)]
        public int NumericFormatData
        {
            get { return intNumericFormatData; }
            set
            {
                if (value < 0) throw new InvalidOperationException();
                this.intNumericFormatData = value;
            }
        }

        [XmlIgnore]
        public PlateControlPosShape PosShape
        {
            get { return this.plateCtrlPosShape; }
            set { this.plateCtrlPosShape = value; }
        }

        /// <summary>
        /// Load overrides this to Square for XYList and XYZList plates, whatever the file holds.
        /// </summary>
        [XmlAttribute("posShape")]
        [DefaultValue("Circle")]
        public string PosShapeStr
        {
            get { return PosShape.ToString(); }
            set { PosShape = (PlateControlPosShape)System.Enum.Parse(typeof(PlateControlPosShape), value); }
        }

        [XmlAttribute("displayHeaders")]
        [DefaultValue(true)]
        public bool DisplayHeaders
        {
            get { return this.displayHeaders; }
            set { this.displayHeaders = value; }
        }

        [XmlAttribute("posOuterSize")]
        [DefaultValue(20)]
        public int PosOuterSize
        {
            get { return this.intPosOuterSize; }
            set
            {
                // Accepts 0 to 100 inclusive and throws PlateXmlFormatException otherwise, unlike
                // most other setters here, which throw InvalidOperationException.
                if (value < 0 || value > 100) throw new PlateXmlFormatException("posOuterSize");
                this.intPosOuterSize = value;
            }
        }

        [XmlIgnore]
        public Cursor PosMouseCursor
        {
            get { return this.mousePosCursor; }
            set { this.mousePosCursor = value; }
        }

        /// <summary>
        /// Round-trips the cursor by name; the setter resolves the name to a Cursor through
        /// changePosMouseCursorStr, which throws for names it does not know.
        /// </summary>
        [XmlAttribute("posMouseCursor")]
        [DefaultValue("Arrow")]
        public string PosMouseCursorStr
        {
            get { return mousePosCursorString; }
            set
            {
                mousePosCursorString = value;
                changePosMouseCursorStr(value);
            }
        }

        [XmlIgnore]
        public FontFamily FontFamily
        {
            get { return this.platefontFamily; }
            set { this.platefontFamily = value; }
        }

        [XmlAttribute("FontFamily")]
        [DefaultValue("Calibri")]
        public string FontFamilyStr
        {
            // FontFamily.ToString gives the family name, which the setter passes back to the
            // FontFamily constructor.
            get { return FontFamily.ToString(); }
            set { FontFamily = new FontFamily(value); }
        }

        [XmlIgnore]
        public bool BatchMode
        {
            get { return this.batchMode; }
            set { this.batchMode = value; }
        }

        [XmlIgnore]
        public Color HeaderColour
        {
            get { return this.headerColour; }
            set { headerColour = value; }
        }

        /// <summary>
        /// Stored as a colour name when ColourTransformer can map the hex value, so the attribute
        /// is readable in the XML.
        /// </summary>
        [XmlAttribute("headerColour")]
        [DefaultValue("LightGray")]
        public string HeaderColourStr
        {
            get
            {
                String str = ColourTransformer.GetColorNameFromHex(HeaderColour.ToString());
                if (str == "Transparent") str = "Transparent";
                return str;
            }
            set
            {
                // Names that ColourTransformer cannot parse are rejected before any colour is
                // assigned.
                if (!ColourTransformer.CanParse(value)) throw new InvalidOperationException();
                HeaderColour = ColourTransformer.GetColorFromName(value);
            }
        }

        [XmlIgnore]
        public Color PlateColour
        {
            get { return this.plateColour; }
            set { plateColour = value; }
        }

        [XmlAttribute("plateColour")]
        [DefaultValue("LightGray")]
        public string PlateColourStr
        {
            // Colour.ToString gives a hex string such as #FFD3D3D3, which is mapped back to a name
            // for the attribute.
            get { return ColourTransformer.GetColorNameFromHex(PlateColour.ToString()); }
            set { PlateColour = ColourTransformer.GetColorFromName(value); }
        }

        [XmlIgnore]
        public Color BackgroundColour
        {
            get { return this.backgroundColour; }
            set { this.backgroundColour = value; }
        }

        [XmlAttribute("backgroundColour")]
        [DefaultValue("Transparent")]
        public string BackgroundColourStr
        {
            get { return ColourTransformer.GetColorNameFromHex(BackgroundColour.ToString()); }
            set { BackgroundColour = ColourTransformer.GetColorFromName(value); }
        }

        [XmlAttribute("FontSizeTarget")]
        [DefaultValue(48)]
        public double FontSizeTarget
        {
            get { return this.dblFontSizeTarget; }
            set
            {
                // Values below 0.01 throw, which excludes zero and negatives; 0.01 itself is
                // accepted.
                if (value < MinimumFontSize) throw new InvalidOperationException();
                dblFontSizeTarget = value;
            }
        }

        /// <summary>
        /// Plate-wide text colour; GetPosDataColour falls back to it when a position has no colour
        /// of its own.
        /// </summary>
        [XmlIgnore]
        public Color DataColour
        {
            get { return dataColour; }
            set
            {
                dataColour = value;
                // DefaultColour is static, so this setter changes the default for elements of
                // every plate instance, not just this one.
                BaseDataElement.DefaultColour = dataColour;
            }
        }

        [XmlAttribute("dataColour")]
        [DefaultValue("Black")]
        public string DataColourStr
        {
            // Formats with the invariant culture so the hex string has a fixed form before it is
            // mapped to a colour name.
            get { return ColourTransformer.GetColorNameFromHex(DataColour.ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture)); }
            set { DataColour = ColourTransformer.GetColorFromName(value); }
        }

        [XmlIgnore]
        public SelectingMode SelectionMode
        {
            get { return selectionMode; }
            set { selectionMode = value; }
        }

        [XmlAttribute("selectionMode")]
        [DefaultValue("None")]
        public string SelectionModeStr
        {
            get { return SelectionMode.ToString(); }
            set { SelectionMode = (SelectingMode)System.Enum.Parse(typeof(SelectingMode), value); }
        }

        /// <summary>
        /// Serialized form of the current instance as one XML string, or null if serialization
        /// fails.
        /// </summary>
        [XmlIgnore]
        public string PlateControlXML
        {
            get
            {
                return retrievePlateControlXML();
            }
        }

        [XmlIgnore]
        public Color SelectedColour
        {
            get { return selectedColour; }
            set { selectedColour = value; }
        }

        [XmlIgnore]
        public Color HighlightedColour
        {
            get { return highlightedColour; }
            set { highlightedColour = value; }
        }

        /// <summary>
        /// Negative intervals throw; the value is never written to XML.
        /// </summary>
        [XmlIgnore]
        public int HoverTextInterval
        {
            get { return hoverTextInterval; }
            set
            {
                if (value < 0) throw new InvalidOperationException();
                hoverTextInterval = value;
            }
        }

        [XmlIgnore]
        public bool ZScale
        {
            get { return zScale; }
            set { zScale = value; }
        }

        [XmlIgnore]
        public bool Outline
        {
            get { return outline; }
            set { outline = value; }
        }

        /// <summary>
        /// Overwrites strFilename with the serialized plate in UTF-8. The single empty namespace
        /// stops XmlSerializer from adding the xsi and xsd namespace declarations to the root
        /// element.
        /// </summary>
        public virtual void Save(string strFilename)
        {
            System.Xml.XmlWriter xmlWriter = new XmlTextWriter(strFilename, Encoding.UTF8);
            try
            {
                // GetType gives the runtime subclass, so its own fields are written as well as
                // these attributes.
                XmlSerializer xmlSerializer = new XmlSerializer(GetType());
                xmlSerializer.Serialize(xmlWriter, this, new XmlSerializerNamespaces(new[] {new XmlQualifiedName(string.Empty)}));
            }
            finally
            {
                // The writer is closed even when serialization throws, so the file handle is
                // released.
                xmlWriter.Close();
            }
        }

        /// <summary>
        /// Puts an element back to the values the Get methods return for an absent position: white
        /// inner, transparent outer, no hover text, all flags cleared. A transparent DataColour
        /// makes GetPosDataColour fall back to the plate colour.
        /// </summary>
        protected static void RemoveBaseAttributes(BaseDataElement element)
        {
            element.ColourInner = Colors.White;
            element.ColourOuter = Colors.Transparent;
            element.DataColour = Colors.Transparent;
            element.HoverText = null;
            element.IsCrossed = false;
            element.IsFlagged = false;
            element.IsFlashing = false;
            element.IsHighlighted = false;
            element.IsSelected = false;
        }

        /// <summary>
        /// Clears the four flags a point carries; points have no colours or hover text to reset.
        /// </summary>
        protected static void RemovePointAttributes(IBasicPoint point)
        {
            point.IsCrossed = false;
            point.IsFlagged = false;
            point.IsHighlighted = false;
            point.IsSelected = false;
        }

        public abstract void RemoveAllPoints();
        public abstract void RemoveAttributes();
        /// <summary>
        /// The point setters and getters throw InvalidOperationException unless a subclass
        /// overrides them for the data kind it supports.
        /// </summary>
        public virtual void SetPointNumeric(uint uPosition, double dData)
        { throw new InvalidOperationException(); }
        public virtual void SetPointString(uint uPosition, string sData)
        { throw new InvalidOperationException(); }
        public virtual void AddPointXY(uint uPosition, double dX, double dY)
        { throw new InvalidOperationException(); }
        public virtual void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ)
        { throw new InvalidOperationException(); }

        #endregion
        #region XML Loading

        /// <summary>
        /// Accepts either a file path or the XML text itself; any string containing
        /// &lt;plateBackup&gt; is parsed as XML from memory. Missing files raise
        /// FileNotFoundException, and every other failure is reported as PlateXmlFormatException.
        /// The result has passed the structural checks below.
        /// </summary>
        public static PlateData Load(string path)
        {
            Type dataType;

            PlateData plateData;
            System.Xml.Serialization.XmlSerializer plateDataSerializer;
            XmlReader reader;
            MemoryStream stream = null;

            // The <plateBackup> marker is the only test that tells inline XML apart from a path.
            if (!path.Contains("<plateBackup>"))
            {
                try
                {
                    // Checked explicitly so a missing file gives FileNotFoundException instead of
                    // the generic format error from the catch-all below.
                    if( !File.Exists(path) )
                    {
                        var ex = new System.IO.FileNotFoundException("The specified file does not exist");
                        throw ex;
                    }
                    // DTD processing is prohibited, so a document with a DOCTYPE fails while it is
                    // being read.
                    reader = new XmlTextReader(path) { DtdProcessing = DtdProcessing.Prohibit };
                }
                catch (System.IO.FileNotFoundException)
                {
                    throw new FileNotFoundException("The specified file does not exist");
                }
                catch (Exception)
                {
                    throw new PlateXmlFormatException("XML file is not formatted correctly");
                }
            }
            else
            {
                try
                {
                    // The text is encoded to UTF-8 bytes so an XmlTextReader can read it like a
                    // file.
                    stream = new MemoryStream(Encoding.UTF8.GetBytes(path));
                    reader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit };
                }
                catch (System.IO.FileNotFoundException)
                {
                    throw new FileNotFoundException("The specified file does not exist");
                }
                catch (Exception)
                {
                    throw new PlateXmlFormatException("XML file is not formatted correctly");
                }
            }

            try
            {
                reader.Read();
                // Moves to the first plateControlData element, so the attribute checks and the
                // deserializer both start on it.
                reader.ReadToFollowing("plateControlData");
            }
            catch (Exception)
            {
                throw new PlateXmlFormatException("XML file is not formatted correctly");
            }

            //Mandatory Attributes
            if (reader.GetAttribute("dataType") == null)
            {
                throw new PlateXmlFormatException("Element " + "dataType" + " not specified");
            }
            PlateControlDataType plateCtrlDataType;
            try
            {
                plateCtrlDataType =
                    (PlateControlDataType)
                    System.Enum.Parse(typeof(PlateControlDataType), reader.GetAttribute("dataType"));
            }
            catch (ArgumentException)
            {
                throw new PlateXmlFormatException("XML file is not formatted correctly");
            }

            if (reader.GetAttribute("positionsDown") == null)
            {
                throw new PlateXmlFormatException("Element " + "positionsDown" + " not specified");
            }

            const string attributeNamePositionsAcross = "positionsAcross";
            if (reader.GetAttribute(attributeNamePositionsAcross) == null)
            {
                throw new PlateXmlFormatException("Element " + attributeNamePositionsAcross + " not specified");
            }

            // XYZ plates also need their grid bounds, which are used later to range-check every
            // point's X and Y.
            if (plateCtrlDataType == PlateControlDataType.XYZList)
            {
                const string attributeNameXyzMaxX = "XYZMaxX";
                if (reader.GetAttribute(attributeNameXyzMaxX) == null)
                {
                    throw new PlateXmlFormatException("Element " + attributeNameXyzMaxX + " not specified");
                }
                const string attributeNameXyzMaxY = "XYZMaxY";
                if (reader.GetAttribute(attributeNameXyzMaxY) == null)
                {
                    throw new PlateXmlFormatException("Element " + attributeNameXyzMaxY + " not specified");
                }
            }

            // Chooses the class to deserialize; Textual is read into PlateDataNumeric, the same
            // class as Numeric.
            switch (plateCtrlDataType)
            {
                case PlateControlDataType.Numeric:
                    dataType = typeof(PlateDataNumeric);
                    break;
                case PlateControlDataType.Textual:
                    Type plate1 = typeof(PlateDataNumeric);
                    dataType = plate1;
                    break;
                case PlateControlDataType.XYList:
                    Type plate2 = typeof(PlateDataXY);
                    dataType = plate2;
                    break;
                case PlateControlDataType.XYZList:
                    dataType = typeof(PlateDataXYZ);
                    break;
                default:
                    // Unrecognised enum values leave dataType null, which is rejected just below.
                    dataType = null;
                    break;
            }

            try
            {
                if (dataType != null)
                {
                    plateDataSerializer = new System.Xml.Serialization.XmlSerializer(dataType);
                    // Deserialization starts at the current element, which ReadToFollowing placed
                    // on plateControlData.
                    Object obj = plateDataSerializer.Deserialize(reader);
                    plateData = (PlateData)obj;
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                else
                {
                    throw new PlateXmlFormatException("XML file is not formatted correctly");
                }
            }
            catch (Exception)
            {
                throw new PlateXmlFormatException("XML file is not formatted correctly");
            }

            reader.Close();

            //START verification of data
            int posCount = plateData.PointsCount();
            int positionsDown = plateData.PositionsDown;
            int positionsAcross = plateData.PositionsAcross;
            if (posCount > positionsDown * positionsAcross)
            {
                throw new PlateXmlFormatException("XML file is not formatted correctly");
            }

            switch (plateData.PlateControlDataType)
            {
                case PlateControlDataType.XYList:
                    try
                    {
                        (plateData as PlateDataXY).SortPoints();
                    }
                    catch (InvalidOperationException)
                    {
                        throw new PlateXmlFormatException("XML file is not formatted correctly");
                    }
                    PlateDataXY plateBaseXY = (PlateDataXY)plateData;
                    for (int posCount1 = 0; posCount1 < plateBaseXY.Positions.Count; posCount1++)
                    {
                        // Position IDs must be positive; zero usually means the attribute was
                        // missing and the default was kept.
                        if (plateBaseXY.Positions[posCount1].ID <= 0)
                        {
                            throw new PlateXmlFormatException("Element " + "iD" + " not specified");
                        }
                        int points = plateBaseXY.Positions[posCount1].PointsCount;
                        if (points > 0)
                        {
                            // After sorting, the last Num must equal the number of points: three
                            // points numbered 1, 2 and 3 pass, while 1, 2 and 5 fail.
                            if ((long)points != plateBaseXY.Positions[posCount1].Points[points - 1].Num)
                            {
                                throw new PlateXmlFormatException("XML file is not formatted correctly");
                            }
                        }
                        for (int counter3 = 0; counter3 < plateBaseXY.Positions[posCount1].PointsCount; counter3++)
                        {
                            // Each point's X, Y and Num must all report that they were assigned; a
                            // point missing any of them fails the load.
                            if (!plateBaseXY.Positions[posCount1].Points[counter3].XWasChanged
                                || !plateBaseXY.Positions[posCount1].Points[counter3].YWasChanged
                                || !plateBaseXY.Positions[posCount1].Points[counter3].NumWasChanged)
                            {
                                throw new PlateXmlFormatException("XML file is not formatted correctly");
                            }
                        }
                    }
                    break;
                case PlateControlDataType.XYZList:
                    {
                        PlateDataXYZ plateBaseXYZ = plateData as PlateDataXYZ;
                        for (int posCount2 = 0; posCount2 < (plateData as PlateDataXYZ).Positions.Count; posCount2++)
                        {
                            if ((plateData as PlateDataXYZ).Positions[posCount2].ID <= 0)
                            {
                                throw new PlateXmlFormatException("Element " + "iD" + " not specified");
                            }

                            for (int points = 0; points < plateBaseXYZ.Positions[posCount2].Points.Count; points++)
                            {
                                // Num must lie between 1 and the point count of its position: with
                                // 4 points, a Num of 5 or 0 is rejected.
                                if (plateBaseXYZ.Positions[posCount2].Points[points].Num <= 0
                                    || (long)plateBaseXYZ.Positions[posCount2].Points[points].Num >
                                    plateBaseXYZ.Positions[posCount2].Points.Count)
                                {
                                    throw new PlateXmlFormatException("Element " + "number" + " not specified");
                                }
                                // X must lie in 1..XYZMaxX and Y in 1..XYZMaxY, inclusive, using
                                // the bounds read from the file.
                                if ((plateBaseXYZ.Positions[posCount2].Points[points].X > plateBaseXYZ.XYZMaxX) ||
                                    (plateBaseXYZ.Positions[posCount2].Points[points].X < 1) ||
                                    (plateBaseXYZ.Positions[posCount2].Points[points].Y > plateBaseXYZ.XYZMaxY) ||
                                    (plateBaseXYZ.Positions[posCount2].Points[points].Y < 1))
                                {
                                    throw new PlateXmlFormatException("XML file is not formatted correctly");
                                }
                            }
                        }
                    }
                    break;
                // Numeric and Textual both arrive here, since both were deserialized as
                // PlateDataNumeric, so the cast holds.
                default:
                    for (int posCounter4 = 0; posCounter4 < (plateData as PlateDataNumeric).Positions.Count; posCounter4++)
                    {
                        if ((plateData as PlateDataNumeric).Positions[posCounter4].ID <= 0)
                        {
                            throw new PlateXmlFormatException("Element " + "iD" + " not specified");
                        }
                    }
                    break;
            }

            if (plateData.PlateControlDataType == PlateControlDataType.XYList
                || plateData.PlateControlDataType == PlateControlDataType.XYZList)
            {
                // Point-list plates are always drawn with square positions, replacing any posShape
                // from the file.
                plateData.PosShape = PlateControlPosShape.Square;
            }
            return plateData;
        }

        #endregion
        #region Properties
        /// <summary>
        /// Each Set method follows the same pattern: PositionIsNotNull checks the range and finds
        /// an existing element, a missing one is created by the subclass, and then the attribute is
        /// set on the element that GetPositionElement returns.
        /// </summary>
        public void SetOuterColour(uint uPosition, Color newOuterColour)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).ColourOuter = newOuterColour;
        }

        public void SetInnerColour(uint uPosition, Color newInnerColour)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).ColourInner = newInnerColour;
        }

        public void SetPosDataColour(uint uPosition, Color newPosDataColour)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).DataColour = newPosDataColour;
        }

        public void SetPosHoverText(uint uPosition, string newHoverText)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).HoverText = newHoverText;
        }

        public void SetPosIsCrossed(uint uPosition, bool isCrossed)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).IsCrossed = isCrossed;
        }

        public void SetPosIsFlagged(uint uPosition, bool isFlagged)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).IsFlagged = isFlagged;
        }

        public void SetPosIsHighlighted(uint uPosition, bool isHighlighted)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).IsHighlighted = isHighlighted;
        }

        public void SetPosIsSelected(uint uPosition, bool isSelected)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).IsSelected = isSelected;
        }

        public void SetPosIsFlashing(uint uPosition, bool isFlashing)
        {
            if (!PositionIsNotNull(uPosition)) addNewPositionByNumber(uPosition);
            GetPositionElement(uPosition).IsFlashing = isFlashing;
        }

        /// <summary>
        /// Each Get method reads only existing positions, so querying a position never creates it;
        /// absent positions return the defaults that RemoveBaseAttributes also restores.
        /// </summary>
        public Color GetOuterColour(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).ColourOuter;
            else return Colors.Transparent;
        }

        public Color GetInnerColour(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).ColourInner;
            else return Colors.White;
        }

        /// <summary>
        /// Resolves the colour in three steps: the position's own colour if it is not transparent,
        /// then the plate DataColour if that is not transparent, then black. For example, a
        /// position left transparent on a plate whose DataColour is Red returns Red.
        /// </summary>
        public Color GetPosDataColour(uint uPosition)
        {
            if (PositionIsNotNull(uPosition) && GetPositionElement(uPosition).DataColour != Colors.Transparent)
                return GetPositionElement(uPosition).DataColour;
            if (DataColour != Colors.Transparent)
                return DataColour;
            return Colors.Black;
        }

        /// <summary>
        /// Virtual so subclasses can build hover text from their data; the base version returns the
        /// stored text, or null if the position is absent.
        /// </summary>
        public virtual string GetPosHoverText(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).HoverText;
            else return null;
        }

        public bool GetPosIsCrossed(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).IsCrossed;
            else return false;
        }

        public bool GetPosIsFlagged(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).IsFlagged;
            else return false;
        }

        public bool GetPosIsHighlighted(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).IsHighlighted;
            else return false;
        }

        public bool GetPosIsSelected(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).IsSelected;
            else return false;
        }

        public bool GetPosIsFlashing(uint uPosition)
        {
            if (PositionIsNotNull(uPosition)) return GetPositionElement(uPosition).IsFlashing;
            else return false;
        }

        #endregion

        #region Properties for Points

        /// <summary>
        /// Point-level flags take a position number and a point number; only subclasses that
        /// override these support them.
        /// </summary>
        public virtual void SetPointIsCrossed(uint uPosition, int num, bool isCrossed)
        { throw new InvalidOperationException(); }

        public virtual void SetPointIsFlagged(uint uPosition, int num, bool isFlagged)
        { throw new InvalidOperationException(); }

        public virtual void SetPointIsHighlighted(uint uPosition, int num, bool isHighlighted)
        { throw new InvalidOperationException(); }

        public virtual void SetPointIsSelected(uint uPosition, int num, bool isSelected)
        { throw new InvalidOperationException(); }

        public virtual bool GetPointIsCrossed(uint uPosition, int num)
        { throw new InvalidOperationException(); }

        public virtual bool GetPointIsFlagged(uint uPosition, int num)
        { throw new InvalidOperationException(); }

        public virtual bool GetPointIsHighlighted(uint uPosition, int num)
        { throw new InvalidOperationException(); }

        public virtual bool GetPointIsSelected(uint uPosition, int num)
        { throw new InvalidOperationException(); }

        #endregion
        #region Utilities


        /// <summary>
        /// Returns true when the position already has an element. When it has none, it throws
        /// ArgumentOutOfRangeException for 0 or for numbers above PositionsAcross times
        /// PositionsDown, and otherwise returns false. On an 8 by 12 plate, 96 without an element
        /// returns false, while 97 throws.
        /// </summary>
        public bool PositionIsNotNull(uint uPosition)
        {
            if (!this.skipPositionChecks)
                if (GetPositionElement(uPosition) != null) return true;
            if (!this.skipPositionChecks)
                if (uPosition == 0 || uPosition > this.PositionsAcross * this.PositionsDown)
                    throw new ArgumentOutOfRangeException("Position not found");
            return false;
        }

        /// <summary>
        /// Copies only the settings listed here; background, selected and highlighted colours,
        /// hover interval, ZScale and Outline are left unchanged. The grid size is copied before
        /// addEmptyPositions so the subclass builds positions for the new dimensions.
        /// </summary>
        internal void CopyPropertiesFrom(PlateData baseData)
        {
            this.PositionsAcross = baseData.PositionsAcross;
            this.PositionsDown = baseData.PositionsDown;
            this.PlateControlDataType = baseData.PlateControlDataType;
            this.NumericFormat = baseData.NumericFormat;
            this.NumericFormatData = baseData.NumericFormatData;
            this.PosShape = baseData.PosShape;
            this.DisplayHeaders = baseData.DisplayHeaders;
            this.PosOuterSize = baseData.PosOuterSize;
            this.PosMouseCursor = baseData.PosMouseCursor;
            // Assigned through the property, so this also updates the shared
            // BaseDataElement.DefaultColour.
            this.DataColour = baseData.DataColour;
            this.SelectionMode = baseData.SelectionMode;
            this.PlateColour = baseData.PlateColour;
            this.HeaderColour = baseData.HeaderColour;
            this.FontFamily = baseData.FontFamily;
            this.FontSizeTarget = baseData.FontSizeTarget;
            this.BatchMode = baseData.BatchMode;
            addEmptyPositions(baseData);
        }

        /// <summary>
        /// Serializes into memory, rewinds the stream, and loads the bytes into an XmlDocument, so
        /// InnerXml returns the document as a single string. Any exception along the way is caught
        /// and turned into a null result.
        /// </summary>
        private string retrievePlateControlXML()
        {
            MemoryStream stream = new System.IO.MemoryStream();

            XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(stream, Encoding.UTF8);
            try
            {
                XmlSerializer xmlSerializer;
                Type serTy = GetType();
                xmlSerializer = new System.Xml.Serialization.XmlSerializer(serTy);
                xmlSerializer.Serialize(xmlWriter, this);

                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // The stream must be rewound to the start after writing, or the reader would begin
                // at its end.
                long pos = stream.Seek(0L, SeekOrigin.Begin);
                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
                document.Load(reader);

                stream.Close();
                xmlWriter.Close();
                reader.Close();
                return document.InnerXml;
            }
            catch
            {
                return null;
            }
        }

        private void changePosMouseCursorStr(string newPosMouseCursor)
        {
            // Names of six stock WPF cursors are converted by CursorConverter; any other name must
            // be one of the two embedded cursors below.
            if (newPosMouseCursor == Cursors.Arrow.ToString() ||
                 newPosMouseCursor == Cursors.Hand.ToString() ||
                 newPosMouseCursor == Cursors.IBeam.ToString() ||
                 newPosMouseCursor == Cursors.SizeNS.ToString() ||
                 newPosMouseCursor == Cursors.SizeWE.ToString() ||
                 newPosMouseCursor == Cursors.Wait.ToString())
            {
                CursorConverter converter = new CursorConverter();
                PosMouseCursor = (Cursor)converter.ConvertFrom(newPosMouseCursor);
            }
            else
            {
                if (newPosMouseCursor == "Eraser")
                {
                    // Eraser and Stylus come from cursor data embedded in the resources and are
                    // loaded from a memory stream.
                    System.IO.MemoryStream stm = new System.IO.MemoryStream(PlateControls.Resources.eraser);
                    PosMouseCursor = new Cursor(stm);
                    stm.Close();
                }
                else if (newPosMouseCursor == "Stylus")
                {
                    System.IO.MemoryStream stm = new System.IO.MemoryStream(PlateControls.Resources.stylus);
                    PosMouseCursor = new Cursor(stm);
                    stm.Close();
                }
                else throw new InvalidOperationException();
            }
        }

        #endregion
        /// <summary>
        /// Used by Load to check the total point count against the grid size.
        /// </summary>
        public abstract int PointsCount();
        /// <summary>
        /// Called by CopyPropertiesFrom after the grid settings are copied, with the source object
        /// as its argument.
        /// </summary>
        protected abstract void addEmptyPositions(PlateData oldDataObject);
        /// <summary>
        /// Must return null for a position that has no element; PositionIsNotNull and every Get and
        /// Set method depend on that.
        /// </summary>
        internal abstract BaseDataElement GetPositionElement(uint uPosition);
        internal abstract BaseDataElement GetElementByIndex(int i);
        internal abstract int TotalPoints { get; }
        /// <summary>
        /// Creates the element for a position number that PositionIsNotNull has already
        /// range-checked.
        /// </summary>
        protected abstract void addNewPositionByNumber(uint uPosition);
    }
}
