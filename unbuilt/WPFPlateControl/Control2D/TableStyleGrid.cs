/*
 * Lays out a plate as a WPF Grid: row 0 and column 0 hold Header2D labels, and every other cell
 * holds a Basic2DPlate position. Cells are added in row-major order, so a 1-based position ID
 * (counted row-major over the data cells only) maps to a child index through getRealIndex. Load
 * copies settings from a PlateData object with BatchMode on, rebuilds the grid through
 * redrawTable, makeCellsList and fillPositions, then applies numeric formatting and selections.
 * After that, the setters change single positions in place, and while BatchMode is true they only
 * set IsDirty. The remaining members turn IDs into row letters and column numbers for hit-testing,
 * tooltips and selection ranges, and size fonts and zoom animations.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using WPFPlateControl.Enumerations;
using WPFPlateControl.PlateControlData;
using WPFPlateControl.ApplicationConfigReader;
using WPFPlateControl.NumericFormats;
using WPFPlateControl.PlateControlData.Element;
using WPFPlateControl.MouseEvents;
using System.Globalization;

namespace WPFPlateControl.Control2D
{
internal class TableStyleGrid : UserControl
{
    /// <summary>
    /// The control's Content. Because Add fills cells left to right and top to bottom, child index
    /// = row * Columns + column, and all index arithmetic here relies on that.
    /// </summary>
    private Grid mainGrid = new Grid();
    /// <summary>
    /// Fill cursor that Add advances after placing each element. Clear resets it to the top-left
    /// cell.
    /// </summary>
    private int currentRow;
    private int currentColumn;

    /// <summary>
    /// Passed with numericFormat to NumericalFormatting.FormatStringValue. Load replaces it only
    /// for Numeric plates, so other plate types keep the previous value or this initial one.
    /// </summary>
    private int numericFormatData = 6;
    private ApplicationConfigReader.ApplicationConfigReader appConfigReader;

    private double zoomFactor;
    private int viewTransformTime;
    private int viewTransformTimeZoom;

    /// <summary>
    /// Template header reused by makeCellsList: each header cell is built from it, then its Text
    /// and thickness are reset for the next cell. Its ForegroundColour also supplies the background
    /// brush of every position.
    /// </summary>
    private Header2D oneTableControl;
    private double headerFontSize;

    private bool pointMode;
    private Enumerations.PointDataType pointData;
    private uint pointNum;

    /// <summary>
    /// Position IDs collected by fillPositions. initializeObjects creates new lists on every Load,
    /// so old IDs do not carry over.
    /// </summary>
    private List<int> highlightedList;
    private List<int> flashingList;

    /// <summary>
    /// Static, so a single handler and a single last-reported location are shared by every
    /// TableStyleGrid. Position_MouseEnter fires MouseOver only when the location differs from the
    /// one last reported by any of them.
    /// </summary>
    internal static LocationMouseOverEventHandler MouseOver;
    private static LocationType lastLocationType;
    private static int lastIData;

    private bool relativeCharts;
    private Color headerColour;

    private bool displayHeaders;

    /// <summary>
    /// IDs whose data marks them selected. Load calls Select on each of them after the rebuild.
    /// </summary>
    private List<int> singleSelectionFigure;

    private PlateControlPosShape posShape;

    /// <summary>
    /// posOuterSize is a percentage; GetSquareFontSize divides it by 100.0. positionsSize is the
    /// side length used for every row and column and comes from the app config.
    /// </summary>
    private int posOuterSize;
    private int positionsSize;

    private string selectedHoverText;

    private double fontSizeTarget;

    /// <summary>
    /// Data dimensions from the PlateData. The grid itself has one more row and one more column,
    /// for the headers.
    /// </summary>
    private int rowsCount;
    private int columnsCount;

    private PlateControlDataType plateControlDataType;
    
    /// <summary>
    /// Taken from PlateDataXYZ in Load and applied to each position redrawn by ResetPointsXYZ.
    /// </summary>
    private int xYZMaxX;
    private int xYZMaxY;

    private NumericFormat numericFormat;
    private FontFamily fontFamily;

    private Color dataColour;

  
    /// <summary>
    /// SetParamsFromAppConfig runs first because positionsSize, which it sets, is needed by the
    /// Rows and Columns setters.
    /// </summary>
    internal TableStyleGrid()
	{
		SetParamsFromAppConfig();
        Content = mainGrid;
	}

    internal int Rows
    {
        get
        {
            // Counts the header row too; after setTableSize this is rowsCount + 1.
            return mainGrid.RowDefinitions.Count;
        }

        set
        {
            // Appends row definitions; Clear removes the existing ones. Row 0 is the header row;
            // it is collapsed to 0.01 rather than 0 when headers are hidden.
            for (int i = 0; i < value; i++)
            {
                RowDefinition rd = new RowDefinition();
                if (!displayHeaders && i == 0)
                    rd.Height = new GridLength(0.01); else
                rd.Height = new GridLength(positionsSize);
                mainGrid.RowDefinitions.Add(rd);
            }
        }
    }

    internal int Columns
    {
        get
        {
            return mainGrid.ColumnDefinitions.Count;
        }

        set
        {
            // Column 0 is the header column and is collapsed the same way row 0 is.
            for (int i = 0; i < value; i++)
            {
                ColumnDefinition cd = new ColumnDefinition();
                if (!displayHeaders && i == 0)
                    cd.Width = new GridLength(0.01); else
                cd.Width = new GridLength(positionsSize);
                mainGrid.ColumnDefinitions.Add(cd);
            }
        }
    }

    /// <summary>
    /// Places the element in the cell under the fill cursor, then moves the cursor right, wrapping
    /// to column 0 of the next row after column Columns - 1. With Columns = 4 the order is (0,0),
    /// (0,1), (0,2), (0,3), (1,0). Columns must be set first for cells to line up. A Basic2DPlate
    /// also needs oneTableControl to exist, because its background is taken from that template. The
    /// return value is the index from Children.Add.
    /// </summary>
    internal int Add(UIElement element)
    {
        Grid.SetRow(element, currentRow);
        Grid.SetColumn(element, currentColumn);
        
        if (currentColumn < Columns - 1)
            currentColumn++;
        else
        {
            currentColumn = 0;
            currentRow++;
        }
        // Every added element, headers included, reports mouse entry through Position_MouseEnter.
        element.MouseEnter += Position_MouseEnter;

        if (element is Basic2DPlate)
            ((Basic2DPlate)element).Background = new SolidColorBrush(oneTableControl.ForegroundColour);

        return mainGrid.Children.Add(element);
    }

    /// <summary>
    /// Must run before the Rows and Columns setters, because those append definitions rather than
    /// replace them.
    /// </summary>
    internal void Clear()
    {
        currentRow = 0;
        currentColumn = 0;

        if (mainGrid != null)
        {
            mainGrid.Children.Clear();
            mainGrid.RowDefinitions.Clear();
            mainGrid.ColumnDefinitions.Clear();
        }
    }

    /// <summary>
    /// Maps a 1-based position ID to its child index, where n = Columns - 1 positions sit in each
    /// row. Example with Columns = 13: ID 1 gives 1 + 13 + 0 = 14 (row 1, column 1). ID 13 gives 1
    /// + 13 + 13 = 27 (row 2, column 1). ID 12 gives 0 + 13 + 13 = 26, which overshoots by one
    /// row-start because 12 % 12 is 0, so 25 is returned (row 1, column 12).
    /// </summary>
    internal int getRealIndex(int index)
    {
        int realIndex = (index % (Columns - 1)) + Columns + (index / (Columns - 1)) * Columns;
        if (index % (Columns - 1) == 0)
            return (realIndex - 1);
        else
            return realIndex;
    }


    /// <summary>
    /// Returns the letter label of the row holding position marker, using the same n = Columns - 1
    /// grouping as getRealIndex. It always produces letters and does not look at IsRackStyle.
    /// </summary>
    private string getRow(int marker)
    {
        if (marker % (Columns - 1) == 0)
            marker = marker / (Columns - 1);
        else
            marker = marker / (Columns - 1) + 1;
        string result = "";

        // Row 1 gives s = 65, "A"; row 26 gives 90, "Z". Row 27 gives s = 91, so t = 1 becomes the
        // prefix "A" and s = 0 is lifted to 65, giving "AA". Row 28 gives "AB".
        int s = marker + 64;
        int t = (s) / (91);
        s = (s) % (91);
        if (t != 0)
            result = result + ((char)(t + (64)));
        if (s < 64)
            s = s + 65;
        result = result + ((char)(s));

        return result;
    }

    /// <summary>
    /// Returns the 1-based column number of a position as text. A remainder of 0 means the last
    /// column. Example with 12 columns: pos 13 gives "1" and pos 24 gives "12".
    /// </summary>
    private string getColumn(int pos)
    {
        pos = pos % (Columns - 1);
        if (pos == 0)
            pos = Columns - 1;
        return pos.ToString(CultureInfo.InvariantCulture);
    }


    /// <summary>
    /// Averages ActualWidth over the column definitions (leaving out the collapsed header column
    /// when headers are hidden) and scales it by the position's column. Example with headers shown
    /// and all columns 30 wide: column 3 gives 30 * 2.5 = 75. With headers hidden it gives 30 *
    /// 1.51 = 45.3. The result depends on layout having run, since ActualWidth is 0 before that.
    /// </summary>
    internal double GetCentrX(int element)
    {
        double centr = 0;
        int i = 0;
        if (!displayHeaders)
            i = 1;
        for (; i < mainGrid.ColumnDefinitions.Count; i++)
            centr += mainGrid.ColumnDefinitions[i].ActualWidth;
        if (displayHeaders)
        {
            centr /= mainGrid.ColumnDefinitions.Count;
            centr *= int.Parse(getColumn(element), CultureInfo.InvariantCulture) - 0.5;
        }
        else
        {
            centr /= mainGrid.ColumnDefinitions.Count - 1;
            centr *= int.Parse(getColumn(element), CultureInfo.InvariantCulture) - 1.49;
        }
        return centr;
    }

    /// <summary>
    /// Same method as GetCentrX, applied to row heights and the position's 1-based row. The offsets
    /// are 0.51 with headers shown and 1.49 with them hidden.
    /// </summary>
    internal double GetCentrY(int element)
    {
        double centr = 0;
        int i = 0;
        if (!displayHeaders)
            i = 1;


        // Turns the ID into its 1-based row, the same way getRow does.
        if (element % (Columns - 1) == 0)
            element = element / (Columns - 1);
        else
            element = element / (Columns - 1) + 1;


        for (; i < mainGrid.RowDefinitions.Count; i++)
            centr += mainGrid.RowDefinitions[i].ActualHeight;
        if (displayHeaders)
        {
            centr /= mainGrid.RowDefinitions.Count;
            centr *= element - 0.51;
        }
        else
        {
            centr /= mainGrid.RowDefinitions.Count - 1;
            centr *= element - 1.49;
        }
        return centr;    
    }

    internal void SetTextSize(double newTextSize)
    {
        // A size of 0 means unset and is replaced by the plate minimum. Only Basic2DPlate children
        // are resized; headers keep their own size.
        if (newTextSize == 0)
            newTextSize = PlateData.MinimalFontSize;
        for (int i = 0; i < mainGrid.Children.Count; i++)
            if (mainGrid.Children[i] is Basic2DPlate)
                ((Basic2DPlate)mainGrid.Children[i]).TextSize = newTextSize;        
    }
    internal double HeaderFontSize
    {
        set
        {
            // Values of 0 or below are ignored. Only Header2D children receive the new size.
            if (value > 0)
            {
                headerFontSize = value;
                if (headerFontSize == 0)
                    headerFontSize = PlateData.MinimalFontSize;
                for (int i = 0; i < mainGrid.Children.Count; i++)
                    if (mainGrid.Children[i] is Header2D)
                        ((Header2D)mainGrid.Children[i]).TextSize = headerFontSize;
            }
        }
    }

    /// <summary>
    /// Besides the instance fields, this writes static Basic2DPlate settings, so constructing any
    /// TableStyleGrid sets them for every position of every grid.
    /// </summary>
    private void SetParamsFromAppConfig()
    {
        appConfigReader = new ApplicationConfigReader.ApplicationConfigReader(CultureInfo.InvariantCulture);
        zoomFactor = appConfigReader.ZoomFactor / 100;
        viewTransformTime = appConfigReader.ViewTransformTime;
        viewTransformTimeZoom = appConfigReader.ViewTransformTimeZoom;
        Basic2DPlate.HoverTextInterval = appConfigReader.HoverTextInterval;

        Basic2DPlate.SelectedPointSize = appConfigReader.SelectedPointSize;
        Basic2DPlate.SelectedColour = appConfigReader.SelectedColour;
        Basic2DPlate.HighlightedColour = appConfigReader.HighlightedColour;
        
        positionsSize = appConfigReader.PositionSize;
    }

    internal double ZoomFactor
    {
        get
        {
            return zoomFactor;
        }
    }

    internal double ViewTransformTime
    {
        get
        {
            return viewTransformTime;
        }
    }

    internal double ViewTransformTimeZoom
    {
        get
        {
            return viewTransformTimeZoom;
        }
    }



    /// <summary>
    /// Each ID is translated through getRealIndex, so every entry must be a valid position ID whose
    /// child is a Basic2DPlate.
    /// </summary>
    internal void DoHighlight(List<int> highlightetList)
    {
        int realIndex;

        for (int i = 0; i < highlightetList.Count; i++)
        {
            realIndex = getRealIndex(highlightetList[i]);

            ((Basic2DPlate)mainGrid.Children[realIndex]).MakeHighlight();
        }
    }

    /// <summary>
    /// Has the (object, EventArgs) event-handler shape. Each call asks every position in
    /// flashingList to MakeFlashing. The null check covers calls made before the first Load creates
    /// the list.
    /// </summary>
    internal void flashing(object sender, EventArgs e)
    {
        if (flashingList != null)
            for (int i = 0; i < flashingList.Count; i++)
            {
                int realIndex = getRealIndex(flashingList[i]);
                ((Basic2DPlate)mainGrid.Children[realIndex]).MakeFlashing();
            }
    }

    internal void ChangeCursor(Cursor cursor, int currentID)
    {
        // ID 0 is what GetLocationTypes treats as no position under the mouse, so nothing is
        // changed.
        if (currentID == 0) return;
        int realIndex = getRealIndex(currentID);
        ((Basic2DPlate)mainGrid.Children[realIndex]).Cursor = cursor;
    }

    internal void ResetCursors(Cursor posCursor)
    {
        // Walks every position ID from 1 to (Columns - 1) * (Rows - 1). Positions with no text get
        // the arrow cursor, and the rest get posCursor.
        for (int i = 1; i <= (Columns - 1) * (Rows - 1); i++)
        {
            int realIndex = getRealIndex(i);
            if (string.IsNullOrEmpty(((Basic2DPlate)mainGrid.Children[realIndex]).ControlText))
                ((Basic2DPlate)mainGrid.Children[realIndex]).Cursor = Cursors.Arrow; else
                ((Basic2DPlate)mainGrid.Children[realIndex]).Cursor = posCursor;
        }
    }

    /// <summary>
    /// While true, the setters below do not apply their value; they only set IsDirty. Load turns it
    /// on for the whole rebuild.
    /// </summary>
    internal bool BatchMode
    {
        get;
        set;
    }
    internal bool IsDirty
    {
        get;
        set;
    }

    internal Enumerations.PointDataType PointData
    {
        set
        {
            // Only stores the value; nothing is redrawn here. fillPositions reads it the next time
            // positions are built in point mode.
            if (!BatchMode)
            {
                pointData = value;
            }
            else IsDirty = true;
        }
    }
    internal uint PointNum
    {
        get
        {
            return pointNum;
        }

        set
        {
            if (!BatchMode)
                pointNum = value; else
                IsDirty = true;
        }
    }

    internal int PositionsSize
    {
        get
        {
            return positionsSize;
        }
    }
    
    internal int PosOuterSize
    {
        get
        {
            return posOuterSize;
        }
    }

    internal Cursor PosMouseCursor
    {
        set
        {
            if (!BatchMode)
            {
                setCursors(value);
            }
            else IsDirty = true;
        }
    }

    private void setCursors(Cursor newCursor)
    {
        // The cursor is set on the grid as a whole, and every header is then forced back to the
        // arrow cursor.
        mainGrid.Cursor = newCursor;
        for (int i = 0; i < mainGrid.Children.Count; i++)
            if (mainGrid.Children[i] is Header2D)
                ((Header2D)mainGrid.Children[i]).Cursor = Cursors.Arrow;
    }


    internal double FontSizeTarget
    {
        // The getter is private and is used only by GetMustRecalcSize to compare against a newly
        // computed size.
        private get
        {
            return fontSizeTarget;
        }
        set
        {
            if (!BatchMode)
            {
                setFontSizeTarget(value);
            }
            else IsDirty = true;
        }
    }

    private void setFontSizeTarget(double value)
    {
        fontSizeTarget = value;
        SetTextSize(fontSizeTarget);
    }

    internal double FontSizeActual
    {
        get
        {
            // A target of 0 means unset, and the plate minimum is reported instead.
            if (fontSizeTarget == 0)
                return PlateData.MinimalFontSize; else
                return fontSizeTarget;
        }
    }

    /// <summary>
    /// Rebuilds the whole table from a PlateData. Fields are copied first, then the template and
    /// lists are created, the grid is rebuilt, and only then are number formatting, selections,
    /// cursors and selection mode applied to the new children.
    /// </summary>
    internal void Load(PlateData plateDataObject)
    {
        // Setter calls that arrive while loading only flag IsDirty; the fields below are written
        // directly.
        BatchMode = true;
        rowsCount = plateDataObject.PositionsDown;
        columnsCount = plateDataObject.PositionsAcross;
        plateControlDataType = plateDataObject.PlateControlDataType;
        displayHeaders = plateDataObject.DisplayHeaders;
        dataColour = plateDataObject.DataColour;
        numericFormat = plateDataObject.NumericFormat;

        posShape = plateDataObject.PosShape;
        posOuterSize = plateDataObject.PosOuterSize;
        fontSizeTarget = plateDataObject.FontSizeTarget;
        fontFamily = plateDataObject.FontFamily;

        // initializeObjects must come before the header colour is set and before redrawTable,
        // because both use oneTableControl and the new lists.
        initializeObjects();
        // A Transparent header colour means none was given, so the plate colour is used instead.
        if (plateDataObject.HeaderColour != Colors.Transparent)
            oneTableControl.ForegroundColour = plateDataObject.HeaderColour; else
            oneTableControl.ForegroundColour = plateDataObject.PlateColour;         

        if (plateControlDataType == PlateControlDataType.XYList)
        {
            var dataObjectXY = (PlateDataXY)plateDataObject;
            relativeCharts = dataObjectXY.RelativeCharts;
            // These ranges are static on Basic2DPlate and therefore apply to all positions.
            if (relativeCharts)
            {
                Basic2DPlate.RelativeXMax = dataObjectXY.MaxX;
                Basic2DPlate.RelativeXMin = dataObjectXY.MinX;
                Basic2DPlate.RelativeYMax = dataObjectXY.MaxY;
                Basic2DPlate.RelativeYMin = dataObjectXY.MinY;
            }

            pointMode = dataObjectXY.PointMode;
            if (pointMode)
            {
                pointData = dataObjectXY.PointData;
                pointNum = dataObjectXY.PointNum;
            }
        }
        if (plateControlDataType == PlateControlDataType.XYZList)
        {
            var dataObjectXYZ = (PlateDataXYZ)plateDataObject;
            relativeCharts = dataObjectXYZ.RelativeCharts;
            xYZMaxX = dataObjectXYZ.XYZMaxX;
            xYZMaxY = dataObjectXYZ.XYZMaxY;

            pointMode = dataObjectXYZ.PointMode;
            if (pointMode)
            {
                pointData = dataObjectXYZ.PointData;
                pointNum = dataObjectXYZ.PointNum;
            }
        }

        // Rebuilds the table unless the product of the two counts is negative, so an empty plate
        // still gets its header row and column.
        if (columnsCount * rowsCount >= 0)
        {
            redrawTable(plateDataObject);
        }

        // Read after the rebuild. setNumericFormatDataChanges below formats every stored value
        // with it, so positions built by fillPositions end up showing formatted text.
        if (plateControlDataType == PlateControlDataType.Numeric)
            numericFormatData = plateDataObject.NumericFormatData;

        // Ends the batch. Setter calls made during the load were not applied, and their IsDirty
        // flag is cleared here and again at the end.
        BatchMode = false;
        IsDirty = false;
        setNumericFormatDataChanges();
        // Passes false so that a position already selected is left selected instead of being
        // toggled off.
        for (int i = 0; i < singleSelectionFigure.Count; i++)
            Select(singleSelectionFigure[i], false);

        setCursors(plateDataObject.PosMouseCursor);

        // A static setting, shared by all positions.
        Basic2DPlate.ModeOfSelecting = plateDataObject.SelectionMode;
        IsDirty = false;
    }


    /// <summary>
    /// InnerValue keeps the plain current-culture number, and the tooltip shows the same text.
    /// ControlText shows that value run through NumericalFormatting with the current format and
    /// precision.
    /// </summary>
    internal void SetPointNumeric(uint uPosition, double dData)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)])
                .SetInnerValue(dData.ToString(CultureInfo.CurrentCulture));
            ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)])
                .ToolTipText = dData.ToString(CultureInfo.CurrentCulture);
            
            string innerValue =
                ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)])
                .InnerValue;
            if (!string.IsNullOrEmpty(innerValue))
                ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)])
                .ControlText = NumericalFormatting.FormatStringValue(innerValue, numericFormatData, numericFormat);
        }
        else IsDirty = true;
    }

    internal void SetPointString(uint uPosition, string sData)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)])
                .SetInnerValue(sData);
            // Textual plates keep their existing tooltip; other plate types show the new string as
            // the tooltip.
            if (plateControlDataType != Enumerations.PlateControlDataType.Textual)
                ((Basic2DPlate)mainGrid.Children[getRealIndex((int)uPosition)])
                    .ToolTipText = sData;
        }
        else IsDirty = true;
    }

    /// <summary>
    /// The old points are cleared before the new ones are set and drawn, so the chart shows only
    /// newElement's points.
    /// </summary>
    internal void ResetPointsXY(XYDataElement newElement)
    {
        if (!BatchMode)
        {
            int element = getRealIndex(newElement.ID);
            ((Basic2DPlate)mainGrid.Children[element]).ClearPoints();
            ((Basic2DPlate)mainGrid.Children[element]).SetPointsXY(newElement.Points);
            ((Basic2DPlate)mainGrid.Children[element]).DrawXYListGraphics();
        }
        else IsDirty = true;
    }

    /// <summary>
    /// Width and height limits come from the values Load stored. With relative charts, relative
    /// scaling by points is switched on (a static setting) and the caller's maxZ is passed into the
    /// draw.
    /// </summary>
    internal void ResetPointsXYZ(XYZDataElement newElement, double maxZ)
    {
        if (!BatchMode)
        {
            int element = getRealIndex(newElement.ID);
            ((Basic2DPlate)mainGrid.Children[element]).ClearPoints();
            ((Basic2DPlate)mainGrid.Children[element]).SetPointsXYZ(newElement.Points);
            ((Basic2DPlate)mainGrid.Children[element]).Xmax = xYZMaxX;
            ((Basic2DPlate)mainGrid.Children[element]).Ymax = xYZMaxY;
            if (relativeCharts)
            {
                Basic2DPlate.SetRelativeByPoints(true);
                ((Basic2DPlate)mainGrid.Children[element]).DrawXYZListGraphics(maxZ);
            }
            else
                ((Basic2DPlate)mainGrid.Children[element]).DrawXYZListGraphics();
        }
        else IsDirty = true;
    }

    internal NumericFormat NumericFormat
    {
        // Both this setter and NumericFormatData reformat every position right away through
        // setNumericFormatDataChanges.
        set
        {
            if (!BatchMode)
            {
                numericFormat = value;
                setNumericFormatDataChanges();
            }
            else IsDirty = true;
        }
    }

    internal int NumericFormatData
    {
        set
        {
            if (!BatchMode)
            {
                numericFormatData = value;
                setNumericFormatDataChanges();
            }
            else IsDirty = true;
        }
    }

    /// <summary>
    /// Rebuilds ControlText from InnerValue for every position that has a value. Textual plates are
    /// skipped, so their text is never run through numeric formatting.
    /// </summary>
    private void setNumericFormatDataChanges()
    {
        if (plateControlDataType != Enumerations.PlateControlDataType.Textual)
        {
            for (int i = 0; i < mainGrid.Children.Count; i++)
                if (mainGrid.Children[i] is Basic2DPlate)
                {
                    string innerValue =
                        ((Basic2DPlate)mainGrid.Children[i])
                        .InnerValue;
                    if (!string.IsNullOrEmpty(innerValue))
                        ((Basic2DPlate)mainGrid.Children[i])
                        .ControlText = NumericalFormatting.FormatStringValue(innerValue, numericFormatData, numericFormat);
                }
        }
    }

    internal FontFamily FontFamily
    {
        set
        {
            if (!BatchMode)
            {
                fontFamily = value;
                // Every child, header or position, is cast to Control and gets the new family.
                foreach (Control e in mainGrid.Children)
                    e.FontFamily = value;
            }
            else IsDirty = true;
        }
    }

    internal Color DataColour
    {
        set
        {
            if (!BatchMode)
            {
                dataColour = value;
                setNewDataColour();
            }
            else IsDirty = true;
        }
    }

    private void setNewDataColour()
    {
        // Starts at index 1, skipping child 0, the top-left corner header. Each child that is not
        // a Header2D is cast to Basic2DPlate.
        for (int i = 1; i < mainGrid.Children.Count; i++)
        {
            if (mainGrid.Children[i] is Header2D)
                ((Header2D)mainGrid.Children[i]).TextColour = dataColour; else
                ((Basic2DPlate)mainGrid.Children[i]).TextColour = dataColour;
        }
    }

    /// <summary>
    /// This and the per-position setters that follow take a 1-based ID from 1 to rowsCount *
    /// columnsCount. They translate it through getRealIndex and cast the child to Basic2DPlate.
    /// </summary>
    internal void SetOuterColour(int iPosition, Color newOuterColour)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).OuterColour = newOuterColour;
        }
        else IsDirty = true;
    }

    internal void SetInnerColour(int iPosition, Color newInnerColour)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).InnerColour = newInnerColour;
        }
        else IsDirty = true;
    }

    internal void SetPosDataColour(int iPosition, Color newPosDataColour)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).TextColour = newPosDataColour;
        }
        else IsDirty = true;
    }

    internal void SetPosHoverText(int iPosition, string newHoverText)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).ToolTipText = newHoverText;
        }
        else IsDirty = true;
    }

    internal void SetPosIsCrossed(int iPosition, bool isCrossed)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsCrossed = isCrossed;
        }
        else IsDirty = true;
    }

    internal void SetPosIsFlagged(int iPosition, bool isFlagged)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsFlagged = isFlagged;
        }
        else IsDirty = true;
    }

    internal void SetPosIsHighlighted(int iPosition, bool isHighlighted)
    {
        if (!BatchMode)
        {
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsHighlighted = isHighlighted;
        }
        else IsDirty = true;
    }

    /// <summary>
    /// Membership in flashingList is what makes a position flash on each flashing call. Contains
    /// prevents duplicate entries. On removal, CheckColours is called so the position's colours are
    /// re-evaluated once it leaves the list.
    /// </summary>
    internal void SetPosIsFlashing(int iPosition, bool isFlashing)
    {
        if (!BatchMode)
        {
            if (isFlashing)
            {
                if (!flashingList.Contains(iPosition))
                    flashingList.Add(iPosition);
            }
            else
            {
                if (flashingList.Contains(iPosition))
                {
                    flashingList.Remove(iPosition);
                    ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).CheckColours();
                }
            }
        }
        else IsDirty = true;
    }

    /// <summary>
    /// Creates the header template with the loaded text size and colour, and creates new, empty
    /// selection, highlight and flashing lists.
    /// </summary>
    private void initializeObjects()
    {
        oneTableControl = new Header2D()
        {
            TextSize = fontSizeTarget,
            TextColour = dataColour,
            ControlSize = positionsSize
        };
        singleSelectionFigure = new List<int>();
        highlightedList = new List<int>();
        flashingList = new List<int>();
    }
    
    /// <summary>
    /// The static relative flag is set before any position is built, so each chart drawn in
    /// fillPositions uses it.
    /// </summary>
    private void redrawTable(PlateData dataObject)
    {
        Clear();
        setTableSize();
        if (relativeCharts)
            Basic2DPlate.SetRelative(true); else
            Basic2DPlate.SetRelative(false);
        
        makeCellsList(dataObject);
        IsDirty = false;
    }

    private void setTableSize()
    {
        // The extra row and column hold the headers.
        Rows = rowsCount + 1;
        Columns = columnsCount + 1;
        setHeaderDependentSize();
    }

    /// <summary>
    /// Example with positionsSize 30, 8 rows and 12 columns: headers shown gives 270 by 390.
    /// Headers hidden gives 240.01 by 360.01, where the 0.01 is the collapsed header row or column.
    /// </summary>
    private void setHeaderDependentSize()
    {
        if (displayHeaders)
        {
            mainGrid.Height = Rows * positionsSize;
            mainGrid.Width = Columns * positionsSize;
        }
        else
        {
            mainGrid.Height = (Rows - 1) * positionsSize + 0.01;
            mainGrid.Width = (Columns - 1) * positionsSize + 0.01;
        }
    }

    /// <summary>
    /// Builds the children strictly in row-major order through Add, which makes child index = row *
    /// Columns + column. Row 0 is the column headers, column 0 of each later row is a row label,
    /// and every other cell is a position.
    /// </summary>
    private void makeCellsList(PlateData dataObject)
    {
        uint controlID = 0;
        for (int i = 0; i < Rows; i++)
        {
            if (i == 0)
            {
                for (int j = 0; j < Columns; j++)
                {
                    // The corner (j == 0) and the last column header are not bordered. Only the
                    // last one gets a number, its column number j.
                    if ((j == 0) || (j == Columns - 1))
                    {
                        oneTableControl.IsBordered = false;
                        // j != 0 keeps a grid with no position columns, where the corner is also
                        // the last column, from getting a label.
                        if (j == Columns - 1 && j != 0)
                            oneTableControl.Text = j.ToString(CultureInfo.InvariantCulture); 
                    }
                    else
                    {
                        oneTableControl.Text = j.ToString(CultureInfo.InvariantCulture); 
                        oneTableControl.IsBordered = true;
                    }
                    // The corner keeps zero thickness. The last column header and the inner column
                    // headers each get a different thickness.
                    if (j != 0)
                    {
                        if (j == Columns - 1)
                            oneTableControl.SetThickness(1, 0, 0, 0); else
                            oneTableControl.SetThickness(0, 0, 1, 0);
                    }

                    oneTableControl.FontFamily = fontFamily;
                    oneTableControl.ControlSize = positionsSize;

                    Add(new Header2D(oneTableControl));
                    oneTableControl.SetThickness(0, 0, 0, 0);
                    oneTableControl.Text = "";
                }
            }
            else
            {
                for (int j = 0; j < Columns; j++)
                {
                    if (j == 0)
                    {
                        // Row labels come from MakeLabel, so they are letters, or numbers when
                        // IsRackStyle is on.
                        oneTableControl.Text = MakeLabel(i);
                        oneTableControl.IsBordered = true;
                        // Every row label except the last row's gets the extra thickness.
                        if (i != 0 && i != Rows - 1)
                            oneTableControl.SetThickness(0, 0, 0, 1);

                        oneTableControl.FontFamily = fontFamily;
                        oneTableControl.ControlSize = positionsSize;

                        Add(new Header2D(oneTableControl));
                        oneTableControl.SetThickness(0, 0, 0, 0);
                        oneTableControl.Text = "";
                    }
                    else
                    {
                        // IDs are counted over data cells only, in the same row-major order that
                        // getRealIndex assumes, so the first position is ID 1.
                        controlID++;

                        fillPositions(i, j, controlID, dataObject);
                    }
                }
            }
        }
        // highlightedList was filled by fillPositions during this loop.
        DoHighlight(highlightedList);
    }

    /// <summary>
    /// Builds one position for grid cell (i, j) from the data of controlID and appends it with Add.
    /// It also records its selection, highlight and flashing state in the instance lists.
    /// </summary>
    private void fillPositions(int i, int j, uint controlID, PlateData dataObject)
    {
        
        Basic2DPlate position;        
        // Circles are used only for non-chart plates; XY and XYZ plates always get squares.
        if (posShape == Enumerations.PlateControlPosShape.Circle
            && plateControlDataType != Enumerations.PlateControlDataType.XYList
            && plateControlDataType != Enumerations.PlateControlDataType.XYZList)
        {
            position = new CirclePlate(plateControlDataType);
            position = setAnglesToEllipse(i, j, (CirclePlate) position);
        }
        else
            position = new SquarePlate(plateControlDataType);

        // This is a static setting, rewritten for each position.
        Basic2DPlate.PosOuterSize = posOuterSize;
        position.ControlSize = positionsSize;
        position.ID = (int)controlID;

        if (dataObject.PositionIsNotNull(controlID))
        {
            position.InnerColour = dataObject.GetInnerColour(controlID);
            position.ToolTipText = dataObject.GetPosHoverText(controlID);

            string posValue;
            PlateDataXYZ dataObjectXYZ;

            if (plateControlDataType == PlateControlDataType.Numeric
                || plateControlDataType == PlateControlDataType.Textual)
            {

                posValue = ((PlateDataNumeric)dataObject).GetPosition(controlID).Value;
                // Numeric values are stored in invariant form and converted to current-culture
                // text for display. For example, "1.5" is shown as "1,5" under a culture that uses
                // a decimal comma.
                if (plateControlDataType == PlateControlDataType.Numeric)
                    if (!string.IsNullOrEmpty(posValue))
                        posValue = Convert.ToDouble(posValue, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                
                if (!string.IsNullOrEmpty(posValue))
                    position.SetInnerValue(posValue);

                // When no hover text was supplied, a numeric position's tooltip falls back to its
                // ControlText, parsed and reprinted in the current culture.
                if (string.IsNullOrEmpty(position.ToolTipText))
                    if (plateControlDataType == PlateControlDataType.Numeric)
                        if (!string.IsNullOrEmpty(position.ControlText))
                            position.ToolTipText =
                                Convert.ToDouble(position.ControlText, CultureInfo.CurrentCulture).ToString(CultureInfo.CurrentCulture);

            }
            else if (plateControlDataType == PlateControlDataType.XYList
                || plateControlDataType == PlateControlDataType.XYZList)
            {
                if (plateControlDataType == PlateControlDataType.XYList)
                    position.SetPointsXY(((PlateDataXY)dataObject).GetPosition(controlID).Points);

                if (plateControlDataType == PlateControlDataType.XYZList)
                {
                    dataObjectXYZ = dataObject as PlateDataXYZ;
                    if (dataObjectXYZ != null)
                    {
                        position.Xmax = dataObjectXYZ.XYZMaxX;
                        position.Ymax = dataObjectXYZ.XYZMaxY;

                        position.SetPointsXYZ(dataObjectXYZ.GetPosition(controlID).Points);
                    }

                }

                // In point mode the stored pointData and pointNum choose what is drawn. Otherwise
                // the full XY or XYZ chart is drawn, and a relative XYZ chart is scaled by the
                // plate's MaxZ.
                if (pointMode)
                    position.DrawGraphicsInPointMode(pointData, pointNum);
                else
                {
                    if (plateControlDataType == PlateControlDataType.XYList)
                        position.DrawXYListGraphics();
                    else
                        if (relativeCharts)
                            position.DrawXYZListGraphics(
                                ((PlateDataXYZ)dataObject).MaxZ);
                        else
                            position.DrawXYZListGraphics();
                }

            }

            position.Background = 
                new SolidColorBrush(oneTableControl.ForegroundColour);

            // A Transparent outer colour means none was given, so the plate colour is used.
            if (dataObject.GetOuterColour(controlID) != Colors.Transparent)
                position.OuterColour = dataObject.GetOuterColour(controlID); else
                position.OuterColour = dataObject.PlateColour;

            position.IsFlagged = dataObject.GetPosIsFlagged(controlID);
            position.IsSelected = dataObject.GetPosIsSelected(controlID);
            position.IsHighlighted = dataObject.GetPosIsHighlighted(controlID);
            position.IsCrossed = dataObject.GetPosIsCrossed(controlID);
            position.IsFlashing = dataObject.GetPosIsFlashing(controlID);
        }
        else
        {
            position.InnerColour = Colors.White;
            position.OuterColour = dataObject.PlateColour;
            position.SetInnerValue("");
        }

        // The per-position data colour wins unless it is Transparent, in which case the plate-wide
        // dataColour is used.
        if (dataObject.GetPosDataColour(controlID) != Colors.Transparent)
            position.TextColour = dataObject.GetPosDataColour(controlID); else
            position.TextColour = dataColour;

        position.ControlSize = positionsSize;
        position.FontFamily = fontFamily;

        if (position.IsFlagged)
            position.SetFlag();
        if (position.IsCrossed)
            position.DrawCross();
        // Contains keeps each ID in a list at most once.
        if (position.IsSelected)
            if (!singleSelectionFigure.Contains((int)controlID))
                singleSelectionFigure.Add((int)controlID);
        if (position.IsHighlighted)
            if (!highlightedList.Contains((int)controlID))
                highlightedList.Add((int)controlID);

        if (position.IsFlashing)
            if (!flashingList.Contains((int)controlID))
                flashingList.Add((int)controlID);

        // Point lists are cleared after the chart is drawn. ResetPointsXY and ResetPointsXYZ
        // supply points again when a chart is redrawn.
        Add(position);
        if (plateControlDataType == PlateControlDataType.XYList 
            || plateControlDataType == PlateControlDataType.XYZList)
            position.ClearPoints();
    }

    internal static bool IsOnPlate
    {
        set
        {
            // Setting false sets lastIData to -1, so the next MouseEnter raises MouseOver even
            // when it is over the same location as before.
            if(!value)
                lastIData = -1;
        }
    }

    internal void Position_MouseEnter(object sender, MouseEventArgs e)
    {
        // GetLocationTypes also sets iData. Both are compared with the static last values, so
        // repeated entries into the same place raise MouseOver only once.
        LocationType currentLocationTypes = GetLocationTypes();
        if (currentLocationTypes != lastLocationType || iData != lastIData)
        {
            if (MouseOver != null)
            {
                MouseOver(currentLocationTypes, iData);
            }
            lastLocationType = currentLocationTypes;
            lastIData = iData;
        }

    }

    /// <summary>
    /// Set as a side effect of GetLocationTypes and read right after it.
    /// </summary>
    internal int iData {get;set;}

    /// <summary>
    /// A position ID of 0 under the mouse means no position. In that case the header under the
    /// mouse decides between a column header (iData = column number), a row header (iData = row
    /// number from unLabel), and RowCol or NotOnPlate (iData = 0).
    /// </summary>
    internal LocationType GetLocationTypes()
    {
        if (Basic2DPlate.CurrentIDUnderMouse() == 0)
        {
            if (!string.IsNullOrEmpty(Header2D.CurrentHeaderIDUnderMouse()))
            {
                // A header ID that starts with a digit is a column number, unless the mouse is over
                // a row header. Otherwise it is a row
                // label, which unLabel turns back into a row number.
                if (char.IsDigit(Header2D.CurrentHeaderIDUnderMouse(), 0) && !isRowHeaderUnderMouse())
                {
                    iData = int.Parse(Header2D.CurrentHeaderIDUnderMouse(), CultureInfo.InvariantCulture);
                    return LocationType.ColHeader;
                }
                else
                {
                    iData = unLabel(Header2D.CurrentHeaderIDUnderMouse());
                    return LocationType.RowHeader;
                }
            }
            else
            {
                // A header that reports no ID, such as the empty corner, counts as RowCol.
                iData = 0;
                if (Header2D.IsHeaderUnderMouse)
                    return LocationType.RowCol; else
                    return LocationType.NotOnPlate;
            }
        }
        else
        {
            iData = Basic2DPlate.CurrentIDUnderMouse();
            return LocationType.Position;
        }
    }

    /// <summary>
    /// Row headers sit at child index i * Columns, the first cell of each data row. The method
    /// returns the first row whose header text equals label, or 0 when none matches.
    /// </summary>
    private int unLabel(string label)
    {
        for (int i = 1; i <= rowsCount; i++)
        {
            Header2D pos = (Header2D)mainGrid.Children[i * Columns];
            if (pos.Text == label)
                return i;
        }
        return 0;
    }

    private bool isRowHeaderUnderMouse()
    {
        // The bound check keeps the index inside Children when the grid has fewer children than
        // rowsCount suggests.
        for (int i = 1; i <= rowsCount && i * Columns < mainGrid.Children.Count; i++)
            if (mainGrid.Children[i * Columns].IsMouseOver)
                return true;
        return false;
    }

    internal static bool IsRackStyle { get; set; }
    /// <summary>
    /// In rack style the row number is returned as-is. Otherwise 1 gives "A", 26 gives "Z", 27
    /// gives "AA" (aChar 1, cChar 0), 28 gives "AB", and 702 gives "ZZ".
    /// </summary>
    internal static string MakeLabel(int marker)
    {
        if (IsRackStyle)
            return marker.ToString(CultureInfo.InvariantCulture);
        else
        {
            string result = "";
            marker--;
            int aChar = marker / 26;
            int cChar = marker % 26;

            if (aChar > 0)
            {
                result += ((char)(aChar + 64)).ToString();
            }
            result += ((char)(cChar + 65)).ToString();

            return result;
        }
    }

    /// <summary>
    /// i and j are grid coordinates, so (1, 1) is the first data cell. Each flag marks one corner
    /// position of the plate. On a plate with a single row, a corner cell gets both a top and a
    /// bottom flag.
    /// </summary>
    private CirclePlate setAnglesToEllipse(int i, int j, CirclePlate simpleEllipse)
    {
        if (i == 1 && j == 1)
            simpleEllipse.IsTopLeft = true;
        else
            simpleEllipse.IsTopLeft = false;

        if (i == Rows - 1 && j == Columns - 1)
            simpleEllipse.IsBottomRight = true;
        else
            simpleEllipse.IsBottomRight = false;

        if (i == Rows - 1 && j == 1)
            simpleEllipse.IsBottomLeft = true;
        else
            simpleEllipse.IsBottomLeft = false;

        if (i == 1 && j == Columns - 1)
            simpleEllipse.IsTopRight = true;
        else
            simpleEllipse.IsTopRight = false;
        return simpleEllipse;
    }

    internal void SetContentVisible(bool isVisible)
    {
        // Chart plates toggle their graphic grid; all other plates toggle their text.
        for (int i = 0; i < mainGrid.Children.Count; i++)
            if (mainGrid.Children[i] is Basic2DPlate)
                if (plateControlDataType == PlateControlDataType.XYList 
                    || plateControlDataType == PlateControlDataType.XYZList)
                    ((Basic2DPlate)mainGrid.Children[i]).SetGraphicGridVisibility(isVisible);
                else
                    ((Basic2DPlate)mainGrid.Children[i]).SetTextVisibility(isVisible);
    }


    /// <summary>
    /// A one-shot switch: DoTransform uses a zero duration when it is set and then clears it.
    /// </summary>
    internal static bool NeedFastTransform
    {
        get;
        set;
    }

    internal double DoTransform(ScaleTransform transform, bool isViewZoomXXX, double scaleSize)
    {
        // Assigning LayoutTransform makes the scale affect layout, not only rendering.
        LayoutTransform = transform;

        Duration duration;
        if (!NeedFastTransform)
        {
            if (isViewZoomXXX)
                    duration = TimeSpan.FromMilliseconds(ViewTransformTimeZoom); else
                    duration = TimeSpan.FromMilliseconds(ViewTransformTime);
        }
        else duration = TimeSpan.FromMilliseconds(0);

        // A single animation runs from the current ScaleX to scaleSize and is applied to both
        // axes, so X and Y end up equal. For example, with ScaleX 1 and scaleSize 2, both animate
        // to 2 over the configured time.
        DoubleAnimation animation
            = new DoubleAnimation(transform.ScaleX, scaleSize, duration);
        transform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
        transform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);

        NeedFastTransform = false;
        return scaleSize;


    }
    internal Color HeaderColour
    {
        set
        {
            if (!BatchMode)
            {
                headerColour = value;
                setHeaderColour();
            }
            else IsDirty = true;
        }
    }

    private void setHeaderColour()
    {
        // Sets ForegroundColour on every header. Position backgrounds keep the colour they were
        // given from the template.
        for (int i = 0; i < mainGrid.Children.Count; i++)
            if (mainGrid.Children[i] is Header2D)
                ((Header2D)mainGrid.Children[i]).ForegroundColour = headerColour;
    }

    /// <summary>
    /// Shrinks the header font in proportion when the widest header text reaches the cell size. For
    /// example, default 12, text size 60 and PositionsSize 30 give a ratio of 2 and a font of 6. A
    /// text size of 0 leaves the size unchanged.
    /// </summary>
    internal void RecalculateHeaderFontSize(double maxHeaderTextSize, double defaultFontSize)
    {
        if (maxHeaderTextSize != 0)
        {
            if (maxHeaderTextSize / PositionsSize >= 1)
                HeaderFontSize = defaultFontSize / (maxHeaderTextSize / PositionsSize);
            else
                HeaderFontSize = defaultFontSize;
        }
    }

    internal static bool is3DPlate
    {
        get;
        set;
    }
    /// <summary>
    /// Picks a font size by position shape. With isRedraw it is applied directly, bypassing
    /// BatchMode. Otherwise a 3D plate goes through the FontSizeTarget setter, which applies the
    /// size only when BatchMode is off.
    /// </summary>
    internal void RecalculatePositionFontSize(double maxTextSize, double defaultFontSize, bool isRedraw)
    {
        
        if (maxTextSize != 0)
        {
            double newSize;
            if (posShape == PlateControlPosShape.Square)
                newSize = GetSquareFontSize(maxTextSize, defaultFontSize);
            else
                newSize = GetCircleFontSize(maxTextSize, defaultFontSize);

            if (!isRedraw)
            {
                if (is3DPlate)
                    FontSizeTarget = newSize;
                else
                {
                    // With BatchMode forced on, the FontSizeTarget setter only sets IsDirty, so
                    // the stored target and the positions stay unchanged. The previous BatchMode
                    // is then restored.
                    bool halp = BatchMode;
                    BatchMode = true;
                    FontSizeTarget = newSize;
                    BatchMode = halp;
                }
            }
            else
                setFontSizeTarget(newSize);
        
        }
    }

    internal bool GetMustRecalcSize(double maxTextSize, double defaultFontSize)
    {
        double newSize;
        if (posShape == PlateControlPosShape.Square)
            newSize = GetSquareFontSize(maxTextSize, defaultFontSize);
        else
            newSize = GetCircleFontSize(maxTextSize, defaultFontSize);

        // An exact comparison against the stored target, so any difference in the computed size
        // reports true.
        if (newSize != FontSizeTarget)
            return true;
        return false;
    }

    /// <summary>
    /// size1 is the cell size left after the outer ring percentage. Example: PositionsSize 40 and
    /// PosOuterSize 20 give size1 = 32. Text 36 wide gives 36 / (32 - 2) = 1.2, which is at least
    /// 1, so the font becomes default / (36 / 28.8), that is 12 / 1.25 = 9.6. The result is never
    /// below the plate minimum.
    /// </summary>
    private double GetSquareFontSize(double maxTextSize, double defaultFontSize)
    {
        double fontSize;

        double size1 = PositionsSize * (1 - (PosOuterSize / 100.0));
            
                
        if (Math.Abs((maxTextSize / ((PositionsSize * (1 - (PosOuterSize / 100.0))) 
            - PositionsSize / 20.0))) >= 1)
            fontSize = defaultFontSize / (maxTextSize / (size1 - size1 / 10)); else
            fontSize = defaultFontSize;

        if (fontSize < PlateData.MinimalFontSize)
            fontSize = PlateData.MinimalFontSize;
        return fontSize;
    }

    private double GetCircleFontSize(double maxTextSize, double defaultFontSize)
    {
        double fontSize;
        // PositionsSize / 10 is integer division. Example: PositionsSize 45 gives 45 - 4 = 41, so
        // text 50 wide gives default / (50 / 41). The result is clamped to the plate minimum.
        if (Math.Abs((maxTextSize / (PositionsSize - PositionsSize / 10))) >= 1)
            fontSize = defaultFontSize / (maxTextSize / (PositionsSize - PositionsSize / 10)); else
            fontSize = defaultFontSize;

        if (fontSize < PlateData.MinimalFontSize)
            fontSize = PlateData.MinimalFontSize;

        return fontSize;
    }

    /// <summary>
    /// Measures the ControlText of every position and returns the one with the largest measured
    /// width or height. On a tie the first wins, and the result is empty when nothing measures
    /// above 0.
    /// </summary>
    internal string GetMaxText()
    {
        double maxTextSize = 0;
        string maxText = "";
        for (int i = 1; i <= (Rows - 1) * (Columns - 1); i++)
        {
            string currentText = ((Basic2DPlate)mainGrid.Children[getRealIndex(i)]).ControlText;
            double textSize = getTextSize(currentText);
            if (textSize > maxTextSize)
            {
                maxTextSize = textSize;
                maxText = currentText;
            }
        }
        return maxText;
    }

    /// <summary>
    /// Measures with a System.Drawing font of the same family at FontSizeActual in italic, using
    /// WinForms TextRenderer. It returns the larger of width and height, so tall text counts as
    /// well as wide text.
    /// </summary>
    private double getTextSize(string maxText)
    {

        System.Drawing.FontStyle defaultWindowsFontStyle = System.Drawing.FontStyle.Italic;
        System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Italic;

        System.Drawing.Font calculatedfont;
        try
        {
            calculatedfont = new System.Drawing.Font(fontFamily.ToString(), (float)FontSizeActual, fontStyle);
        }
        catch
        {
            calculatedfont = new System.Drawing.Font(fontFamily.ToString(), (float)FontSizeActual, defaultWindowsFontStyle);
        }

        double width = System.Windows.Forms.TextRenderer.MeasureText(maxText, calculatedfont).Width;

        double height = System.Windows.Forms.TextRenderer.MeasureText(maxText, calculatedfont).Height;

        return width > height ? width : height;

    }

    /// <summary>
    /// An unselected position is selected. A selected one is deselected only when
    /// deselectIfSelected is true, which makes the method a toggle in that case.
    /// </summary>
    internal void Select(int index, bool deselectIfSelected)
    {
        int realIndex = getRealIndex(index);
        if (mainGrid.Children[realIndex] is Basic2DPlate)
        {
            if (!((Basic2DPlate)mainGrid.Children[realIndex]).IsSelected)
                ((Basic2DPlate)mainGrid.Children[realIndex]).Select();
            else
              if (deselectIfSelected)
                    ((Basic2DPlate)mainGrid.Children[realIndex]).Deselect();

        }
    }

    internal void Deselect(int index)
    {
        if (mainGrid.Children[getRealIndex(index)] is Basic2DPlate)
            ((Basic2DPlate)mainGrid.Children[getRealIndex(index)]).Deselect();
    }
    /// <summary>
    /// Returns the positions in the rectangle with the two IDs as corners, found as the
    /// intersection of the rows spanned and the columns spanned. Example with 3 columns and 3 rows:
    /// (2, 9) gives 2, 5, 8, 3, 6, 9. Equal IDs give an empty list.
    /// </summary>
    internal List<int> SelectGrid(int startPosition, int endPosition)
    {
        List<int> rowList;
        List<int> columnList;

        List<int> dif = new List<int>();
        if (startPosition != endPosition)
        {
            // When the start ID is in the last column (remainder 0), the helpers are called with
            // the two IDs swapped.
            if (startPosition % (Columns - 1) != 0)
            {
                rowList = selectWholeRows(startPosition, endPosition);
                columnList = selectWholeColumns(startPosition, endPosition);
            }
            else
            {
                rowList = selectWholeRows(endPosition, startPosition);
                columnList = selectWholeColumns(endPosition, startPosition);
            }
            for (int i = 0; i < columnList.Count; i++)
                if (rowList.Contains(columnList[i]))
                    dif.Add(columnList[i]);
        }
        return dif;
    }

    /// <summary>
    /// Returns every ID between the two, inclusive, in ascending order whatever the argument order.
    /// For example, (5, 2) gives 2, 3, 4, 5. Equal IDs give an empty list.
    /// </summary>
    internal static List<int> SelectRows(int firstPos, int lastPos)
    {
        List<int> list = new List<int>();
        int tmpIndex;
        if (firstPos < lastPos)
        {
            tmpIndex = firstPos;
            for (; tmpIndex <= lastPos; tmpIndex++)
                list.Add(tmpIndex);
        }
        else
            if (firstPos > lastPos)
            {
                tmpIndex = lastPos;
                for (; tmpIndex <= firstPos; tmpIndex++)
                    list.Add(tmpIndex);
            }
        return list;

    }

    /// <summary>
    /// Selects a run in column-major order. Two IDs in the same column give that column's IDs
    /// between them. Otherwise it takes the rest of the left column downward, all inner columns,
    /// and the right column from its ID upward. Example with 3 columns and 3 rows: (4, 3) gives 4,
    /// 7, then 2, 5, 8, then 3.
    /// </summary>
    internal List<int> SelectColumns(int firstPos, int lastPos)
    {
        List<int> columnList = new List<int>();
        if (firstPos == lastPos)
            return columnList;
        else
        if ((firstPos % (Columns - 1)) == (lastPos % (Columns - 1)))
        {
            int tmpIndex;
            if (firstPos < lastPos)
            {
                tmpIndex = firstPos;
                for (; tmpIndex <= lastPos; tmpIndex += (Columns - 1))
                    columnList.Add(tmpIndex);
            }
            else
            {
                tmpIndex = lastPos;
                for (; tmpIndex <= firstPos; tmpIndex += (Columns - 1))
                    columnList.Add(tmpIndex);
            }
            return columnList;
        }
        else
        {
            int i1 = int.Parse(getColumn(firstPos), CultureInfo.CurrentCulture);
            int i2 = int.Parse(getColumn(lastPos), CultureInfo.CurrentCulture);
            // Orders the two IDs so that firstPos is in the column with the smaller number.
            if (i1 > i2)
            {
                int tt = firstPos;
                firstPos = lastPos;
                lastPos = tt;
            }
            columnList.AddRange(selectDownFrom(firstPos));
            // The ID with the smaller remainder is passed second, because only the second argument
            // has a remainder of 0 mapped to the last column.
            if ((firstPos % (Columns - 1)) > (lastPos % (Columns - 1)))
                columnList.AddRange(selectInnerColumns(firstPos, lastPos));
            else
                columnList.AddRange(selectInnerColumns(lastPos, firstPos));
            columnList.AddRange(selectUpFrom(lastPos));



        }
        return columnList;
    }
    /// <summary>
    /// From firstPos down its column to the last row. Called with a column number 1..Columns-1, it
    /// returns the whole column, because those IDs form the first row.
    /// </summary>
    private List<int> selectDownFrom(int firstPos)
    {
        List<int> list = new List<int>();
        for (int i = firstPos; i <= ((Columns - 1) * (Rows - 1)); i += (Columns - 1))
            list.Add(i);
        return list;
    }
    /// <summary>
    /// From lastPos up its column to the first row, in descending order.
    /// </summary>
    private List<int> selectUpFrom(int lastPos)
    {
        List<int> list = new List<int>();
        for (int i = lastPos; i > 0; i -= (Columns - 1))
            list.Add(i);
        return list;
    }

    /// <summary>
    /// Every position in the columns strictly between the two IDs' columns; adjacent columns give
    /// an empty list.
    /// </summary>
    private List<int> selectInnerColumns(int firstPos, int lastPos)
    {
        List<int> list = new List<int>();
        int i1 = firstPos % (Columns - 1);
        int i2 = lastPos % (Columns - 1);
        if (i2 == 0)
            i2 = (Columns - 1);
        if (i1 > i2)
        {
            int t = i1;
            i1 = i2;
            i2 = t;
        }
        i1++;
        i2--;
        for (int i = i1; i <= i2; i++)
            list.AddRange(selectDownFrom(i));
        return list;
    }

    /// <summary>
    /// Collects the full rows of both IDs and of every row between them, stepping by one row width.
    /// The list may hold duplicates; SelectGrid uses it only for Contains.
    /// </summary>
    private List<int> selectWholeRows(int firstPos, int lastPos)
    {
        List<int> rowList = new List<int>();
        rowList.AddRange(selectOneRow(firstPos));
        if (lastPos > firstPos)
        {
            if ((lastPos / (Columns - 1)) > (firstPos / (Columns - 1) + 1))
                for (int i = lastPos - (Columns - 1); i > firstPos; i -= (Columns - 1))
                    rowList.AddRange(selectOneRow(i));

        }
        else
        {
            if ((firstPos / (Columns - 1)) > (lastPos / (Columns - 1)))
                for (int i = firstPos - (Columns - 1); i > lastPos; i -= (Columns - 1))
                    rowList.AddRange(selectOneRow(i));

        }
        rowList.AddRange(selectOneRow(lastPos));
        return rowList;
    }

    /// <summary>
    /// Every position in the columns from one ID's column to the other's, inclusive. A remainder of
    /// 0 on either side is mapped to the last column.
    /// </summary>
    private List<int> selectWholeColumns(int firstPos, int lastPos)
    {
        List<int> columnList = new List<int>();
        int i1 = firstPos % (Columns - 1);
        int i2 = lastPos % (Columns - 1);
        if (i2 == 0)
            i2 = (Columns - 1);
        if (i1 == 0)
            i1 = (Columns - 1);
        if (i1 > i2)
        {
            int t = i1;
            i1 = i2;
            i2 = t;
        }
        for (int i = i1; i <= i2; i++)
            columnList.AddRange(selectDownFrom(i));
        return columnList;
    }
    /// <summary>
    /// Returns the IDs of the row holding onePos. A last-column ID is first stepped back by one so
    /// the remainder arithmetic stays in the same row. Example with 3 columns: 6 becomes 5, then 5
    /// - 1 = 4, giving 4, 5, 6.
    /// </summary>
    private List<int> selectOneRow(int onePos)
    {
        List<int> list = new List<int>();
        if (onePos % (Columns - 1) == 0)
            onePos--;
        onePos -= (onePos % (Columns - 1) - 1);
        for (int i = onePos; i < onePos + (Columns - 1); i++)
            list.Add(i);
        return list;
    }
    internal uint[] SelectedPositions
    {
        // Returns the 1-based IDs of selected positions in ascending order.
        get
        {
            List<uint> positionsList = new List<uint>();
            for (int i = 1; i <= rowsCount * columnsCount; i++)
                if (mainGrid.Children[getRealIndex(i)] != null)
                    if (((Basic2DPlate)mainGrid.Children[getRealIndex(i)]).IsSelected)
                        positionsList.Add((uint)i);
            return positionsList.ToArray();
        }
        // Marks each listed ID as selected. For a child slot that is null, a new square or circle
        // plate is built with its ID set to the loop index and appended at the current fill cursor
        // through Add.
        set
        {
            List<uint> tmpList = new List<uint>(value);
            for (int i = 0; i < tmpList.Count; i++)
            {
                if (mainGrid.Children[getRealIndex((int)tmpList[i])] != null)
                    ((Basic2DPlate)mainGrid.Children[getRealIndex((int)tmpList[i])]).IsSelected = true; else
                {
                    if (posShape == PlateControlPosShape.Square)
                    {
                        SquarePlate sq = new SquarePlate(plateControlDataType);
                        sq.ID = i;
                        Add(sq);
                    }
                    else
                    {
                        CirclePlate ci = new CirclePlate(plateControlDataType);
                        ci.ID = i;
                        Add(ci);
                    }
                }
            }

        }
    }

    /// <summary>
    /// The stored text lives in a static Basic2DPlate member shared by all positions. A local copy
    /// is kept for StableSelectedHoverText and SetSelectionToolTip.
    /// </summary>
    internal string SelectedHoverText
    {
        get
        {
            return Basic2DPlate.SelectedToolTipText;
        }
        set
        {
            if (!BatchMode)
            {
                Basic2DPlate.SelectedToolTipText = value;
                selectedHoverText = value;
            }
            else IsDirty = true;
        }
    }

    internal string StableSelectedHoverText
    {
        get
        {
            // Over a position this returns that position's InnerValue; otherwise it returns the
            // text last set through SelectedHoverText.
            if (Basic2DPlate.CurrentIDUnderMouse() != 0)
                return ((Basic2DPlate)mainGrid.Children[getRealIndex(Basic2DPlate.CurrentIDUnderMouse())]).InnerValue;
            else
                return selectedHoverText;
        }
    }
    /// <summary>
    /// Used only when no custom selected hover text is set. It builds "row+column-&gt;row+column"
    /// with the upper end first. Rows are compared by label length and then by ordinal order, so
    /// "Z" comes before "AA". In the same row, the lower column comes first. Example with 12
    /// columns: (30, 5) gives "A5-&gt;C6".
    /// </summary>
    internal void SetSelectionToolTip(int firstPos, int lastPos)
    {
        if (string.IsNullOrEmpty(selectedHoverText))
        {
            string rowFirst = getRow(firstPos);
            string columnFirst = getColumn(firstPos);
            string rowLast = getRow(lastPos);
            string columnLast = getColumn(lastPos);

            int rowSort = string.CompareOrdinal(rowFirst, rowLast);

            string rowFirst1 = getRow(firstPos);
            string rowLast1 = getRow(lastPos);

            string LefToRightTop =
                getRow(firstPos) + getColumn(firstPos) + @"->" + getRow(lastPos) + getColumn(lastPos);

            string RightToLeftTop =
                getRow(lastPos) + getColumn(lastPos) + @"->" + getRow(firstPos) + getColumn(firstPos);

            if (rowFirst1.Length > rowLast1.Length)
            {
                Basic2DPlate.SelectedToolTipText = RightToLeftTop;
            }
            else if (rowFirst1.Length < rowLast1.Length)
            {
                Basic2DPlate.SelectedToolTipText = LefToRightTop;
            }
            else
            {
                if (rowSort < 0)
                {
                    Basic2DPlate.SelectedToolTipText = LefToRightTop;
                }
                else if (rowSort > 0)
                {
                    Basic2DPlate.SelectedToolTipText = RightToLeftTop;
                }
                else
                    Basic2DPlate.SelectedToolTipText =
                        int.Parse(columnFirst, CultureInfo.InvariantCulture) > int.Parse(columnLast, CultureInfo.InvariantCulture)
                            ? RightToLeftTop : LefToRightTop;
            }
        }
    }

    internal void SetPosIsSelected(int iPosition, bool isSelected)
    {
        if(!BatchMode)
            ((Basic2DPlate)mainGrid.Children[getRealIndex(iPosition)]).IsSelected = isSelected; else
            IsDirty = true;
    }

    /// <summary>
    /// Same walk as the SelectedPositions getter, but it returns a List&lt;int&gt; and casts each
    /// child without a null check.
    /// </summary>
    internal List<int> selectedItemsList()
    {
        List<int> selectedItems = new List<int>();
        for (int i = 1; i <= rowsCount * columnsCount; i++)
            if (((Basic2DPlate)mainGrid.Children[getRealIndex(i)]).IsSelected)
                selectedItems.Add(i);
        return selectedItems;
    }

}
}
