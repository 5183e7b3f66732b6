/*
 * Lays out a plate of positions as a WPF grid with one header row and one header column, and
 * addresses each position by a 1-based ID that getRealIndex maps to an index in the grid's
 * children. Load copies settings from a PlateData object, builds the headers from a template
 * Header2D and one square or circle control per position, then applies numeric formatting,
 * selection and cursors. While BatchMode is true, most setters and per-position Set methods drop
 * their value and only raise IsDirty. Mouse entry on any child is resolved into a location type
 * and ID, and raised through the static MouseOver handler when either changes. Further helpers fit
 * font sizes to the position size, animate zoom transforms and build rectangular, row-wise and
 * column-wise selections from two IDs.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NormeRex.Desktop.PlateControl.ApplicationConfigReader;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.Desktop.PlateControl.NumericFormats;
using NormeRex.Desktop.PlateControl.PlateControlData;
using NormeRex.Desktop.PlateControl.PlateControlData.Element;
using StringAlignment = System.Drawing.StringAlignment;
using MessageBox = System.Windows.MessageBox;
using TextRenderer = System.Windows.Forms.TextRenderer;
using Cursors = System.Windows.Input.Cursors;
using Cursor = System.Windows.Input.Cursor;

#endregion

namespace NormeRex.Desktop.PlateControl.Control2D
{
    /// <summary>
    /// Children are added strictly row by row through Add, so the child at index r * Columns + c
    /// sits in grid row r and column c. Row 0 and column 0 hold headers, and every other cell holds
    /// one position control whose ID counts from 1 in reading order.
    /// </summary>
    internal class TableStyleGrid : UserControl
    {
        /// <summary>
        /// Static, so one handler is shared by every instance; Position_MouseEnter invokes it with
        /// the location type and iData.
        /// </summary>
        internal static LocationType.LocationMouseOverEventHandler MouseOver;
        /// <summary>
        /// Shared by all instances together with lastIData; Position_MouseEnter compares against
        /// both and raises MouseOver only when one of them differs.
        /// </summary>
        private static Enumerations.LocationType lastLocationType;
        /// <summary>
        /// Set to -1 by IsOnPlate = false, so the next mouse entry reporting any non-negative ID
        /// differs from it and raises MouseOver.
        /// </summary>
        private static int lastIData;

        /// <summary>
        /// Sole content of the control, assigned in the constructor; every header and position
        /// lives in its children.
        /// </summary>
        private readonly Grid mainGrid = new Grid();
        /// <summary>
        /// Read once in the constructor; ZoomFactor, both transform times, PositionsSize and
        /// several static Basic2DPlate settings come from it.
        /// </summary>
        private ApplicationConfigReader.ApplicationConfigReader appConfigReader;
        /// <summary>
        /// Position counts taken from PlateData, without the header row and column; Rows and
        /// Columns are each one larger.
        /// </summary>
        private int columnsCount;
        /// <summary>
        /// Next cell that Add fills; Add advances the column first, and Clear resets both counters
        /// to 0.
        /// </summary>
        private int currentColumn;
        private int currentRow;
        private Color dataColour;
        private bool displayHeaders;
        /// <summary>
        /// IDs of flashing positions, kept free of duplicates by FillPositions and
        /// SetPosIsFlashing; Flashing walks this list.
        /// </summary>
        private List<int> flashingList;
        private FontFamily fontFamily;
        private double fontSizeTarget;
        private Color headerColour;
        private double headerFontSize;
        /// <summary>
        /// IDs collected while the cells are built; makeCellsList passes them to DoHighlight once
        /// the whole grid exists.
        /// </summary>
        private List<int> highlightedList;
        private NumericFormat numericFormat;
        /// <summary>
        /// Defaults to 6 until Load reads a value for numeric plates; passed with numericFormat to
        /// NumericalFormatting.FormatStringValue.
        /// </summary>
        private int numericFormatData = 6;
        /// <summary>
        /// Template header. makeCellsList sets its text, border and thickness, builds each real
        /// Header2D from it and then resets it; its ForegroundColour also paints the background of
        /// every position.
        /// </summary>
        private Header2D oneTableControl;
        private PlateControlDataType plateControlDataType;
        private PointDataType pointData;
        private bool pointMode;
        private uint pointNum;
        private PlateControlPosShape posShape;
        private bool relativeCharts;
        private int rowsCount;
        private int viewTransformTime;
        private int viewTransformTimeZoom;
        /// <summary>
        /// XYZ axis maxima from PlateDataXYZ; ResetPointsXYZ reapplies them whenever it reloads a
        /// position.
        /// </summary>
        private int xYZMaxX;
        private int xYZMaxY;
        /// <summary>
        /// IDs marked selected in the data; Load selects each one after the grid is built and
        /// BatchMode is off.
        /// </summary>
        private List<int> singleSelectionFigure;
        /// <summary>
        /// Custom selection tooltip. While it is empty, SetSelectionToolTip generates a range name
        /// instead.
        /// </summary>
        private string selectedHoverText;

        /// <summary>
        /// Config is read first, so PositionsSize is known by the time Load sizes the rows and
        /// columns.
        /// </summary>
        internal TableStyleGrid()
        {
            SetParamsFromAppConfig();
            Content = mainGrid;
        }

        /// <summary>
        /// The getter counts row definitions, header row included. The setter appends that many
        /// definitions without removing existing ones, so setTableSize clears them first.
        /// </summary>
        internal int Rows
        {
            get { return mainGrid.RowDefinitions.Count; }
            set
            {
                for (var i = 0; i < value; i++)
                {
                    var row = new RowDefinition();

                    // With headers hidden, the header row keeps a 0.01 track rather than being
                    // removed, so grid row indexes and the child index arithmetic stay the same.
                    if (!displayHeaders && i == 0)
                    {
                        row.Height = new GridLength(0.01);
                    }
                    else
                    {
                        row.Height = new GridLength(PositionsSize);
                    }
                    mainGrid.RowDefinitions.Add(row);
                }
            }
        }

        /// <summary>
        /// Same rule as Rows: the count includes the header column, and the setter only appends
        /// definitions.
        /// </summary>
        internal int Columns
        {
            get { return mainGrid.ColumnDefinitions.Count; }
            set
            {
                for (var i = 0; i < value; i++)
                {
                    var column = new ColumnDefinition();

                    if (!displayHeaders && i == 0)
                    {
                        column.Width = new GridLength(0.01);
                    }
                    else
                    {
                        column.Width = new GridLength(PositionsSize);
                    }

                    mainGrid.ColumnDefinitions.Add(column);
                }
            }
        }

        /// <summary>
        /// Write-only. Values of 0 or less are ignored; a positive value is applied to every
        /// Header2D child but not to positions.
        /// </summary>
        internal double HeaderFontSize
        {
            set
            {
                if (value > 0)
                {
                    headerFontSize = value;
                    if (headerFontSize == 0)
                    {
                        headerFontSize = PlateData.MinimalFontSize;
                    }
                    for (var i = 0; i < mainGrid.Children.Count; i++)
                    {
                        if (mainGrid.Children[i] is Header2D)
                        {
                            ((Header2D)mainGrid.Children[i]).TextSize = headerFontSize;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The configured percentage divided by 100, so 150 becomes 1.5.
        /// </summary>
        internal double ZoomFactor { get; private set; }

        internal double ViewTransformTime
        {
            get { return viewTransformTime; }
        }

        internal double ViewTransformTimeZoom
        {
            get { return viewTransformTimeZoom; }
        }

        /// <summary>
        /// When true, most setters and per-position Set methods discard their value and only set
        /// IsDirty; Load keeps it on while it builds the grid.
        /// </summary>
        internal bool BatchMode { get; set; }

        /// <summary>
        /// Raised when a value was discarded in batch mode; Load and redrawTable reset it to false
        /// after a full rebuild.
        /// </summary>
        internal bool IsDirty { get; set; }

        /// <summary>
        /// Write-only; in batch mode the new value is not stored, and only IsDirty is raised.
        /// </summary>
        internal PointDataType PointData
        {
            set
            {
                if (!BatchMode)
                {
                    pointData = value;
                    return;
                }

                IsDirty = true;
            }
        }

        internal uint PointNum
        {
            get { return pointNum; }
            set
            {
                if (!BatchMode)
                {
                    pointNum = value;
                    return;
                }

                IsDirty = true;
            }
        }

        /// <summary>
        /// Edge length of each row and column track, read from config; it sizes the grid and feeds
        /// the font-fit calculations.
        /// </summary>
        internal int PositionsSize { get; private set; }

        /// <summary>
        /// Percentage value copied from PlateData in Load and pushed to the static
        /// Basic2DPlate.PosOuterSize for each new plate; GetSquareFontSize shrinks the usable size
        /// by it, so 25 leaves 75 percent.
        /// </summary>
        internal int PosOuterSize { get; private set; }

        /// <summary>
        /// Outside batch mode it is applied through setCursors, which gives the grid this cursor
        /// and the headers an arrow.
        /// </summary>
        internal Cursor PosMouseCursor
        {
            set
            {
                if (!BatchMode)
                {
                    setCursors(value);
                    return;
                }
                IsDirty = true;
            }
        }

        /// <summary>
        /// The private getter lets GetMustRecalcSize compare a computed size against the stored
        /// target.
        /// </summary>
        internal double FontSizeTarget
        {
            private get { return fontSizeTarget; }
            set
            {
                if (!BatchMode)
                {
                    setFontSizeTarget(value);
                    return;
                }
                IsDirty = true;
            }
        }

        /// <summary>
        /// A stored target of 0 is reported as PlateData.MinimalFontSize, the same replacement
        /// SetTextSize makes.
        /// </summary>
        internal double FontSizeActual
        {
            get
            {
                if (fontSizeTarget == 0)
                {
                        return PlateData.MinimalFontSize;
                }
                else
                {
                        return fontSizeTarget;
                }
            }
        }

        /// <summary>
        /// Outside batch mode, storing the format immediately reformats the displayed text of every
        /// non-textual position.
        /// </summary>
        internal NumericFormat NumericFormat
        {
            set
            {
                if (!BatchMode)
                {
                    numericFormat = value;
                    SetNumericFormatDataChanges();
                    return;
                }
                IsDirty = true;
            }
        }

        internal int NumericFormatData
        {
            set
            {
                if (!BatchMode)
                {
                    numericFormatData = value;
                    SetNumericFormatDataChanges();
                    return;
                }
                IsDirty = true;
            }
        }

        /// <summary>
        /// The foreach casts each child to Control, so every header and position has to derive from
        /// Control for this loop to complete.
        /// </summary>
        internal FontFamily FontFamily
        {
            set
            {
                if (!BatchMode)
                {
                    fontFamily = value;
                    foreach (Control currentObject in mainGrid.Children)
                    {
                        currentObject.FontFamily = value;
                    }
                }
                else
                {
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// setNewDataColour overwrites any per-position text colours that were set earlier.
        /// </summary>
        internal Color DataColour
        {
            set
            {
                if (!BatchMode)
                {
                    dataColour = value;
                    setNewDataColour();
                    return;
                }

                IsDirty = true;
            }
        }

        /// <summary>
        /// Write-only static. Setting it to false clears the last seen ID, so the next mouse entry
        /// raises MouseOver even when it reports the same location.
        /// </summary>
        internal static bool IsOnPlate
        {
            set
            {
                if (!value)
                {
                    lastIData = -1;
                }
            }
        }

        /// <summary>
        /// Set as a side effect of GetLocationTypes: the position ID, the column number, the row
        /// number, or 0.
        /// </summary>
        internal int iData { get; set; }

        /// <summary>
        /// Makes MakeLabel return numeric row labels instead of letters; static, so it applies to
        /// every instance.
        /// </summary>
        internal static bool IsRackStyle { get; set; }
        /// <summary>
        /// One-shot flag: DoTransform uses a zero duration while it is set and then clears it.
        /// </summary>
        internal static bool NeedFastTransform { get; set; }

        internal Color HeaderColour
        {
            set
            {
                if (!BatchMode)
                {
                    headerColour = value;
                    setHeaderColour();
                }
                else
                {
                        IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Places the element in the next free cell and advances column by column, wrapping to the
        /// next row after the last column, so Columns must already be set. Returns the index from
        /// Children.Add, which equals the cell's row * Columns + column while every child since
        /// Clear came through here.
        /// </summary>
        internal int Add(UIElement element)
        {
            Grid.SetRow(element, currentRow);
            Grid.SetColumn(element, currentColumn);

            if (currentColumn < Columns - 1)
            {
                currentColumn++;
            }
            else
            {
                currentColumn = 0;
                currentRow++;
            }

            // Every child, header or position, reports mouse entry through Position_MouseEnter.
            element.MouseEnter += Position_MouseEnter;
            // Requires oneTableControl to have been created by initializeObjects before any plate
            // is added.
            if (element is Basic2DPlate)
            {
                ((Basic2DPlate)element).Background = new SolidColorBrush(oneTableControl.ForegroundColour);
            }
            return mainGrid.Children.Add(element);
        }

        /// <summary>
        /// Resets the fill counters and removes the children, but leaves row and column definitions
        /// in place.
        /// </summary>
        internal void Clear()
        {
            currentRow = 0;
            currentColumn = 0;
            if (mainGrid != null)
            {
            mainGrid.Children.Clear();
            }
        }

        /// <summary>
        /// Converts a 1-based position ID to its child index, skipping the header row and header
        /// column. With Columns = 13 (12 positions per row): ID 1 gives 1 + 13 + 0 = 14 (row 1,
        /// column 1); ID 12 gives 0 + 13 + 13 = 26, minus 1 for the last column, which is 25; ID 13
        /// gives 1 + 13 + 13 = 27 (row 2, column 1).
        /// </summary>
        internal int getRealIndex(int index)
        {
            var realIndex = index % (Columns - 1) + Columns + (index / (Columns - 1)) * Columns;
            if (index % (Columns - 1) == 0)
            {
                return realIndex - 1;
            }
            else
            {
                return realIndex;
            }
        }

        /// <summary>
        /// Turns an ID into its row letters. With 12 positions per row, ID 25 is row 3, so num = 67
        /// and the result is "C"; row 27 gives num = 91, so num2 = 1 and num = 0, which is raised
        /// to 65, giving "AA".
        /// </summary>
        private string getRow(int marker)
        {
            // IDs in the last column divide evenly, so the quotient is already the row; any other
            // ID needs one added.
            if (marker % (Columns - 1) == 0)
            {
                marker /= Columns - 1;
            }
            else
            {
                marker = (marker / (Columns - 1)) + 1;
            }
            var returnString = "";
            var num = marker + 64;
            var num2 = num / 91;
            num %= 91;
            if (num2 != 0)
            {
                returnString = returnString + ((char)(num2 + 64));
            }
            if (num < 64)
            {
                num += 65;
            }
            returnString = returnString + ((char)num);
            return returnString;
        }

        /// <summary>
        /// Returns the 1-based column number as text, and a remainder of 0 means the last column.
        /// With 12 per row, ID 24 gives "12" and ID 26 gives "2".
        /// </summary>
        private string getColumn(int pos)
        {
            pos %= Columns - 1;
            if (pos == 0)
                pos = Columns - 1;
            return pos.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Averages the column widths and scales the result by the position's column number. With
        /// headers and 13 columns of 30, column 3 gives 390 / 13 * 2.5 = 75; without headers the
        /// collapsed column is skipped, giving 360 / 12 * 1.51 = 45.3. ActualWidth stays 0 until
        /// layout has run, so earlier calls return 0.
        /// </summary>
        internal double GetCentrX(int element)
        {
            double centrX = 0;

            var first = 0;
            if (!displayHeaders)
            {
                first = 1;
            }
            for (var i = first; i < mainGrid.ColumnDefinitions.Count; i++)
            {
                centrX += mainGrid.ColumnDefinitions[i].ActualWidth;
            }
            if (displayHeaders)
            {
                centrX /= mainGrid.ColumnDefinitions.Count;
                centrX *= int.Parse(getColumn(element), CultureInfo.InvariantCulture) - 0.5;
            }
            else
            {
                centrX /= mainGrid.ColumnDefinitions.Count - 1;
                centrX *= int.Parse(getColumn(element), CultureInfo.InvariantCulture) - 1.49;
            }
            return centrX;
        }

        /// <summary>
        /// Applies the same averaging to rows, after reducing the ID to its 1-based row as getRow
        /// does. With headers and 9 rows of 30, ID 25 (row 3 at 12 per row) gives 270 / 9 * 2.49 =
        /// 74.7.
        /// </summary>
        internal double GetCentrY(int element)
        {
            double centrY = 0;

            var first = 0;
            if (!displayHeaders)
            {
                first = 1;
            }
            if (element % (Columns - 1) == 0)
            {
                element /= Columns - 1;
            }
            else
            {
                element = (element / (Columns - 1)) + 1;
            }

            for (var i = first; i < mainGrid.RowDefinitions.Count; i++)
            {
                centrY += mainGrid.RowDefinitions[i].ActualHeight;
            }
            if (displayHeaders)
            {
                centrY /= mainGrid.RowDefinitions.Count;
                centrY *= element - 0.51;
            }
            else
            {
                centrY /= mainGrid.RowDefinitions.Count - 1;
                centrY *= element - 1.49;
            }
            return centrY;
        }

        /// <summary>
        /// Applies to position controls only, since headers get their size from HeaderFontSize. A
        /// size of 0 is replaced by the minimum.
        /// </summary>
        internal void SetTextSize(double newTextSize)
        {
            if (newTextSize == 0)
            {
                newTextSize = PlateData.MinimalFontSize;
            }

            for (var i = 0; i < mainGrid.Children.Count; i++)
            {
                if (mainGrid.Children[i] is Basic2DPlate)
                {
                    ((Basic2DPlate)mainGrid.Children[i]).TextSize = newTextSize;
                }
            }
        }

        /// <summary>
        /// Several values go to static Basic2DPlate members, so each new instance overwrites them
        /// for all plates.
        /// </summary>
        private void SetParamsFromAppConfig()
        {
            appConfigReader = new ApplicationConfigReader.ApplicationConfigReader(CultureInfo.InvariantCulture);
            // The divisor is a double so the percentage keeps its fraction.
            ZoomFactor = appConfigReader.ZoomFactor / (double)100;
            viewTransformTime = appConfigReader.ViewTransformTime;
            viewTransformTimeZoom = appConfigReader.ViewTransformTimeZoom;
            Basic2DPlate.HoverTextInterval = appConfigReader.HoverTextInterval;
            Basic2DPlate.SelectedPointSize = appConfigReader.SelectedPointSize;
            Basic2DPlate.SelectedColour = appConfigReader.SelectedColour;
            Basic2DPlate.HighlightedColour = appConfigReader.HighlightedColour;
            PositionsSize = appConfigReader.PositionSize;
        }

        /// <summary>
        /// Each listed ID is converted with getRealIndex and must name an existing position,
        /// between 1 and the position count.
        /// </summary>
        internal void DoHighlight(List<int> highlightetList)
        {
            int i;
            for (var p = 0; p < highlightetList.Count; p++)
            {
                i = getRealIndex(highlightetList[p]);
                ((Basic2DPlate)mainGrid.Children[i]).MakeHighlight();
            }
        }

        /// <summary>
        /// Reapplies the flashing look to every listed position; it does nothing until Load has
        /// created the list.
        /// </summary>
        internal void Flashing(object sender, EventArgs e)
        {
            if (flashingList != null)
            {
                for (var i = 0; i < flashingList.Count; i++)
                {
                    var realIndex = getRealIndex(flashingList[i]);
                    ((Basic2DPlate)mainGrid.Children[realIndex]).MakeFlashing();
                }
            }
        }

        /// <summary>
        /// ID 0 is what GetLocationTypes treats as no position under the mouse, so it is ignored.
        /// </summary>
        internal void ChangeCursor(Cursor cursor, int currentID)
        {
            if (currentID == 0)
            {
                return;
            }
            var realIndex = getRealIndex(currentID);
            ((Basic2DPlate)mainGrid.Children[realIndex]).Cursor = cursor;
        }

        /// <summary>
        /// The loop bound (Columns - 1) * (Rows - 1) is the position count. Positions with no
        /// display text get the arrow cursor, and the rest get posCursor.
        /// </summary>
        internal void ResetCursors(Cursor posCursor)
        {
            for (var i = 1; i <= (Columns - 1) * (Rows - 1); i++)
            {
                var realIndex = getRealIndex(i);
                if (string.IsNullOrEmpty(((Basic2DPlate)mainGrid.Children[realIndex]).ControlText))
                {
                    ((Basic2DPlate)mainGrid.Children[realIndex]).Cursor = Cursors.Arrow;
                }
                else
                {
                    ((Basic2DPlate)mainGrid.Children[realIndex]).Cursor = posCursor;
                }
            }
        }

        /// <summary>
        /// The headers get an explicit arrow, so positions without a cursor of their own show the
        /// grid's cursor.
        /// </summary>
        private void setCursors(Cursor newCursor)
        {
            mainGrid.Cursor = newCursor;
            for (var i = 0; i < mainGrid.Children.Count; i++)
            {
                if (mainGrid.Children[i] is Header2D)
                {
                    ((Header2D)mainGrid.Children[i]).Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Bypasses BatchMode; RecalculatePositionFontSize calls it directly on redraw.
        /// </summary>
        private void setFontSizeTarget(double value)
        {
            fontSizeTarget = value;
            SetTextSize(fontSizeTarget);
        }

        /// <summary>
        /// BatchMode stays on while the fields are copied and the cells are built. It is switched
        /// off before numeric formatting, selection and cursors are applied, and IsDirty is cleared
        /// because the full rebuild covers anything that was discarded.
        /// </summary>
        internal void Load(PlateData plateDataObject)
        {
            BatchMode = true;

            rowsCount = plateDataObject.PositionsDown;
            columnsCount = plateDataObject.PositionsAcross;
            plateControlDataType = plateDataObject.PlateControlDataType;
            displayHeaders = plateDataObject.DisplayHeaders;
            dataColour = plateDataObject.DataColour;
            numericFormat = plateDataObject.NumericFormat;
            posShape = plateDataObject.PosShape;
            PosOuterSize = plateDataObject.PosOuterSize;
            fontSizeTarget = plateDataObject.FontSizeTarget;
            fontFamily = plateDataObject.FontFamily;

            // Has to run before the header colour and cell building below: it creates the template
            // header and replaces the selection, highlight and flash lists with empty ones.
            initializeObjects();

            // Transparent counts as unset and falls back to the plate colour; whichever colour is
            // chosen also becomes each position's background.
            if (plateDataObject.HeaderColour != Colors.Transparent)
            {
                oneTableControl.ForegroundColour = plateDataObject.HeaderColour;
            }
            else
            {
                oneTableControl.ForegroundColour = plateDataObject.PlateColour;
            }

            if (plateControlDataType == PlateControlDataType.XYList)
            {
                var currentObject = (PlateDataXY)plateDataObject;
                relativeCharts = currentObject.RelativeCharts;
                // The relative ranges are static on Basic2DPlate, so they are shared by every
                // plate control.
                if (relativeCharts)
                {
                    Basic2DPlate.RelativeXMax = currentObject.MaxX;
                    Basic2DPlate.RelativeXMin = currentObject.MinX;
                    Basic2DPlate.RelativeYMax = currentObject.MaxY;
                    Basic2DPlate.RelativeYMin = currentObject.MinY;
                }

                pointMode = currentObject.PointMode;
                // Point data is read only in point mode; otherwise the previous values remain.
                if (pointMode)
                {
                    pointData = currentObject.PointData;
                    pointNum = currentObject.PointNum;
                }
            }
            else if (plateControlDataType == PlateControlDataType.XYZList)
            {
                var currentObject = (PlateDataXYZ)plateDataObject;
                relativeCharts = currentObject.RelativeCharts;
                xYZMaxX = currentObject.XYZMaxX;
                xYZMaxY = currentObject.XYZMaxY;

                pointMode = currentObject.PointMode;
                if (pointMode)
                {
                    pointData = currentObject.PointData;
                    pointNum = currentObject.PointNum;
                }
            }

            if (columnsCount * rowsCount >= 0)
            {
                redrawTable(plateDataObject);
            }

            // Read only for numeric plates, after the cells are built; SetNumericFormatDataChanges
            // below still uses the new value.
            if (plateControlDataType == PlateControlDataType.Numeric)
            {
                numericFormatData = plateDataObject.NumericFormatData;
            }

            BatchMode = false;

            IsDirty = false;

            // Formats the display text of every position now that format and precision are final.
            SetNumericFormatDataChanges();
            // Passing false means a position that is already selected stays selected.
            for (var i = 0; i < singleSelectionFigure.Count; i++)
            {
                Select(singleSelectionFigure[i], false);
            }
            setCursors(plateDataObject.PosMouseCursor);
            Basic2DPlate.ModeOfSelecting = plateDataObject.SelectionMode;

            IsDirty = false;
        }

        /// <summary>
        /// The number is stored as current-culture text, which is what SetNumericFormatDataChanges
        /// parses later. The formatted result replaces ControlText only when the stored inner value
        /// is not empty.
        /// </summary>
        internal void SetPointNumeric(uint uPosition, double dData)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)]).SetInnerValue(dData.ToString(CultureInfo.CurrentCulture));
                ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)]).ToolTipText = dData.ToString(CultureInfo.CurrentCulture);

                var innerText = ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)]).InnerValue;
                if (!string.IsNullOrEmpty(innerText))
                {
                    ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)]).ControlText =
                        NumericalFormatting.FormatStringValue(
                            innerText,
                            numericFormatData,
                            numericFormat);
                }
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Textual positions keep their existing tooltip; every other type mirrors the value into
        /// it.
        /// </summary>
        internal void SetPointString(uint uPosition, string sData)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)]).SetInnerValue(sData);

                if (plateControlDataType != PlateControlDataType.Textual)
                {
                    ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)]).ToolTipText = sData;
                }
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Old points are cleared before the new list is set and drawn; newElement.ID has to be a
        /// valid position ID.
        /// </summary>
        internal void ResetPointsXY(XYDataElement newElement)
        {
            if (!BatchMode)
            {
                var realIndex = getRealIndex(newElement.ID);
                ((Basic2DPlate)mainGrid.Children[realIndex]).ClearPoints();
                ((Basic2DPlate)mainGrid.Children[realIndex]).SetPointsXY(newElement.Points);
                ((Basic2DPlate)mainGrid.Children[realIndex]).DrawXYListGraphics();
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Restores the stored XYZ axis maxima before drawing. In relative mode the static
        /// relative-by-points switch is turned on and maxZ is passed to the draw call.
        /// </summary>
        internal void ResetPointsXYZ(XYZDataElement newElement, double maxZ)
        {
            if (!BatchMode)
            {
                var realIndex = getRealIndex(newElement.ID);
                ((Basic2DPlate)mainGrid.Children[realIndex]).ClearPoints();
                ((Basic2DPlate)mainGrid.Children[realIndex]).SetPointsXYZ(newElement.Points);
                ((Basic2DPlate)mainGrid.Children[realIndex]).Xmax = xYZMaxX;
                ((Basic2DPlate)mainGrid.Children[realIndex]).Ymax = xYZMaxY;
                if (relativeCharts)
                {
                    Basic2DPlate.SetRelativeByPoints(true);
                    ((Basic2DPlate)mainGrid.Children[realIndex]).DrawXYZListGraphics(maxZ);
                }
                else
                {
                    ((Basic2DPlate)mainGrid.Children[realIndex]).DrawXYZListGraphics();
                }
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Only non-textual plates are reformatted. Values that fail double.TryParse, which uses
        /// the current culture like the stored values, keep their text, and NaN is shown as "-".
        /// </summary>
        private void SetNumericFormatDataChanges()
        {
            if (plateControlDataType != PlateControlDataType.Textual)
            {
                for (var i = 0; i < mainGrid.Children.Count; i++)
                {
                    if (mainGrid.Children[i] is Basic2DPlate)
                    {
                        var innerText = ((Basic2DPlate)mainGrid.Children[i]).InnerValue;
                        double num;
                        if (!string.IsNullOrEmpty(innerText) && double.TryParse(innerText, out num))
                        {
                            ((Basic2DPlate)mainGrid.Children[i]).ControlText =
                                double.IsNaN(num)
                                    ? "-"
                                    : NumericalFormatting.FormatStringValue(
                                        innerText,
                                        numericFormatData,
                                        numericFormat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts at 1, skipping the top-left header. Every other child is either a Header2D or a
        /// Basic2DPlate, which is why the else branch casts.
        /// </summary>
        private void setNewDataColour()
        {
            for (var i = 1; i < mainGrid.Children.Count; i++)
            {
                if (mainGrid.Children[i] is Header2D)
                {
                    ((Header2D)mainGrid.Children[i]).TextColour = dataColour;
                }
                else
                {
                    ((Basic2DPlate)mainGrid.Children[i]).TextColour = dataColour;
                }
            }
        }

        /// <summary>
        /// The SetPos methods share one pattern: outside batch mode they map the ID with
        /// getRealIndex and write to that position, and in batch mode they only set IsDirty.
        /// </summary>
        internal void SetOuterColour(int iPosition, Color newOuterColour)
        {
            if (!BatchMode)
            {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).OuterColour = newOuterColour;
            }
            else
            {
                IsDirty = true;
            }
        }

        internal void SetInnerColour(int iPosition, Color newInnerColour)
        {
            if (!BatchMode)
            {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).InnerColour = newInnerColour;
            }
            else
            {
                IsDirty = true;
            }
        }

        internal void SetPosDataColour(int iPosition, Color newPosDataColour)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).TextColour = newPosDataColour;
            }
            else
            {
                IsDirty = true;
            }
        }

        internal void SetPosHoverText(int iPosition, string newHoverText)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).ToolTipText = newHoverText;
            }
            else
            {
                IsDirty = true;
            }
        }

        internal void SetPosIsCrossed(int iPosition, bool isCrossed)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsCrossed = isCrossed;
            }
            else
            {
                IsDirty = true;
            }
        }

        internal void SetPosIsFlagged(int iPosition, bool isFlagged)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsFlagged = isFlagged;
            }
            else
            {
                IsDirty = true;
            }
        }

        internal void SetPosIsHighlighted(int iPosition, bool isHighlighted)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsHighlighted = isHighlighted;
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Keeps flashingList in step with the controls. A position is added and started only if it
        /// is not listed, and removed and restored through CheckColours only if it is, so repeating
        /// the same state does nothing.
        /// </summary>
        internal void SetPosIsFlashing(int iPosition, bool isFlashing)
        {
            if (BatchMode)
            {
                IsDirty = true;
                return;
            }

            var currentObject = (Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)];
            if (isFlashing)
            {
                if (!flashingList.Contains(iPosition))
                {
                    flashingList.Add(iPosition);
                    currentObject.MakeFlashing();
                }
            }
            else
            {
                if (flashingList.Contains(iPosition))
                {
                    flashingList.Remove(iPosition);
                    currentObject.CheckColours();
                }
            }
        }

        /// <summary>
        /// Called only from Load, so each reload discards the earlier selection, highlight and
        /// flash lists.
        /// </summary>
        private void initializeObjects()
        {
            oneTableControl = new Header2D
            {
                TextSize = fontSizeTarget,
                TextColour = dataColour,
                ControlSize = PositionsSize
            };

            singleSelectionFigure = new List<int>();
            highlightedList = new List<int>();
            flashingList = new List<int>();
        }

        /// <summary>
        /// Clear and setTableSize have to come before makeCellsList, so Add starts at cell (0, 0)
        /// on fresh definitions; the static relative flag is set before any plate draws.
        /// </summary>
        private void redrawTable(PlateData dataObject)
        {
            Clear();
            setTableSize();

            if (relativeCharts)
            {
                Basic2DPlate.SetRelative(true);
            }
            else
            {
                Basic2DPlate.SetRelative(false);
            }

            makeCellsList(dataObject);

            IsDirty = false;
        }

        /// <summary>
        /// One extra row and one extra column hold the headers.
        /// </summary>
        private void setTableSize()
        {
            mainGrid.RowDefinitions.Clear();
            mainGrid.ColumnDefinitions.Clear();
            Rows = rowsCount + 1;
            Columns = columnsCount + 1;
            setHeaderDependentSize();
        }

        /// <summary>
        /// Without headers, each collapsed track adds 0.01. With 8 rows and 12 columns of size 30,
        /// the grid is 270 by 390 with headers and 240.01 by 360.01 without.
        /// </summary>
        private void setHeaderDependentSize()
        {
            if (displayHeaders)
            {
                mainGrid.Height = Rows * PositionsSize;
                mainGrid.Width = Columns * PositionsSize;
            }
            else
            {
                mainGrid.Height = ((Rows - 1) * PositionsSize) + 0.01;
                mainGrid.Width = ((Columns - 1) * PositionsSize) + 0.01;
            }
        }

        /// <summary>
        /// Builds the children in exactly the order Add assigns cells. Row 0 is all column headers;
        /// each later row starts with its label header and is followed by positions numbered upward
        /// in reading order, so controlID matches what getRealIndex expects.
        /// </summary>
        private void makeCellsList(PlateData dataObject)
        {
            uint controlID = 0;
            for (var i = 0; i < Rows; i++)
            {
                if (i == 0)
                {
                    for (var j = 0; j < Columns; j++)
                    {
                        // The top-left header gets no border and no text. The last column header
                        // is unbordered but still shows its number, with a different thickness
                        // from the inner column headers.
                        if (j == 0 || j == Columns - 1)
                        { 
                            oneTableControl.IsBordered = false;
                            if (j == Columns -1 && j != 0){
                        	oneTableControl.Text = j.ToString(CultureInfo.InvariantCulture);
                    	}
                        }
                        else
                        {
                            oneTableControl.Text = j.ToString(CultureInfo.InvariantCulture);
                            oneTableControl.IsBordered = true;
                        }
                        if (j != 0)
                        {
                            if (j == Columns - 1)
                            {
                                oneTableControl.SetThickness(1, 0, 0, 0);
                            }
                            else
                            {
                                oneTableControl.SetThickness(0, 0, 1, 0);
                            }
                        }

                        oneTableControl.FontFamily = fontFamily;
                        oneTableControl.ControlSize = PositionsSize;
                        // Each header is built from the template after it is configured, and the
                        // template's thickness and text are then reset so they do not carry into
                        // the next header.
                        Add(new Header2D(oneTableControl));
                        oneTableControl.SetThickness(0, 0, 0, 0);
                        oneTableControl.Text = "";
                    }
                }
                else
                {
                    for (var j = 0; j < Columns; j++)
                    {
                        if (j == 0)
                        {
                            // Row labels come from MakeLabel: letters, or numbers in rack style.
                            oneTableControl.Text = MakeLabel(i);

                            oneTableControl.IsBordered = true;
                            // The last row header gets no extra thickness.
                            if (i != 0 && i != Rows - 1)
                            {
                                oneTableControl.SetThickness(0, 0, 0, 1);
                            }

                            oneTableControl.FontFamily = fontFamily;
                            oneTableControl.ControlSize = PositionsSize;
                            Add(new Header2D(oneTableControl));
                            oneTableControl.SetThickness(0, 0, 0, 0);
                            oneTableControl.Text = "";
                        }
                        else
                        {
                            controlID ++;
                            FillPositions(i, j, controlID, dataObject);
                        }
                    }
                }
            }
            // Highlights are applied only after every position exists, because DoHighlight indexes
            // into the finished children.
            DoHighlight(highlightedList);
        }

        /// <summary>
        /// i and j are the grid row and column, both starting at 1 for positions, and controlID is
        /// the position ID.
        /// </summary>
        private void FillPositions(int i, int j, uint controlID, PlateData dataObject)
        {
            Basic2DPlate newPlate;
            // Circles are used only for non-chart data; XY and XYZ plates always get squares.
            if (posShape == PlateControlPosShape.Circle &&
                plateControlDataType != PlateControlDataType.XYList &&
                plateControlDataType != PlateControlDataType.XYZList)
            {
                newPlate = new CirclePlate(plateControlDataType);
                newPlate = SetAnglesToEllipse(i, j, (CirclePlate)newPlate);
            }
            else
            {
            newPlate = new SquarePlate(plateControlDataType);
            }

            // The member is static, so setting it here sets it for every plate.
            Basic2DPlate.PosOuterSize = PosOuterSize;
            newPlate.ControlSize = PositionsSize;
            newPlate.ID = (int)controlID;
            // Positions without stored data get a white inner colour, the plate colour as outer
            // colour and an empty value.
            if (dataObject.PositionIsNotNull(controlID))
            {
                newPlate.InnerColour = dataObject.GetInnerColour(controlID);
                newPlate.ToolTipText = dataObject.GetPosHoverText(controlID);
                if (plateControlDataType == PlateControlDataType.Numeric ||
                    plateControlDataType == PlateControlDataType.Textual)
                {
                    // Numeric and textual data are both read through PlateDataNumeric, so the data
                    // object for either type has to be one.
                    var innerValue = ((PlateDataNumeric)dataObject).GetPosition(controlID).Value;
                    if (plateControlDataType == PlateControlDataType.Numeric && !string.IsNullOrEmpty(innerValue))
                    {
                        // Values are stored in invariant form and converted to the current culture
                        // here, so "1.5" becomes "1,5" under a comma-decimal culture.
                        innerValue = double.Parse(innerValue, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                    }

                    if (!string.IsNullOrEmpty(innerValue))
                    {
                        newPlate.SetInnerValue(innerValue);
                    }

                    // When no hover text is stored, a numeric position's tooltip is its display
                    // text, parsed and written again in the current culture.
                    if (string.IsNullOrEmpty(newPlate.ToolTipText) &&
                        plateControlDataType == PlateControlDataType.Numeric &&
                        !string.IsNullOrEmpty(newPlate.ControlText))
                    {
                        newPlate.ToolTipText = double.Parse(newPlate.ControlText, CultureInfo.CurrentCulture).ToString(CultureInfo.CurrentCulture);
                    }
                }
                else if (plateControlDataType == PlateControlDataType.XYList ||
                         plateControlDataType == PlateControlDataType.XYZList)
                {
                    if (plateControlDataType == PlateControlDataType.XYList)
                    {
                        newPlate.SetPointsXY(((PlateDataXY)dataObject).GetPosition(controlID).Points);
                    }

                    if (plateControlDataType == PlateControlDataType.XYZList)
                    {
                        // Uses an as-cast with a null check, so unlike the XYList branch a
                        // different data type skips the points rather than throwing.
                        var currentObject = dataObject as PlateDataXYZ;
                        if (currentObject != null)
                        {
                            newPlate.Xmax = currentObject.XYZMaxX;
                            newPlate.Ymax = currentObject.XYZMaxY;

                            newPlate.SetPointsXYZ(currentObject.GetPosition(controlID).Points);
                        }
                    }

                    // Point mode draws with the pointData and pointNum read in Load instead of the
                    // list or chart drawing below.
                    if (pointMode)
                    {
                        newPlate.DrawGraphicsInPointMode(pointData, pointNum);
                    }
                    else
                    {
                        if (plateControlDataType == PlateControlDataType.XYList)
                        {
                            newPlate.DrawXYListGraphics();
                        }
                        else
                        {
                            // In relative mode, the plate-wide MaxZ from the data object is passed
                            // to every position's XYZ drawing.
                            if (relativeCharts)
                            {
                                newPlate.DrawXYZListGraphics(((PlateDataXYZ)dataObject).MaxZ);
                            }
                            else
                            {
                                newPlate.DrawXYZListGraphics();
                            }
                        }
                    }
                }

                newPlate.Background = new SolidColorBrush(oneTableControl.ForegroundColour);
                // Transparent counts as unset, so the plate colour is used.
                if (dataObject.GetOuterColour(controlID) != Colors.Transparent)
                {
                    newPlate.OuterColour = dataObject.GetOuterColour(controlID);
                }
                else
                {
                    newPlate.OuterColour = dataObject.PlateColour;
                }

                newPlate.IsFlagged = dataObject.GetPosIsFlagged(controlID);
                newPlate.IsSelected = dataObject.GetPosIsSelected(controlID);
                newPlate.IsHighlighted = dataObject.GetPosIsHighlighted(controlID);
                newPlate.IsCrossed = dataObject.GetPosIsCrossed(controlID);
                newPlate.IsFlashing = dataObject.GetPosIsFlashing(controlID);
            }
            else
            {
                newPlate.InnerColour = Colors.White;
                newPlate.OuterColour = dataObject.PlateColour;

                newPlate.SetInnerValue("");
            }

            // Applies to empty positions too; transparent falls back to the plate-wide data
            // colour.
            if (dataObject.GetPosDataColour(controlID) != Colors.Transparent)
            {
                newPlate.TextColour = dataObject.GetPosDataColour(controlID);
            }
            else
            {
                newPlate.TextColour = dataColour;
            }

            newPlate.ControlSize = PositionsSize;
            newPlate.FontFamily = fontFamily;

            if (newPlate.IsFlagged)
            {
                newPlate.SetFlag();
            }

            if (newPlate.IsCrossed)
            {
                newPlate.DrawCross();
            }

            // These lists store IDs without duplicates. Load and makeCellsList apply selection and
            // highlighting from them once the grid is complete, and Flashing uses the flash list.
            if (newPlate.IsSelected)
            {
                if (!singleSelectionFigure.Contains((int)controlID))
                {
                    singleSelectionFigure.Add((int)controlID);
                }
            }

            if (newPlate.IsHighlighted)
            {
                if(!highlightedList.Contains((int)controlID))
                {
                    highlightedList.Add((int)controlID);
                }
            }

            if (newPlate.IsFlashing)
            {
                if (!flashingList.Contains((int)controlID))
                {
                    flashingList.Add((int)controlID);
                }
            }

            Add(newPlate);

            // Once the chart has been drawn and the plate added, its point lists are cleared;
            // ResetPointsXY and ResetPointsXYZ reload points before they redraw.
            if (plateControlDataType == PlateControlDataType.XYList ||
                plateControlDataType == PlateControlDataType.XYZList)
            {
                newPlate.ClearPoints();
            }
        }

        /// <summary>
        /// Add wires this to every child. MouseOver is raised only when the location type or iData
        /// differs from the last values seen by any instance, so repeated entries that report the
        /// same result do not repeat the event.
        /// </summary>
        internal void Position_MouseEnter(object sender, MouseEventArgs e)
        {
            var locationType = GetLocationTypes();
            if (locationType != lastLocationType || iData != lastIData)
            {
                if (MouseOver != null)
                {
                    MouseOver(locationType, iData);
                }
                lastLocationType = locationType;
                lastIData = iData;
            }
        }

        /// <summary>
        /// Sets iData as a side effect. A position under the mouse takes priority, then a header
        /// with a non-empty ID. With an empty ID, iData is 0 and the result is RowCol if Header2D
        /// reports a header under the mouse, otherwise NotOnPlate.
        /// </summary>
        internal Enumerations.LocationType GetLocationTypes()
        {
            if (Basic2DPlate.CurrentIDUnderMouse() == 0)
            {
                if (!string.IsNullOrEmpty(Header2D.CurrentHeaderIDUnderMouse()))
                {
                    // Column headers carry numeric text, while row headers carry letters. In rack
                    // style the row labels are numeric too, so the row header column is checked.
                    if (Char.IsDigit(Header2D.CurrentHeaderIDUnderMouse(), 0) && !isRowHeaderUnderMouse())
                    {
                        // Column header text is the column number, so it parses directly to the
                        // 1-based column.
                        iData = int.Parse(Header2D.CurrentHeaderIDUnderMouse(), CultureInfo.InvariantCulture);
                        return Enumerations.LocationType.ColHeader;
                    }
                    // Any other header text is a row label and is turned back into its row number.
                    iData = UnLabel(Header2D.CurrentHeaderIDUnderMouse());
                    return Enumerations.LocationType.RowHeader;
                }
                else
                {
                    iData = 0;
                    if (Header2D.IsHeaderUnderMouse)
                    {
                        return Enumerations.LocationType.RowCol;
                    }
                    return Enumerations.LocationType.NotOnPlate;    
                }
            }
            iData = Basic2DPlate.CurrentIDUnderMouse();
            return Enumerations.LocationType.Position;
        }

        /// <summary>
        /// Reverses MakeLabel by scanning the row header children at index i * Columns, and returns
        /// 0 when no row shows that text. With 13 columns, "B" is found at child 26 and yields 2.
        /// </summary>
        private int UnLabel(string label)
        {
            for (var i = 1; i <= rowsCount; i++)
            {
                if (((Header2D)mainGrid.Children[i * Columns]).Text == label)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Needed because row labels are digits in rack style too. The bound on the child count
        /// keeps the scan within the children of a grid that is only partly built.
        /// </summary>
        private bool isRowHeaderUnderMouse()
        {
            for (var i = 1; i <= rowsCount && i * Columns < mainGrid.Children.Count; i++)
            {
                if (mainGrid.Children[i * Columns].IsMouseOver)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Letter labels count from 1: 1 is "A", 26 is "Z", 27 is "AA" (marker 26 gives j = 1 and k
        /// = 0), and 53 is "BA". In rack style the number itself is returned.
        /// </summary>
        internal static string MakeLabel(int marker)
        {
            if (IsRackStyle)
            {
                return marker.ToString(CultureInfo.InvariantCulture);
            }
            var returnString = "";
            marker--;
            var j = marker / 26;
            var k = marker % 26;
            if (j > 0)
            {
                returnString = returnString + ((char)(j + 64));
            }
            returnString = returnString + ((char)(k + 65));
            return returnString;
        }

        /// <summary>
        /// Marks which corner of the position area this circle occupies. i and j start at 1, so on
        /// a plate with a single position all four flags are set.
        /// </summary>
        private CirclePlate SetAnglesToEllipse(int i, int j, CirclePlate simpleEllipse)
        {
            if (i == 1 && j == 1)
            {
                simpleEllipse.IsTopLeft = true;
            }
            else
            {
                simpleEllipse.IsTopLeft = false;
            }

            if (i == Rows - 1 && j == Columns - 1)
            {
                simpleEllipse.IsBottomRight = true;
            }
            else
            {
                simpleEllipse.IsBottomRight = false;
            }

            if (i == Rows - 1 && j == 1)
            {
                simpleEllipse.IsBottomLeft = true;
            }
            else
            {
                simpleEllipse.IsBottomLeft = false;
            }

            if (i == 1 && j == Columns - 1)
            {
                simpleEllipse.IsTopRight = true;
            }
            else
            {
                simpleEllipse.IsTopRight = false;
            }
            return simpleEllipse;
        }

        /// <summary>
        /// Chart plates toggle their graphic grid and the other types their text; headers are left
        /// untouched.
        /// </summary>
        internal void SetContentVisible(bool isVisible)
        {
            for (var i = 0; i < mainGrid.Children.Count; i++)
            {
                if (mainGrid.Children[i] is Basic2DPlate)
                {
                    if (plateControlDataType == PlateControlDataType.XYList ||
                        plateControlDataType == PlateControlDataType.XYZList)
                    {
                        ((Basic2DPlate)mainGrid.Children[i]).SetGraphicGridVisibility(isVisible);
                    }
                    else
                    {
                        ((Basic2DPlate)mainGrid.Children[i]).SetTextVisibility(isVisible);
                    }
                }
            }
        }

        /// <summary>
        /// The transform becomes the LayoutTransform, so zooming changes the control's layout size
        /// rather than only its rendering. Both axes animate from the current ScaleX to scaleSize,
        /// and the target scale is returned.
        /// </summary>
        internal double DoTransform(ScaleTransform transform, bool isViewZoomXXX, double scaleSize)
        {
            LayoutTransform = transform;
            // NeedFastTransform gives a zero-length animation; otherwise the zoom or view time
            // from config is used, in milliseconds.
            var duration = NeedFastTransform
                ? new Duration(TimeSpan.FromMilliseconds(0))
                : new Duration(isViewZoomXXX
                    ? TimeSpan.FromMilliseconds(ViewTransformTimeZoom)
                    : TimeSpan.FromMilliseconds(ViewTransformTime));
            var animation = new DoubleAnimation(transform.ScaleX, scaleSize, duration);
            transform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            transform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
            // Cleared so the fast path applies to this one call only.
            NeedFastTransform = false;
            return scaleSize;
        }

        private void setHeaderColour()
        {
            for (var i = 0; i < mainGrid.Children.Count; i++)
            {
                if (mainGrid.Children[i] is Header2D)
                {
                    ((Header2D)mainGrid.Children[i]).ForegroundColour = headerColour;
                }
            }
        }

        /// <summary>
        /// Shrinks the header font in proportion to how far the text exceeds the position size, and
        /// a maxHeaderTextSize of 0 changes nothing. Text size 60 with position size 30 and default
        /// 12 gives a ratio of 2, so the font becomes 6.
        /// </summary>
        internal void RecalculateHeaderFontSize(double maxHeaderTextSize, double defaultFontSize)
        {
            if (maxHeaderTextSize != 0)
            {
                if (maxHeaderTextSize/PositionsSize >= 1)
                {
                    HeaderFontSize = defaultFontSize/(maxHeaderTextSize/PositionsSize);
                }
                else
                {
                    HeaderFontSize = defaultFontSize;
                }
            }
        }

        /// <summary>
        /// Static; decides whether RecalculatePositionFontSize applies its result through the
        /// batch-aware setter.
        /// </summary>
        internal static bool is3DPlate { get; set; }

        /// <summary>
        /// A maxTextSize of 0 leaves the font alone. With isRedraw the size is applied directly.
        /// Otherwise 3D plates go through FontSizeTarget, which honours the current BatchMode,
        /// while 2D plates force BatchMode on for the call, so the size is not stored, only IsDirty
        /// is set, and the previous BatchMode is restored.
        /// </summary>
        internal void RecalculatePositionFontSize(double maxTextSize, double defaultFontSize, bool isRedraw)
        {
            if (maxTextSize != 0)
            {
                double result;
                if (posShape == PlateControlPosShape.Square)
                {
                    result = GetSquareFontSize(maxTextSize, defaultFontSize);
                }
                else
                {
                    result = GetCircleFontSize(maxTextSize, defaultFontSize);
                }
                if (!isRedraw)
                {
                    if (is3DPlate)
                    {
                        FontSizeTarget = result;
                    }
                    else
                    {
                        var oldBatchMode = BatchMode;
                        BatchMode = true;
                        FontSizeTarget = result;
                        BatchMode = oldBatchMode;
                    }
                }
                else
                {
                    setFontSizeTarget(result);
                }
            }
        }

        /// <summary>
        /// True when these inputs give a size that differs, by exact comparison, from the stored
        /// target.
        /// </summary>
        internal bool GetMustRecalcSize(double maxTextSize, double defaultFontSize)
        {
            double result;
            if (posShape == PlateControlPosShape.Square)
            {
                result = GetSquareFontSize(maxTextSize, defaultFontSize);
            }
            else
            {
                result = GetCircleFontSize(maxTextSize, defaultFontSize);
            }

            if (result != FontSizeTarget)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The usable size is the position size minus the PosOuterSize percentage. With size 40 and
        /// PosOuterSize 25 the usable size is 30, and the test divides by 30 - 2 = 28, so text of
        /// 56 gives 2 and the font shrinks to 12 / (56 / 27), about 5.79. Results below
        /// PlateData.MinimalFontSize are raised to it.
        /// </summary>
        private double GetSquareFontSize(double maxTextSize, double defaultFontSize)
        {
            double result;
            var positionsSize = PositionsSize * (1 - PosOuterSize / (double)100);
            if (Math.Abs(maxTextSize / (PositionsSize * (1 - PosOuterSize / (double)100) - PositionsSize / (double)20)) >= 1)
            {
                result = defaultFontSize / (maxTextSize / (positionsSize - positionsSize / 10));
            }
            else
            {
                result = defaultFontSize;
            }
            if (result < PlateData.MinimalFontSize)
            {
                result = PlateData.MinimalFontSize;
            }
            return result;
        }

        /// <summary>
        /// PositionsSize / 10 is integer division, so a size of 35 gives 35 - 3 = 32. With size 40
        /// and text of 72 the ratio is 72 / 36 = 2, and a default of 12 becomes 6, never going
        /// below the minimum.
        /// </summary>
        private double GetCircleFontSize(double maxTextSize, double defaultFontSize)
        {
            double result;
            if (Math.Abs(maxTextSize / (PositionsSize - PositionsSize / 10)) >= 1)
            {
                result = defaultFontSize / (maxTextSize / (PositionsSize - PositionsSize / 10));
            }
            else
            {
                result = defaultFontSize;
            }

            if (result < PlateData.MinimalFontSize)
            {
                result = PlateData.MinimalFontSize;
            }
            return result;
        }

        /// <summary>
        /// Measures every position's display text and returns the one with the largest width or
        /// height; the result is an empty string when no text measures above 0.
        /// </summary>
        internal string GetMaxText()
        {
            double maxValue = 0;
            var maximaText = "";
            for (var i = 1; i <= (Rows - 1) * (Columns - 1); i++)
            {
                var newString = ((Basic2DPlate)mainGrid.Children[getRealIndex(i)]).ControlText;
                var newValue = getTextSize(newString);
                if (newValue > maxValue)
                {
                    maxValue = newValue;
                    maximaText = newString;
                }
            }
            return maximaText;
        }

        /// <summary>
        /// Measures with GDI's TextRenderer, using a System.Drawing font built from the family's
        /// string form and the current target size in italic, and returns the larger of width and
        /// height.
        /// </summary>
        private double getTextSize(string maxText)
        {
            var defStyle = System.Drawing.FontStyle.Italic;
            var style = System.Drawing.FontStyle.Italic;
            System.Drawing.Font newFont;
            try
            {
                newFont = new System.Drawing.Font(fontFamily.ToString(), (float)fontSizeTarget, style);
            }
            catch
            {
                newFont = new System.Drawing.Font(fontFamily.ToString(), (float)fontSizeTarget, defStyle);
            }

            var width = TextRenderer.MeasureText(maxText, newFont).Width;
            var height = TextRenderer.MeasureText(maxText, newFont).Height;
            if (width > height)
            {
                return width;
            }
            return height;
        }

        /// <summary>
        /// With deselectIfSelected true this toggles the position; with false it only ever selects.
        /// </summary>
        internal void Select(int index, bool deselectIfSelected)
        {
            var checkIndex = getRealIndex(index);
            if (mainGrid.Children[checkIndex] is Basic2DPlate)
            {
                if (!((Basic2DPlate)mainGrid.Children[checkIndex]).IsSelected)
                {
                    ((Basic2DPlate)mainGrid.Children[checkIndex]).Select();
                }
                else if (deselectIfSelected)
                {
                    ((Basic2DPlate)mainGrid.Children[checkIndex]).Deselect();
                }
            }
        }

        internal void Deselect(int index)
        {
            if (mainGrid.Children[getRealIndex(index)] is Basic2DPlate)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex(index)]).Deselect();
            }
        }

        /// <summary>
        /// Rectangle selection: returns the IDs that lie in both the rows and the columns spanned
        /// by the two corners. With 12 per row, corners 14 (row 2, column 2) and 40 (row 4, column
        /// 4) give columns 2 to 4 walked top to bottom: 14, 26, 38, 15, 27, 39, 16, 28, 40. Equal
        /// corners give an empty list.
        /// </summary>
        internal List<int> SelectGrid(int startPosition, int endPosition)
        {
            List<int> result = new List<int>();
            if (startPosition != endPosition)
            {
                List<int> lineSelectionRows;
                List<int> lineSelectionColumns;

                // When the start lies in the last column, the two arguments are swapped before the
                // row and column lists are built.
                if (startPosition % (Columns - 1) != 0)
                {
                    lineSelectionRows = selectWholeRows(startPosition, endPosition);
                    lineSelectionColumns = selectWholeColumns(startPosition, endPosition);
                }
                else
                {
                    lineSelectionRows = selectWholeRows(endPosition, startPosition);
                    lineSelectionColumns = selectWholeColumns(endPosition, startPosition);
                }

                for (var i = 0; i < lineSelectionColumns.Count; i++)
                {
                    // The row list can hold a row more than once, but it is only used for
                    // membership, so the output order follows the column list.
                    if (lineSelectionRows.Contains(lineSelectionColumns[i]))
                    {
                        result.Add(lineSelectionColumns[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// IDs run in reading order, so this returns every ID between the two, inclusive and
        /// ascending, whichever argument is larger; equal IDs give an empty list.
        /// </summary>
        internal static List<int> SelectRows(int firstPos, int lastPos)
        {
            var result = new List<int>();
            if (firstPos < lastPos)
            {
                for (var i = firstPos; i <= lastPos; i++)
                {
                    result.Add(i);
                }
            }
            else if (firstPos > lastPos)
            {
                for (var i = lastPos; i <= firstPos; i++)
                {
                    result.Add(i);
                }
            }
            return result;
        }

        /// <summary>
        /// Column-wise run: from the first position down its column, through every full column in
        /// between, then from the last position up its column. With 12 per row and 8 rows, 30
        /// (column 6) to 20 (column 8) gives 30, 42, 54, 66, 78, 90, then column 7 from 7 to 91,
        /// then 20 and 8.
        /// </summary>
        internal List<int> SelectColumns(int firstPos, int lastPos)
        {
            var result = new List<int>();

            if (firstPos == lastPos)
            {
                return result;
            }

            // When both IDs share a column, the result is every (Columns - 1)th ID between them,
            // ascending.
            if (firstPos % (Columns - 1) == lastPos % (Columns - 1))
            {
                if (firstPos < lastPos)
                {
                    for (var i = firstPos; i <= lastPos; i = i + Columns - 1)
                    {
                        result.Add(i);
                    }
                }
                else
                {
                    for (var i = lastPos; i <= firstPos; i = i + Columns - 1)
                    {
                        result.Add(i);
                    }
                }
                return result;
            }

            var firstCol = int.Parse(getColumn(firstPos), CultureInfo.CurrentCulture);
            var lastCol = int.Parse(getColumn(lastPos), CultureInfo.CurrentCulture);
            // Swaps the IDs so that firstPos lies in the left column.
            if (firstCol > lastCol)
            {
                var temp = firstPos;
                firstPos = lastPos;
                lastPos = temp;
            }

            result.AddRange(selectDownFrom(firstPos));

            // The ID whose remainder is 0, which is in the last column, is passed as the second
            // argument, where selectInnerColumns maps 0 to the last column number;
            // selectInnerColumns orders the columns itself.
            if (firstPos % (Columns - 1) > lastPos % (Columns - 1))
            {
                result.AddRange(selectInnerColumns(firstPos, lastPos));
            }
            else
            {
                result.AddRange(selectInnerColumns(lastPos, firstPos));
            }

            result.AddRange(selectUpFrom(lastPos));
            return result;
        }

        /// <summary>
        /// From firstPos down to the last row of its column, one row of IDs per step.
        /// </summary>
        private List<int> selectDownFrom(int firstPos)
        {
            var result = new List<int>();
            for (var i = firstPos; i <= (Columns - 1) * (Rows - 1); i += Columns - 1)
            {
                result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// From lastPos up to the first row, in descending order.
        /// </summary>
        private List<int> selectUpFrom(int lastPos)
        {
            var result = new List<int>();
            for (var i = lastPos; i > 0; i -= Columns - 1)
            {
                result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// Only the columns strictly between the two ends are included, so adjacent columns give an
        /// empty list.
        /// </summary>
        private List<int> selectInnerColumns(int firstPos, int lastPos)
        {
            var result = new List<int>();
            var firstCol = firstPos % (Columns - 1);
            var lastCol = lastPos % (Columns - 1);

            if (lastCol == 0)
                lastCol = Columns - 1;
            if (firstCol > lastCol)
            {
                var temp = firstCol;
                firstCol = lastCol;
                lastCol = temp;
            }
            firstCol++;
            lastCol--;

            for (var i = firstCol; i <= lastCol; i++)
            {
                result.AddRange(selectDownFrom(i));
            }
            return result;
        }

        /// <summary>
        /// All IDs of the first position's row, any rows in between when the two rows are more than
        /// one apart, and the last position's row.
        /// </summary>
        private List<int> selectWholeRows(int firstPos, int lastPos)
        {
            var result = new List<int>();
            result.AddRange(selectOneRow(firstPos));

            if (lastPos > firstPos)
            {
                if (lastPos / (Columns - 1) > firstPos / (Columns - 1) + 1)
                {
                    for (var i = lastPos - (Columns - 1); i > firstPos; i -= Columns - 1)
                    {
                        result.AddRange(selectOneRow(i));
                    }
                }
            }
            else if (firstPos / (Columns - 1) > lastPos / (Columns - 1))
            {
                for (var i = firstPos - (Columns - 1); i > lastPos; i -= Columns - 1)
                {
                    result.AddRange(selectOneRow(i));
                }
            }

            result.AddRange(selectOneRow(lastPos));
            return result;
        }

        /// <summary>
        /// Every full column from the leftmost to the rightmost of the two, inclusive, with a
        /// remainder of 0 mapped to the last column.
        /// </summary>
        private List<int> selectWholeColumns(int firstPos, int lastPos)
        {
            var result = new List<int>();
            var firstCol = firstPos % (Columns - 1);
            var lastCol = lastPos % (Columns - 1);

            if (lastCol == 0)
                lastCol = Columns - 1;
            if (firstCol == 0)
                firstCol = Columns - 1;

            if (firstCol > lastCol)
            {
                var temp = firstCol;
                firstCol = lastCol;
                lastCol = temp;
            }

            for (var i = firstCol; i <= lastCol; i++)
            {
                result.AddRange(selectDownFrom(i));
            }
            return result;
        }

        /// <summary>
        /// Rounds down to the first ID in the same row. With 12 per row, 24 becomes 23 and then 13,
        /// and 14 becomes 13, so both give 13 to 24.
        /// </summary>
        private List<int> selectOneRow(int onePos)
        {
            var result = new List<int>();
            if (onePos % (Columns - 1) == 0)
            {
                onePos--;
            }

            onePos = onePos - onePos % (Columns - 1) + 1;

            for (var i = onePos; i < onePos + (Columns - 1); i++)
            {
                result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// The getter scans all rowsCount * columnsCount IDs and returns the selected ones in
        /// order. The setter marks each listed ID selected; for a null child it appends a new plate
        /// of the configured shape, with the loop index as its ID.
        /// </summary>
        internal uint[] SelectedPositions
        {
            get
            {
                var result = new List<uint>();
                for (var i = 1; i <= rowsCount*columnsCount; i++)
                {
                    if (mainGrid.Children[getRealIndex(i)] != null)
                    {
                        if (((Basic2DPlate)mainGrid.Children[getRealIndex(i)]).IsSelected)
                        {
                            result.Add((uint)i);
                        }
                    }
                }
                return result.ToArray();
            }
            set
            {
                var selectedPositions = new List<uint>(value);
                for (var index = 0; index < selectedPositions.Count; index++)
                {
                    if (mainGrid.Children[getRealIndex((int)selectedPositions[index])] != null)
                    {
                        ((Basic2DPlate)mainGrid.Children[getRealIndex((int)selectedPositions[index])]).IsSelected = true;
                    }
                    else
                    {
                        if (posShape == PlateControlPosShape.Square)
                        {
                            Add(new SquarePlate(plateControlDataType)
                            {
                                ID = index
                            });
                        }
                        else
                        {
                            Add(new
                            CirclePlate(plateControlDataType)
                            {
                                ID = index
                            });
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The getter reads the static Basic2DPlate value shared by all plates; the setter also
        /// keeps a local copy that StableSelectedHoverText and SetSelectionToolTip rely on.
        /// </summary>
        internal string SelectedHoverText
        {
            get{ return Basic2DPlate.SelectedToolTipText; }
            set
            {
                if (!BatchMode)
                {
                    Basic2DPlate.SelectedToolTipText = value;
                    selectedHoverText = value;
                }
                else
                {
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Over a position this returns that position's inner value; elsewhere it returns the
        /// locally stored selection text.
        /// </summary>
        internal string StableSelectedHoverText
        {
            get
            {
                if (Basic2DPlate.CurrentIDUnderMouse() != 0)
                {
                    return ((Basic2DPlate) mainGrid.Children[getRealIndex(Basic2DPlate.CurrentIDUnderMouse())]).InnerValue;
                }
                return selectedHoverText;
            }
        }

        /// <summary>
        /// Once a custom selection text is set, it suppresses the generated range name.
        /// </summary>
        internal void SetSelectionToolTip(int firstPos, int lastPos)
        {
            if (string.IsNullOrEmpty(selectedHoverText))
            {
                Basic2DPlate.SelectedToolTipText = getDefaultNameOfSelection(firstPos, lastPos);
            }
        }

        /// <summary>
        /// Orders the range name by row, then by column. Shorter row labels come first, labels of
        /// equal length compare ordinally, and equal rows compare column numbers. With 12 per row,
        /// 40 (D4) and 14 (B2) give "B2-&gt;D4".
        /// </summary>
        private string getDefaultNameOfSelection(int firstPos, int lastPos)
        {
            string returnString;
            var firstPosColumn = getColumn(firstPos);
            var lastPosColumn = getColumn(lastPos);
            var lastPosRow = getRow(lastPos);

            var firstRow = getRow(firstPos);
            var lastRow = getRow(lastPos);

            var rowsCompared = string.CompareOrdinal(firstRow, lastPosRow);

            var firstString = getRow(firstPos) + getColumn(firstPos) + "->" + getRow(lastPos) + getColumn(lastPos);
            var lastString = getRow(lastPos) + getColumn(lastPos) + "->" + getRow(firstPos) + getColumn(firstPos);

            if (firstRow.Length > lastRow.Length)
            {
                returnString = lastString;
            }
            else if (firstRow.Length < lastRow.Length)
            {
                returnString = firstString;
            }
            else
            {
                if (rowsCompared < 0)
                {
                    returnString = firstString;
                }
                else if (rowsCompared > 0)
                {
                    returnString = lastString;
                }
                else
                {
                    returnString = (int.Parse(firstPosColumn, CultureInfo.InvariantCulture) >
                                    int.Parse(lastPosColumn, CultureInfo.InvariantCulture))
                        ? lastString
                        : firstString;
                }
            }

            return returnString;
        }

        internal void SetPosIsSelected(int iPosition, bool isSelected)
        {
            if (!BatchMode)
            {
                ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsSelected = isSelected;
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Same scan as the SelectedPositions getter, but it returns ints and has no null check.
        /// </summary>
        internal List<int> selectedItemsList()
        {
            var result = new List<int>();
            for (var i = 1; i <= rowsCount * columnsCount; i++)
            {
                if (((Basic2DPlate) mainGrid.Children[getRealIndex(i)]).IsSelected)
                {
                    result.Add(i);
                }
            }
            return result;
        }
    }
}
