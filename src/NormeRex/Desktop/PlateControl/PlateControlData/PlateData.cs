/*
 * Holds the settings and per-position display state of a plate, which is a grid of PositionsDown
 * by PositionsAcross numbered positions, and moves them to and from XML. Each typed setting (enum,
 * colour, cursor, font) has a string twin marked as an XmlAttribute, and XmlSerializer reads and
 * writes only those twins. Load picks the concrete subclass from the root element's dataType
 * attribute, deserializes it and then checks the loaded positions and points. The per-position
 * setters create a missing position through the abstract hooks before writing to it. The getters
 * return fixed defaults for absent positions. The DataColour setter also writes the static
 * BaseDataElement.DefaultDataColour, which all instances share.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.Desktop.PlateControl.Exceptions;
using NormeRex.Desktop.PlateControl.Points;
using NormeRex.Desktop.PlateControl.PlateControlData.Element;
using Cursor = System.Windows.Input.Cursor;

namespace NormeRex.Desktop.PlateControl.PlateControlData
{
    /// <summary>
    /// Subclasses supply position storage through the abstract members at the end of the class.
    /// They override only the point methods their data type supports; the base versions throw
    /// InvalidOperationException.
    /// </summary>
    public abstract class PlateData
    {
        #region Fields

        public const string EmptyCellContent = "-";
        /// <summary>
        /// Holds the name last assigned through PosMouseCursorStr, and this is what gets
        /// serialized. Assigning PosMouseCursor directly does not update it.
        /// </summary>
        private string posMouseCursorStr;
        private int positionsAcross;
        private int positionsDown;
        private int numericFormatData;
        private int posOuterSize;
        private double fontSizeTarget;
        /// <summary>
        /// Lower bound for FontSizeTarget; any smaller value is rejected by its setter.
        /// </summary>
        internal static readonly double MinimalFontSize = 0.01;
        private Color innerDataColour;
        private int hoverTextInterval;
        /// <summary>
        /// While true, PositionIsNotNull returns false at once, with no lookup and no range check,
        /// so every position counts as absent.
        /// </summary>
        internal bool isFromXml;

        #endregion Fields

        #region constructors

        protected PlateData()
        {
            // The cursor name field is set directly rather than through PosMouseCursorStr, so
            // setPosMouseCursor is not run during construction.
            PosMouseCursor = Cursors.Arrow;
            posMouseCursorStr = PosMouseCursor.ToString();
            FontFamily = new FontFamily();
            DisplayHeaders = true;
            // These defaults match the DefaultValue attributes on the serialized twins.
            // XmlSerializer leaves out an attribute whose value equals its DefaultValue, and on
            // load the constructor value stays in place.
            NumericFormatData = 6;
            PosOuterSize = 20;
            FontSizeTarget = 48;
            // FontFamily is assigned twice; this later assignment wins, so a new plate starts with
            // Calibri.
            FontFamily = new FontFamily("Calibri");
            // Going through the DataColour setter also resets the shared static
            // BaseDataElement.DefaultDataColour to black each time an instance is constructed.
            DataColour = Colors.Black;
            PlateColour = Colors.LightGray;
            // Must come after PlateColour is set; otherwise the header would copy the default
            // Color value instead of LightGray.
            HeaderColour = PlateColour;
            BackgroundColour = Colors.Transparent;
            ZScale = true;
            Outline = true;
        }

        #endregion constructors

        #region props of PlateData

        [XmlAttribute("positionsAcross")]
        public int PositionsAcross
        {
            get { return positionsAcross; }
            set
            {
                // Only negative values are rejected, and zero is allowed. A zero dimension makes
                // the grid size zero, so PositionIsNotNull rejects every position.
                if (value < 0)
                {
                    throw new InvalidOperationException();
                }
                positionsAcross = value;
            }
        }

        [XmlAttribute("positionsDown")]
        public int PositionsDown
        {
            get { return positionsDown; }
            set
            {
                // Accepted range is 0 to 702 inclusive; anything else throws
                // InvalidOperationException.
                if (value < 0 || value > 702)
                {
                    throw new InvalidOperationException();
                }
                positionsDown = value;
            }
        }

        [XmlIgnore]
        public PlateControlDataType PlateControlDataType { get; set; }

        [XmlAttribute("dataType")]
        public string DataTypeStr
        {
            get { return PlateControlDataType.ToString(); }
            // Enum.Parse is case-sensitive, so an unknown or wrongly cased name throws. During
            // Load that exception is reported as PlateXmlFormatException.
            set { PlateControlDataType = (PlateControlDataType)Enum.Parse(typeof(PlateControlDataType), value); }
        }

        [XmlIgnore]
        public NumericFormat NumericFormat { get; set; }

        [XmlAttribute("numericFormat")]
        public string NumericFormatStr
        {
            get { return NumericFormat.ToString(); }
            set
            {
                NumericFormat = (NumericFormat)Enum.Parse(typeof(NumericFormat), value);
            }
        }

        [DefaultValue(6)]
        [XmlAttribute("numericFormatData")]
        public int NumericFormatData
        {
            get { return numericFormatData; }
            set
            {
                // Zero is allowed; only negative values throw.
                if (value < 0)
                {
                    throw new InvalidOperationException();
                }
                numericFormatData = value;
            }
        }

        [XmlIgnore]
        public PlateControlPosShape PosShape { get; set; }

        [DefaultValue("Circle")]
        [XmlAttribute("posShape")]
        public string PosShapeStr
        {
            get { return PosShape.ToString(); }
            set { PosShape = (PlateControlPosShape)Enum.Parse(typeof(PlateControlPosShape), value); }
        }

        [XmlAttribute("displayHeaders")]
        [DefaultValue(true)]
        public bool DisplayHeaders { get; set; }

        [XmlAttribute("posOuterSize")]
        [DefaultValue(20)]
        public int PosOuterSize
        {
            get { return posOuterSize; }
            set
            {
                // Unlike the other range checks, this one throws PlateXmlFormatException. Valid
                // values are 0 to 100 inclusive.
                if (value < 0 || value > 100)
                {
                    throw new PlateXmlFormatException("PosOuterSize out of range.");
                }
                posOuterSize = value;
            }
        }

        [XmlIgnore]
        public Cursor PosMouseCursor { get; set; }

        [DefaultValue("Arrow")]
        [XmlAttribute("posMouseCursor")]
        public string PosMouseCursorStr
        {
            get { return posMouseCursorStr; }
            set
            {
                // The name is stored before it is parsed. If setPosMouseCursor throws,
                // PosMouseCursorStr already returns the rejected name while PosMouseCursor keeps
                // its old cursor.
                posMouseCursorStr = value;
                setPosMouseCursor(value);
            }
        }

        [XmlIgnore]
        public FontFamily FontFamily { get; set; }

        [DefaultValue("Calibri")]
        [XmlAttribute("FontFamily")]
        public string FontFamilyStr
        {
            get { return FontFamily.ToString(); }
            set { FontFamily = new FontFamily(value); }
        }

        [XmlIgnore]
        public bool BatchMode { get; set; }

        [XmlIgnore]
        public Color HeaderColour { get; set; }

        [DefaultValue("Transparent")]
        [XmlAttribute("headerColour")]
        public string HeaderColourStr
        {
            get
            {
                // A header whose name comes back as LightGray, the constructor default, is written
                // as "Transparent". That equals the DefaultValue, so the attribute is left out and
                // a reload restores LightGray from the constructor.
                string temp = ColourTransformer.GetColorNameFromHex(HeaderColour.ToString());
                return temp == "LightGray" ? "Transparent" : temp;
            }
            set
            {
                // Only the header colour is checked with CanParse before conversion. The other
                // colour setters pass the value straight to GetColorFromName.
                if (!ColourTransformer.CanParse(value))
                {
                    throw new InvalidOperationException();
                }
                HeaderColour = ColourTransformer.GetColorFromName(value);
            }
        }

        [XmlIgnore]
        public Color PlateColour { get; set; }

        [DefaultValue("LightGray")]
        [XmlAttribute("plateColour")]
        public string PlateColourStr
        {
            get { return ColourTransformer.GetColorNameFromHex(PlateColour.ToString()); }
            set
            {
                PlateColour = ColourTransformer.GetColorFromName(value);
            }
        }

        [XmlIgnore]
        public Color BackgroundColour { get; set; }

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
            get { return fontSizeTarget; }
            set
            {
                // Values below 0.01 throw. For example, 0.005 is rejected and 0.01 is accepted.
                if (value < MinimalFontSize)
                {
                    throw new InvalidOperationException();
                }
                fontSizeTarget = value;
            }
        }

        [XmlIgnore]
        public Color DataColour
        {
            get { return innerDataColour; }
            set
            {
                innerDataColour = value;
                // The static default is shared by every PlateData. With two plates alive, the one
                // assigned last decides the default data colour for all elements.
                BaseDataElement.DefaultDataColour = innerDataColour;
            }
        }

        [DefaultValue("Black")]
        [XmlAttribute("dataColour")]
        public string DataColourStr
        {
            // Invariant culture keeps the hex text independent of the user's locale before it is
            // mapped back to a name.
            get { return ColourTransformer.GetColorNameFromHex(DataColour.ToString(CultureInfo.InvariantCulture)); }
            set
            {
                DataColour = ColourTransformer.GetColorFromName(value);
            }
        }

        [XmlIgnore]
        public SelectingMode SelectionMode { get; set; }

        [DefaultValue("None")]
        [XmlAttribute("selectionMode")]
        public string SelectionModeStr
        {
            get { return SelectionMode.ToString(); }
            set
            {
                SelectionMode = (SelectingMode)Enum.Parse(typeof(SelectingMode), value);
            }
        }

        [XmlIgnore]
        public String PlateControlXML
        {
            // Serializes the whole object again on every read. Returns null if serialization
            // fails.
            get { return GetTextXML(); }
        }

        [XmlIgnore]
        public Color SelectedColour { get; set; }

        [XmlIgnore]
        public Color HighlightedColour { get; set; }

        [XmlIgnore]
        public int HoverTextInterval
        {
            get { return hoverTextInterval; }
            set
            {
                // Zero is accepted; only negative intervals throw.
                if (value < 0)
                {
                    throw new InvalidOperationException();
                }
                hoverTextInterval = value;
            }
        }

        [XmlIgnore]
        public bool ZScale { get; set; }

        [XmlIgnore]
        public bool Outline { get; set; }

        #endregion props of PlateData

        #region functions of PlateData

        public virtual void Save(string strFilename)
        {
            // XmlTextWriter creates or overwrites the file at this path and writes UTF-8.
            XmlWriter xmlWriter = new XmlTextWriter(strFilename,
                                                    Encoding.UTF8);
            try
            {
                // GetType() is used so that the subclass's own serialized members are written as
                // well as these base attributes.
                XmlSerializer ser = new XmlSerializer(GetType());
                // A namespace set holding one empty name stops XmlSerializer from adding its
                // default xsi and xsd namespace declarations to the root element.
                var ns = new XmlSerializerNamespaces(new[]
                            {new XmlQualifiedName("")});
                ser.Serialize(xmlWriter, this, ns);
            }
            finally
            {
                // Serialization failures are passed on to the caller after the writer is closed.
                xmlWriter.Close();
            }
        }

        protected static void RemoveBaseAttributes(BaseDataElement element)
        {
            // These are the same values the getters report for an absent position. A cleared
            // element therefore looks like one that was never set, and its Transparent DataColour
            // makes GetPosDataColour fall back to the plate colour.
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

        public abstract void RemoveAllPoints();

        public abstract void RemoveAttributes();

        public abstract int PointsCount();

        /// <summary>
        /// Clears only the four state flags; colours and hover text are not points' concern here.
        /// </summary>
        protected static void RemovePointAttributes(IBasicPoint point)
        {
            point.IsCrossed = false;
            point.IsFlagged = false;
            point.IsHighlighted = false;
            point.IsSelected = false;
        }

        /// <summary>
        /// Subclasses that hold this kind of data override it; otherwise any call throws.
        /// </summary>
        public virtual void SetPointNumeric(uint uPosition, double dData)
        {
            throw new InvalidOperationException();
        }

        public virtual void SetPointString(uint uPosition, string sData)
        {
            throw new InvalidOperationException();
        }

        public virtual void AddPointXY(uint uPosition, double dX, double dY)
        {
            throw new InvalidOperationException();
        }

        public virtual void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Accepts either a file path or the XML text itself. The result comes back fully
        /// validated, or one of FileNotFoundException or PlateXmlFormatException is thrown.
        /// </summary>
        public static PlateData Load(string path)
        {
            Type type = null;

            PlateData result;
            XmlReader xmlReader;
            MemoryStream stream = null;
            // Any argument containing '<' is treated as XML content; all others are treated as
            // file paths.
            if (!path.Contains("<"))
            {
                try
                {
                    if (!File.Exists(path))
                    {
                        throw new FileNotFoundException("File not found");
                    }
                    // Setting XmlResolver to null keeps the reader from fetching external DTDs or
                    // entities.
                    xmlReader = new XmlTextReader(path) { XmlResolver = null }; // file
                }
                catch (FileNotFoundException)
                {
                    // A missing file is reported as FileNotFoundException; any other failure while
                    // opening becomes PlateXmlFormatException.
                    throw new FileNotFoundException("File not found");
                }
                catch (Exception)
                {
                    throw new PlateXmlFormatException("Xml has corrupted structure");
                }
            }
            else
            {
                try
                {
                    // The XML text is encoded as UTF-8 bytes so that XmlTextReader can read it as
                    // a stream.
                    stream = new MemoryStream(Encoding.UTF8.GetBytes(path));
                    xmlReader = new XmlTextReader(stream) { XmlResolver = null }; // string
                }
                catch (FileNotFoundException)
                {
                    throw new FileNotFoundException("File not found");
                }
                catch (Exception)
                {
                    throw new PlateXmlFormatException("Xml has corrupted structure");
                }
            }

            //Chekc that root element exists
            try
            {
                // MoveToContent positions the reader on the first content node, and ReadToFollowing
                // moves on to the first "plateControl" element when that node is not it; its
                // attributes are checked below.
                xmlReader.MoveToContent();
                if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "plateControl")
                    xmlReader.ReadToFollowing("plateControl");
            }
            catch (Exception) { throw new PlateXmlFormatException("Xml has corrupted structure"); }

            // Required attributes are checked on the raw reader before deserializing: dataType,
            // positionsDown and positionsAcross, plus XYZMaxX and XYZMaxY for XYZList. Only their
            // presence is checked here; their values are validated by the property setters during
            // deserialization.
            string sAttributeName = "dataType";

            if (xmlReader.GetAttribute(sAttributeName) == null)
                throw new PlateXmlFormatException("There is no required attributes");
            PlateControlDataType dataType;
            try
            {
                dataType = (PlateControlDataType) Enum.Parse(typeof(PlateControlDataType), xmlReader.GetAttribute(sAttributeName));
            }
            catch (ArgumentException) { throw new PlateXmlFormatException("Xml has corrupted structure"); }

            sAttributeName = "positionsDown";
            if (xmlReader.GetAttribute(sAttributeName) == null)
                throw new PlateXmlFormatException("There is no required attributes");

            sAttributeName = "positionsAcross";
            if (xmlReader.GetAttribute(sAttributeName) == null)
                throw new PlateXmlFormatException("There is no required attributes");

            if (dataType == PlateControlDataType.XYZList)
            {
                sAttributeName = "XYZMaxX";
                if (xmlReader.GetAttribute(sAttributeName) == null)
                    throw new PlateXmlFormatException("There is no required attributes");

                sAttributeName = "XYZMaxY";
                if (xmlReader.GetAttribute(sAttributeName) == null)
                    throw new PlateXmlFormatException("There is no required attributes");
            }

            // Numeric and Textual both deserialize as PlateDataNumeric. Any other enum value
            // leaves type null, which leads to the PlateXmlFormatException below.
            switch (dataType)
            {
                case PlateControlDataType.Numeric:
                    type = typeof(PlateDataNumeric);
                    break;
                case PlateControlDataType.Textual:
                    type = typeof(PlateDataNumeric);
                    break;
                case PlateControlDataType.XYList:
                    type = typeof(PlateDataXY);
                    break;
                case PlateControlDataType.XYZList:
                    type = typeof(PlateDataXYZ);
                    break;
            }

            try
            {
                if (type != null)
                {
                    XmlSerializer mySerializer = new XmlSerializer(type);
                    // Deserializes from the reader's current position on the plateControl element.
                    // The property setters run here, so, for example, positionsDown="800" fails
                    // inside this call.
                    result = (PlateData)mySerializer.Deserialize(xmlReader);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                else
                {
                    throw new PlateXmlFormatException("Xml has corrupted structure");
                }
            }
            catch (Exception)
            {
                // Every deserialization failure, including a setter's range exception, is reported
                // with this single message.
                throw new PlateXmlFormatException("Xml has corrupted structure");
            }

            xmlReader.Close();
            // The loaded point count must not exceed the grid size. For example, a plate of 8 down
            // and 12 across accepts at most 96.
            if (result.PointsCount() > result.PositionsDown * result.PositionsAcross)
            {
                throw new PlateXmlFormatException("Xml has corrupted structure");
            }

            if (result.PlateControlDataType == PlateControlDataType.XYList)
            {
                // Points are sorted first, because the check below reads the last point of each
                // position.
                try
                {
                    ((PlateDataXY)result).SortPoints();
                }
                catch (InvalidOperationException)
                {
                    throw new PlateXmlFormatException("Xml has corrupted structure");
                }

                // Each position needs an ID greater than zero. After sorting, its last point's Num
                // must equal its point count; for example, three points must end with Num 3.
                for (int i = 0; i < ((PlateDataXY)result).Positions.Count; i++)
                {
                    if (((PlateDataXY)result).Positions[i].ID <= 0)
                    {
                        throw new PlateXmlFormatException("There is no required attributes");
                    }
                    int index = ((PlateDataXY)result).Positions[i].PointsCount;
                    if (index > 0 && ((PlateDataXY)result).Positions[i].PointsCount != ((PlateDataXY)result).Positions[i].Points[index - 1].Num)
                    {
                        throw new PlateXmlFormatException("Xml has corrupted structure");
                    }

                    for (int j = 0; j < ((PlateDataXY)result).Positions[i].PointsCount; j++)
                    {
                        // Each point must have had X, Y and Num set from the XML, as shown by its
                        // three WasChanged flags.
                        if (!((PlateDataXY)result).Positions[i].Points[j].XWasChanged ||
                            !((PlateDataXY)result).Positions[i].Points[j].YWasChanged ||
                            !((PlateDataXY)result).Positions[i].Points[j].NumWasChanged)
                        {
                            throw new PlateXmlFormatException("Xml has corrupted structure");
                        }
                    }
                }
            }
            else if (result.PlateControlDataType == PlateControlDataType.XYZList)
            {
                // For XYZ plates, each Num must lie in 1 to the point count. X must lie in 1 to
                // XYZMaxX and Y in 1 to XYZMaxY; with XYZMaxX of 4, a point at X 5 or X 0 is
                // rejected.
                for (int i = 0; i < ((PlateDataXYZ)result).Positions.Count; i++)
                {
                    if (((PlateDataXYZ)result).Positions[i].ID <= 0)
                    {
                        throw new PlateXmlFormatException("There is no required attributes");
                    }
                    for (int j = 0; j < ((PlateDataXYZ)result).Positions[i].Points.Count; j++)
                    {
                        if (((PlateDataXYZ)result).Positions[i].Points[j].Num <= 0 || ((PlateDataXYZ)result).Positions[i].Points[j].Num > ((PlateDataXYZ)result).Positions[i].Points.Count)
                        {
                            throw new PlateXmlFormatException("There is no required attributes");
                        }
                        if (((PlateDataXYZ)result).Positions[i].Points[j].X > ((PlateDataXYZ)result).XYZMaxX ||
                            ((PlateDataXYZ)result).Positions[i].Points[j].X < 1 ||
                            ((PlateDataXYZ)result).Positions[i].Points[j].Y > ((PlateDataXYZ)result).XYZMaxY ||
                            ((PlateDataXYZ)result).Positions[i].Points[j].Y < 1)
                        {
                            throw new PlateXmlFormatException("Xml has corrupted structure");
                        }
                    }
                }
            }
            else
            {
                // Numeric and Textual plates only need a positive ID on every position.
                for (int i = 0; i < ((PlateDataNumeric)result).Positions.Count; i++)
                {
                    if (((PlateDataNumeric)result).Positions[i].ID <= 0)
                    {
                        throw new PlateXmlFormatException("There is no required attributes");
                    }
                }
            }

            if (result.PlateControlDataType == PlateControlDataType.XYList ||
                result.PlateControlDataType == PlateControlDataType.XYZList)
            {
                // XY and XYZ plates are always shown as squares, whatever posShape the XML gave.
                result.PosShape = PlateControlPosShape.Square;
            }

            return result;
        }

        public void SetOuterColour(uint uPosition, Color newOuterColour)
        {
            // PositionIsNotNull also range-checks the position, so an out-of-range position throws
            // before anything is created. A valid but absent position is created first, which
            // makes GetBaseDataPosition return an element to write to.
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).ColourOuter = newOuterColour;
        }

        public void SetInnerColour(uint uPosition, Color newInnerColour)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).ColourInner = newInnerColour;
        }

        public void SetPosDataColour(uint uPosition, Color newPosDataColour)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).DataColour = newPosDataColour;
        }

        public void SetPosHoverText(uint uPosition, string newHoverText)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).HoverText = newHoverText;
        }

        public void SetPosIsCrossed(uint uPosition, bool isCrossed)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).IsCrossed = isCrossed;
        }

        public void SetPosIsFlagged(uint uPosition, bool isFlagged)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).IsFlagged = isFlagged;
        }

        public void SetPosIsHighlighted(uint uPosition, bool isHighlighted)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).IsHighlighted = isHighlighted;
        }

        public void SetPosIsSelected(uint uPosition, bool isSelected)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).IsSelected = isSelected;
        }

        public void SetPosIsFlashing(uint uPosition, bool isFlashing)
        {
            if (!PositionIsNotNull(uPosition))
            {
                addNewPositionByNumber(uPosition);
            }
            GetBaseDataPosition(uPosition).IsFlashing = isFlashing;
        }

        /// <summary>
        /// Absent positions report Transparent, the same value RemoveBaseAttributes writes.
        /// </summary>
        public Color GetOuterColour(uint uPosition)
        {
            return PositionIsNotNull(uPosition) ? GetBaseDataPosition(uPosition).ColourOuter : Colors.Transparent;
        }

        /// <summary>
        /// Absent positions report White, the same value RemoveBaseAttributes writes.
        /// </summary>
        public Color GetInnerColour(uint uPosition)
        {
            return PositionIsNotNull(uPosition) ? GetBaseDataPosition(uPosition).ColourInner : Colors.White;
        }

        public Color GetPosDataColour(uint uPosition)
        {
            // Resolves the colour in three steps. The position's own colour is used unless it is
            // Transparent, then the plate's DataColour unless that is Transparent, and otherwise
            // Black. For example, a position set to Transparent on a plate whose DataColour is Red
            // returns Red.
            if (PositionIsNotNull(uPosition) && GetBaseDataPosition(uPosition).DataColour != Colors.Transparent)
            {
                return GetBaseDataPosition(uPosition).DataColour;
            }
            return DataColour == Colors.Transparent ? Colors.Black : DataColour;
        }

        /// <summary>
        /// Virtual so that subclasses can build hover text from their own data; the base version
        /// returns only the stored text, or null when the position is absent.
        /// </summary>
        public virtual string GetPosHoverText(uint uPosition)
        {
            return PositionIsNotNull(uPosition) ? GetBaseDataPosition(uPosition).HoverText : null;
        }

        public bool GetPosIsCrossed(uint uPosition)
        {
            // Absent positions count as false. Out-of-range positions throw through
            // PositionIsNotNull, as in the other getters.
            return (PositionIsNotNull(uPosition) && GetBaseDataPosition(uPosition).IsCrossed);
        }

        public bool GetPosIsFlagged(uint uPosition)
        {
            return (PositionIsNotNull(uPosition) && GetBaseDataPosition(uPosition).IsFlagged);
        }

        public bool GetPosIsHighlighted(uint uPosition)
        {
            return (PositionIsNotNull(uPosition) && GetBaseDataPosition(uPosition).IsHighlighted);
        }

        public bool GetPosIsSelected(uint uPosition)
        {
            return (PositionIsNotNull(uPosition) && GetBaseDataPosition(uPosition).IsSelected);
        }

        public bool GetPosIsFlashing(uint uPosition)
        {
            return (PositionIsNotNull(uPosition) && GetBaseDataPosition(uPosition).IsFlashing);
        }

        //----------------------Work with points for xmllist and xmlxyzlist

        public virtual void SetPointIsCrossed(uint uPosition, int num, bool isCrossed)
        {
            // Point-level flags exist only for XY and XYZ data; types that do not override these
            // methods reject every call.
            throw new InvalidOperationException();
        }

        public virtual void SetPointIsFlagged(uint uPosition, int num, bool isFlagged)
        {
            throw new InvalidOperationException();
        }

        public virtual void SetPointIsHighlighted(uint uPosition, int num, bool isHighlighted)
        {
            throw new InvalidOperationException();
        }

        public virtual void SetPointIsSelected(uint uPosition, int num, bool isSelected)
        {
            throw new InvalidOperationException();
        }

        public virtual bool GetPointIsCrossed(uint uPosition, int num)
        {
            throw new InvalidOperationException();
        }

        public virtual bool GetPointIsFlagged(uint uPosition, int num)
        {
            throw new InvalidOperationException();
        }

        public virtual bool GetPointIsHighlighted(uint uPosition, int num)
        {
            throw new InvalidOperationException();
        }

        public virtual bool GetPointIsSelected(uint uPosition, int num)
        {
            throw new InvalidOperationException();
        }

        //------------------------Work with points --end   ---------------------

        public bool PositionIsNotNull(uint uPosition)
        {
            // The element lookup runs before the range check, so an existing element is reported
            // without checking the bounds. Only when no element is found are positions outside 1
            // to PositionsAcross × PositionsDown rejected; for example, position 97 on a 12 × 8
            // plate throws, while 0 always throws.
            if (!isFromXml && GetBaseDataPosition(uPosition) != null)
            {
                return true;
            }
            if (!isFromXml)
            {
                if (uPosition == 0 || uPosition > PositionsAcross * PositionsDown)
                {
                    throw new ArgumentOutOfRangeException("uPosition");
                }
            }
            return false;
        }

        // Load data in the obj
        internal void LoadParameterFromObject(PlateData oldDataObject)
        {
            //Properties
            PositionsAcross = oldDataObject.PositionsAcross;
            // Each assignment goes through its setter, so the old object's values face the same
            // range checks and side effects. DataColour, for example, rewrites the shared static
            // default.
            PositionsDown = oldDataObject.PositionsDown;
            PlateControlDataType = oldDataObject.PlateControlDataType;
            NumericFormat = oldDataObject.NumericFormat;
            NumericFormatData = oldDataObject.NumericFormatData;
            PosShape = oldDataObject.PosShape;
            DisplayHeaders = oldDataObject.DisplayHeaders;
            PosOuterSize = oldDataObject.PosOuterSize;
            PosMouseCursor = oldDataObject.PosMouseCursor;
            DataColour = oldDataObject.DataColour;
            SelectionMode = oldDataObject.SelectionMode;
            PlateColour = oldDataObject.PlateColour;
            HeaderColour = oldDataObject.HeaderColour;
            FontFamily = oldDataObject.FontFamily;
            FontSizeTarget = oldDataObject.FontSizeTarget;
            BatchMode = oldDataObject.BatchMode;
            // Runs last, after the grid size and data type have been copied, so the subclass adds
            // positions against the new dimensions.
            addEmptyPositions(oldDataObject);
        }

        /// <summary>
        /// Returns null for a position that has no element; PositionIsNotNull depends on this.
        /// </summary>
        internal abstract BaseDataElement GetBaseDataPosition(uint pos);
        internal abstract BaseDataElement GetBaseDataPositionByNumber(int num);
        internal abstract int positionsCount { get; }
        protected abstract void addEmptyPositions(PlateData oldDataObject);
        /// <summary>
        /// Must leave an element in place for the given position, because every SetPos method reads
        /// it back right after this call.
        /// </summary>
        protected abstract void addNewPositionByNumber(uint uPosition);

        private string GetTextXML()
        {
            MemoryStream memStreamToXML = new MemoryStream();
            // Unlike Save, no empty namespace set is passed, so the xsi and xsd declarations stay
            // in this text.
            XmlTextWriter xmlWriter = new XmlTextWriter(memStreamToXML, Encoding.UTF8);
            try
            {
                var ser = new XmlSerializer(GetType());
                ser.Serialize(xmlWriter, this);

                // The serialized bytes are read back into an XmlDocument, and its InnerXml is
                // returned as one string.
                XmlDocument doc = new XmlDocument();
                memStreamToXML.Seek(0, SeekOrigin.Begin);
                var xmlReader = new XmlTextReader(memStreamToXML);
                doc.Load(xmlReader);

                memStreamToXML.Close();
                xmlWriter.Close();
                xmlReader.Close();

                return doc.InnerXml;
            }
            catch
            {
                // Any failure during serialization or reparsing gives null, not an exception. On
                // this path the streams are not closed here.
                return null;
            }
        }

        private void setPosMouseCursor(String value)
        {
            //Standard cursors
            if (value == Cursors.Arrow.ToString() ||
                value == Cursors.Hand.ToString() ||
                value == Cursors.IBeam.ToString() ||
                value == Cursors.SizeNS.ToString() ||
                value == Cursors.SizeWE.ToString() ||
                value == Cursors.Wait.ToString())
            {
                // The six standard names are turned back into Cursor objects by the WPF
                // CursorConverter.
                var standardCursor = new CursorConverter();
                PosMouseCursor = (Cursor)standardCursor.ConvertFrom(value);
            }
            else
            {
                //Special cursors
                if (value == "Eraser")
                {
                    // The two named custom cursors are built from byte resources. Any other name
                    // throws InvalidOperationException.
                    MemoryStream streamEraser = new MemoryStream(PlateResources.eraser);
                    PosMouseCursor = new Cursor(streamEraser);
                    streamEraser.Close();
                }
                else if (value == "Stylus")
                {
                    MemoryStream streamStylus = new MemoryStream(PlateResources.stylus);
                    PosMouseCursor = new Cursor(streamStylus);
                    streamStylus.Close();
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        #endregion functions of PlateData
    }
}
