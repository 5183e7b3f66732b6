/*
 * Draws a plate as a WPF Grid: a header row and a header column of PlateHeaderCell objects around
 * PlateHeight×PlateWidth position cells, numbered from 1 in row-major order. LoadPlate copies the
 * settings out of a PlateData with BatchMode on, builds the row and column definitions, and adds
 * every child in row-major order through AddToGrid. Later setters and the SetCell* methods find a
 * position by number through ToChildIndex, so LoadPlate must have built the grid first. While
 * BatchMode is on, most setters drop the new value and only set IsDirty. Mouse-over state, several
 * PlatePosition settings and some flags are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using WPFPlateControl.Enumerations;
using WPFPlateControl.MouseEvents;
using WPFPlateControl.PlateControlData;
using WPFPlateControl.PlateControlData.Element;

namespace PlateControls
{
    /// <summary>
    /// UserControl whose Content is a single Grid; every visual it shows is a child of that grid,
    /// and each position's number can be turned into its child index.
    /// </summary>
    internal class PlateView2 : UserControl
    {
        #region Member variables

        private Grid myGrid = new Grid();                           // The grid which will make up the UserControl

        /// <summary>
        /// Next free cell for AddToGrid. It moves across a row and then down, and ClearGrid sets it
        /// back to zero.
        /// </summary>
        private int Row = 0;                                        // Used to keep track of where the control is in the Grid
        private int Col = 0;                                        // Used to keep track of where the control is in the Grid
        private PlateSettings plateSettings;

        /// <summary>
        /// Set in parseParams as SegmentCount / 100, so a setting of 150 gives 1.5.
        /// </summary>
        private double scaleFactor;
        /// <summary>
        /// Milliseconds, exposed as FastAnimationMs and used by AnimateScale for the animation
        /// length.
        /// </summary>
        private int fastAnimationMs;
        private int slowAnimationMs;
        /// <summary>
        /// Text size given to header cells through CellFontSize; positions get theirs through
        /// ApplyFontSize.
        /// </summary>
        private double cellFontSize;

        /// <summary>
        /// For XY and XYZ data, true means each position draws one point through DoXYChart rather
        /// than a full chart.
        /// </summary>
        private bool pointMode;
        private PointDataType myPointDataType;
        private uint myPointNum;
        /// <summary>
        /// When true, charts use one shared range (XY) or one shared maximum Z (XYZ) for every
        /// position.
        /// </summary>
        private bool relativeCharts;
        /// <summary>
        /// When false, the header row and header column are squeezed to 0.01 px but still exist, so
        /// child indexes are the same either way.
        /// </summary>
        private bool displayHeaders;
        private PlateControlPosShape squareShape;
        private int posOuterSize;                                   // Percentage of sq size top allow for outer edge of the sq
        private int cellSize;
        /// <summary>
        /// Font size last asked for; 0 means none was set, and EffectiveFontSize then gives the
        /// minimum font size.
        /// </summary>
        private double myFontSizeTarget;

        private int plateHeight;                                    // The number of positions down the plate
        private int plateWidth;                                     // The number of positions across the plate
        private PlateControlDataType ctrlDataType;                  // The type of data to display. Numeric or Text
        /// <summary>
        /// Largest X and Y for XYZ data, copied onto each position before its XYZ chart is built in
        /// LoadXYZElement.
        /// </summary>
        private int xyzMaxX;
        private int xyzMaxY;

        private NumericFormat dataFormat;                           // The format of the data
        private FontFamily fontFamily;                              // The font family of the data
        private Color additionalInfoColour;
        /// <summary>
        /// One header cell that is reused: calcPlate changes its text and gradient, then copies it
        /// into each new header cell.
        /// </summary>
        private PlateHeaderCell headerTemplate;                     // Template for the header cells

        /// <summary>
        /// Position numbers that addPosition found highlighted; calcPlate passes them to
        /// ApplyHighlight after the grid is built.
        /// </summary>
        private List<int> highlightedPositions;
        /// <summary>
        /// Position numbers that the flashing handler toggles each time it runs. SetCellFlashing
        /// adds and removes entries, with no duplicates.
        /// </summary>
        private List<int> flashingPositions;

        /// <summary>
        /// Static event raised by Position_MouseEnter. It is shared by every instance, along with
        /// the previous location and data used to skip repeated events.
        /// </summary>
        internal static LocationMouseOverEventHandler LocationMouseOver;
        static LocationType prevLocation;
        static int prevData;
        private Color plateColour;                                  // The fill colour of the plate

        /// <summary>
        /// Position numbers marked selected in the data during LoadPlate, stored once each.
        /// </summary>
        private List<int> selectedPositions;

        /// <summary>
        /// Tool tip text set from outside. When it is not empty, UpdateToolTip does nothing and
        /// CurrentText returns it when no site is under the mouse.
        /// </summary>
        private string selToolTip;
        /// <summary>
        /// While true, most setters keep nothing and only set IsDirty. LoadPlate turns it on during
        /// setup, and SetPositionSize briefly turns it on.
        /// </summary>
        private bool batchMode;
        private bool dirtyFlag;
        /// <summary>
        /// Storage for iData, the number that goes with the last location found by GetLocationType.
        /// </summary>
        private int addInfo;

        /// <summary>
        /// Number of digits passed to NumericFormatter.Format. For numeric data, LoadPlate replaces
        /// it with NumericFormatData, and NumericFormatDigits can change it.
        /// </summary>
        private int MatrixSz = 6;                                   // How many significant figures in the matrices ?

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes the control and sets the grid as its content.
        /// </summary>
        internal PlateView2()
        {
            // Settings have to be read before the grid is used, because cellSize sets every row
            // and column size.
            parseParams();
            Content = myGrid;
        }

        /// <summary>
        /// Reads PlateSettings with the invariant culture. It sets this control's cell size and
        /// animation times, and also static PlatePosition values (flash period, selected point
        /// size, selected and highlighted colours) that every position shares.
        /// </summary>
        private void parseParams()
        {
            plateSettings = new PlateSettings(CultureInfo.InvariantCulture);
            scaleFactor = plateSettings.SegmentCount / 100d;
            fastAnimationMs = plateSettings.ReportInterval;
            slowAnimationMs = plateSettings.AnimationDuration;
            PlatePosition.FlashPeriod = plateSettings.FlashPeriod;
            PlatePosition.SelectedPointSize = plateSettings.BorderWidth;
            PlatePosition.SelectedColour = plateSettings.PlateColour;
            PlatePosition.HighlightedColour = plateSettings.TextColour;
            cellSize = plateSettings.LengthLimit;
        }
        #endregion

        #region Grid layout

        /// <summary>
        /// Setting it rebuilds all row definitions: row 0 is 0.01 px when headers are hidden, every
        /// other row is cellSize. displayHeaders and cellSize must be set before it is assigned.
        /// </summary>
        internal int RowCount
        {
            get { return myGrid.RowDefinitions.Count; }
            set
            {
                myGrid.RowDefinitions.Clear();
                for (int i = 0; i < value; i++)
                {
                    RowDefinition newRow = new RowDefinition();
                    if (!displayHeaders && i == 0)
                        newRow.Height = new GridLength(0.01);
                    else
                        newRow.Height = new GridLength(cellSize);
                    myGrid.RowDefinitions.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Same as RowCount for columns. AddToGrid, ToChildIndex and the range helpers read
        /// ColumnCount - 1 as the number of positions across, so it must be set before any child is
        /// added.
        /// </summary>
        internal int ColumnCount
        {
            get { return myGrid.ColumnDefinitions.Count; }
            set
            {
                myGrid.ColumnDefinitions.Clear();
                for (int i = 0; i < value; i++)
                {
                    ColumnDefinition newCol = new ColumnDefinition();
                    if (!displayHeaders && i == 0)
                        newCol.Width = new GridLength(0.01);
                    else
                        newCol.Width = new GridLength(cellSize);
                    myGrid.ColumnDefinitions.Add(newCol);
                }
            }
        }

        /// <summary>
        /// Puts the element in the next free cell and then moves that cell on. After the last
        /// column it goes to column 0 of the next row, so children must be added in row-major order
        /// to line up with ToChildIndex. Every child, header or position, gets the MouseEnter
        /// handler. headerTemplate must already exist, because position backgrounds take its fill
        /// colour. Returns the element's index in Children.
        /// </summary>
        internal int AddToGrid(UIElement newSquare)
        {
            Grid.SetRow(newSquare, Row);
            Grid.SetColumn(newSquare, Col);

            if (Col < ColumnCount - 1)
                Col++;
            else
            {
                Col = 0;
                Row++;
            }

            newSquare.MouseEnter += Position_MouseEnter;

            if (newSquare is PlatePosition)
                ((PlatePosition)newSquare).Background = new SolidColorBrush(headerTemplate.FillColour);

            return myGrid.Children.Add(newSquare);
        }

        /// <summary>
        ///     Clears and resets the plate back to default
        /// </summary>
        internal void ClearGrid()
        {
            // Resets the insertion cell so the next AddToGrid starts at the top-left; the row and
            // column definitions stay as they are.
            Row = 0;
            Col = 0;
            if (myGrid != null)
                myGrid.Children.Clear();
        }

        /// <summary>
        ///     Converts a position number into the index of its child in the grid.
        /// </summary>
        internal int ToChildIndex(int posNum)
        {
            // With W = ColumnCount - 1 positions per row, position p sits in row ceil(p/W) and
            // column ((p-1) mod W) + 1, and its child index is row*ColumnCount + column. Example,
            // W = 12: p = 13 gives 1 + 13 + 13 = 27 = 2*13 + 1. If p is a multiple of W, p mod W
            // is 0 and p/W is already the row, so one is taken off: p = 12 gives 0 + 13 + 13 - 1 =
            // 25 = 1*13 + 12.
            int newPosCoords = posNum % (ColumnCount - 1) + ColumnCount + ((posNum / (ColumnCount - 1)) * ColumnCount);
            if ((posNum % (ColumnCount - 1)) == 0)
                return (newPosCoords - 1);
            else
                return (newPosCoords);
        }

        /// <summary>
        /// Gives letters for the row of posNum and ignores IsRackStyle. The row is ceil(posNum /
        /// W). Row 1..26 gives codes 65..90, so A..Z. Row 27 gives code 91: prefix 1 (A) and
        /// remainder 0, which is raised to 65, so "AA". Row 28 gives "AB".
        /// </summary>
        private string GetRowLetter(int posNum)
        {
            if (posNum % (ColumnCount - 1) == 0)
                posNum = posNum / (ColumnCount - 1);
            else
                posNum = posNum / (ColumnCount - 1) + 1;

            string letters = "";
            int charCode = posNum + 64;
            int prefix = charCode / 91;
            charCode = charCode % 91;
            if (prefix != 0)
                letters += ((char)(prefix + 64)).ToString();
            if (charCode < 64)
                charCode += 65;
            letters += ((char)charCode).ToString();
            return letters;
        }

        /// <summary>
        /// Column (1..W) of a position. A remainder of 0 means the last column: with W = 12,
        /// position 24 gives "12".
        /// </summary>
        private string GetColumnNumber(int posNum)
        {
            posNum = posNum % (ColumnCount - 1);
            if (posNum == 0)
                posNum = ColumnCount - 1;
            return posNum.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds up the actual widths of the shown columns, divides by the column count to get an
        /// average, and multiplies by the column number minus an offset. Example without headers,
        /// 12 shown columns of 40 px: 480 / 12 = 40, and column 3 gives 40 × 1.51 = 60.4. Actual
        /// widths are 0 before layout has run.
        /// </summary>
        internal double GetColumnWidth(int posNum)
        {
            double width = 0;
            int start = 0;
            if (!displayHeaders)
                start = 1;

            for (int i = start; i < myGrid.ColumnDefinitions.Count; i++)
                width += myGrid.ColumnDefinitions[i].ActualWidth;

            // Parses the string back from GetColumnNumber, which is always a whole number in the
            // invariant culture.
            int column = int.Parse(GetColumnNumber(posNum), CultureInfo.InvariantCulture);
            if (displayHeaders)
            {
                width /= myGrid.ColumnDefinitions.Count;
                width *= column - 0.5;
            }
            else
            {
                width /= myGrid.ColumnDefinitions.Count - 1;
                width *= column - 1.49;
            }
            return width;
        }

        /// <summary>
        /// Same pattern as GetColumnWidth for rows. posNum is first turned into its row with
        /// ceil(posNum / W), then multiplied with the offsets 0.51 (headers shown) or 1.49 (headers
        /// hidden).
        /// </summary>
        internal double GetRowHeight(int posNum)
        {
            double height = 0;
            int start = 0;
            if (!displayHeaders)
                start = 1;

            if (posNum % (ColumnCount - 1) == 0)
                posNum = posNum / (ColumnCount - 1);
            else
                posNum = posNum / (ColumnCount - 1) + 1;

            for (int i = start; i < myGrid.RowDefinitions.Count; i++)
                height += myGrid.RowDefinitions[i].ActualHeight;

            if (displayHeaders)
            {
                height /= myGrid.RowDefinitions.Count;
                height *= posNum - 0.51;
            }
            else
            {
                height /= myGrid.RowDefinitions.Count - 1;
                height *= posNum - 1.49;
            }
            return height;
        }

        #endregion

        #region Fonts

        /// <summary>
        /// Sets TextSize on every PlatePosition child; header cells are left out. A size of 0
        /// becomes PlateData.MinimumFontSize.
        /// </summary>
        internal void ApplyFontSize(double newFontSize)
        {
            if (newFontSize == 0)
                newFontSize = PlateData.MinimumFontSize;

            for (int i = 0; i < myGrid.Children.Count; i++)
            {
                if (myGrid.Children[i] is PlatePosition)
                    ((PlatePosition)myGrid.Children[i]).TextSize = newFontSize;
            }
        }

        /// <summary>
        /// Write-only. Values of 0 or less are ignored; a positive value is kept and given to every
        /// PlateHeaderCell child as its TextSize.
        /// </summary>
        internal double CellFontSize
        {
            set
            {
                if (value > 0)
                {
                    cellFontSize = value;
                    if (cellFontSize == 0)
                        cellFontSize = PlateData.MinimumFontSize;

                    for (int i = 0; i < myGrid.Children.Count; i++)
                    {
                        if (myGrid.Children[i] is PlateHeaderCell)
                            ((PlateHeaderCell)myGrid.Children[i]).TextSize = cellFontSize;
                    }
                }
            }
        }

        #endregion

        #region Public properties

        internal double ScaleFactor
        {
            get { return scaleFactor; }
        }

        internal double FastAnimationMs
        {
            get { return fastAnimationMs; }
        }

        internal double SlowAnimationMs
        {
            get { return slowAnimationMs; }
        }

        #endregion

        /// <summary>
        /// Calls BringToFront on each listed position, in the order of the list.
        /// </summary>
        internal void ApplyHighlight(List<int> orderList)
        {
            for (int zLoop = 0; zLoop < orderList.Count; zLoop++)
            {
                int index = ToChildIndex(orderList[zLoop]);
                ((PlatePosition)this.myGrid.Children[index]).BringToFront();
            }
        }

        /// <summary>
        /// Has the EventHandler signature. Each time it runs, it calls Flashing on every position
        /// in flashingPositions; a null list does nothing.
        /// </summary>
        internal void flashing(object sender, EventArgs e)
        {
            if (flashingPositions != null)
            {
                for (int i = 0; i < flashingPositions.Count; i++)
                {
                    int index = ToChildIndex(flashingPositions[i]);
                    ((PlatePosition)this.myGrid.Children[index]).Flashing();
                }
            }
        }

        /// <summary>
        /// Site 0 stands for no position, so it is ignored. Any other number must be a valid
        /// position, or the child lookup or cast fails.
        /// </summary>
        internal void SetCellCursor(Cursor curCursor, int siteNo)
        {
            if (siteNo == 0)
                return;

            int index = ToChildIndex(siteNo);
            ((PlatePosition)this.myGrid.Children[index]).Cursor = curCursor;
        }

        /// <summary>
        /// Loops over every position 1..W×H: positions with no DisplayText get the arrow cursor,
        /// the rest get curCursor.
        /// </summary>
        internal void ResetCursors(Cursor curCursor)
        {
            for (int zLoop = 1; zLoop <= ((ColumnCount - 1) * (RowCount - 1)); zLoop++)
            {
                int index = ToChildIndex(zLoop);
                if (string.IsNullOrEmpty(((PlatePosition)this.myGrid.Children[index]).DisplayText))
                    ((PlatePosition)this.myGrid.Children[index]).Cursor = Cursors.Arrow;
                else
                    ((PlatePosition)this.myGrid.Children[index]).Cursor = curCursor;
            }
        }

        #region internal properties

        internal bool BatchMode
        {
            get { return batchMode; }
            set { batchMode = value; }
        }

        /// <summary>
        /// Set by any setter that was called in batch mode. LoadPlate clears it when it finishes.
        /// </summary>
        internal bool IsDirty
        {
            get { return dirtyFlag; }
            set { dirtyFlag = value; }
        }

        /// <summary>
        /// Write-only. Outside batch mode it only stores the point type; charts built before are
        /// not redrawn.
        /// </summary>
        internal PointDataType PointData
        {
            set
            {
                if (!BatchMode)
                    myPointDataType = value;
                else
                    IsDirty = true;
            }
        }

        internal uint PointNumber
        {
            get { return myPointNum; }
            set
            {
                if (!BatchMode)
                    myPointNum = value;
                else
                    IsDirty = true;
            }
        }

        internal int CellSize
        {
            get { return cellSize; }
        }

        /// <summary>
        /// Percentage of the cell used as the outer edge; calulateSquareDetails uses it to work out
        /// the inner size.
        /// </summary>
        internal int PositionOuterSize
        {
            get { return posOuterSize; }
        }

        /// <summary>
        ///     How the cursor is handeled while Position MouseOver is in effect.
        /// </summary>
        internal Cursor PlateCursor
        {
            set
            {
                if (!BatchMode)
                    setPosMouseCursor(value);
                else
                    IsDirty = true;
            }
        }

        /// <summary>
        /// Gives the grid the requested cursor but sets every header cell back to the arrow, so
        /// only positions show the requested cursor.
        /// </summary>
        private void setPosMouseCursor(Cursor mouseCursor)
        {
            myGrid.Cursor = mouseCursor;
            for (int i = 0; i < myGrid.Children.Count; i++)
            {
                if (myGrid.Children[i] is PlateHeaderCell)
                    ((PlateHeaderCell)(myGrid.Children[i])).Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        ///     Get or set the standard font size to use.
        /// </summary>
        internal new double FontSize
        {
            // Private getter, so only IsSizeChanged reads it. It returns the stored target, which
            // may be 0 and is never clamped.
            private get { return myFontSizeTarget; }
            set
            {
                if (!BatchMode)
                    setFontSizeTarget(value);
                else
                    IsDirty = true;
            }
        }

        /// <summary>
        /// Stores the target with no batch check; SetPositionSize calls it directly when the plate
        /// size has just changed.
        /// </summary>
        private void setFontSizeTarget(double fontSizeTarget)
        {
            myFontSizeTarget = fontSizeTarget;

            // Pass this (font size) to all of the positions so that they know how to draw the text
            ApplyFontSize(myFontSizeTarget);
        }

        /// <summary>
        ///     Read only. The font size to display, or the minimum font size if none has been set.
        /// </summary>
        internal double EffectiveFontSize
        {
            get
            {
                if (myFontSizeTarget == 0)
                {
                    return PlateData.MinimumFontSize;
                }
                else
                {
                    return myFontSizeTarget;
                }
            }
        }

        #endregion

        #region Plate creation

        /// <summary>
        ///     Prepare the control for display.
        /// </summary>
        /// <param name="curData">The plate data to display</param>
        internal void LoadPlate(PlateData curData)
        {
            // Batch mode is switched on first, so setters called while the grid is being rebuilt
            // do nothing. Every field below must be copied before initCollections and setPlateSize
            // read them.
            BatchMode = true;
            plateHeight = curData.PositionsDown;
            plateWidth = curData.PositionsAcross;
            ctrlDataType = curData.PlateControlDataType;
            displayHeaders = curData.DisplayHeaders;
            additionalInfoColour = curData.DataColour;
            dataFormat = curData.NumericFormat;
            squareShape = curData.PosShape;
            posOuterSize = curData.PosOuterSize;
            myFontSizeTarget = curData.FontSizeTarget;
            fontFamily = curData.FontFamily;

            // Makes a new header template and empties the selected, highlighted and flashing
            // lists, so nothing from an earlier plate is carried over.
            initCollections();

            // A transparent header colour stands for none given, and the plate colour is used;
            // position backgrounds take this fill too.
            if (curData.HeaderColour != Colors.Transparent)
                headerTemplate.FillColour = curData.HeaderColour;
            else
                headerTemplate.FillColour = curData.PlateColour;

            if (ctrlDataType == PlateControlDataType.XYList)
            {
                // The data-type enum picks this cast; a PlateData that is not a PlateDataXY throws
                // InvalidCastException.
                PlateDataXY tempPlateDataXY = (PlateDataXY)curData;
                relativeCharts = tempPlateDataXY.RelativeCharts;
                // The relative range is stored in static PlatePosition fields, so it applies to
                // every position on every instance.
                if (relativeCharts)
                {
                    PlatePosition.RelativeXMax = tempPlateDataXY.MaxX;
                    PlatePosition.RelativeXMin = tempPlateDataXY.MinX;
                    PlatePosition.RelativeYMax = tempPlateDataXY.MaxY;
                    PlatePosition.RelativeYMin = tempPlateDataXY.MinY;
                }

                pointMode = tempPlateDataXY.PointMode;
                if (pointMode)
                {
                    myPointDataType = tempPlateDataXY.PointData;
                    myPointNum = tempPlateDataXY.PointNum;
                }
            }
            else if (ctrlDataType == PlateControlDataType.XYZList)
            {
                PlateDataXYZ tempPlateDataXYZ = (PlateDataXYZ)curData;
                relativeCharts = tempPlateDataXYZ.RelativeCharts;
                xyzMaxX = tempPlateDataXYZ.XYZMaxX;
                xyzMaxY = tempPlateDataXYZ.XYZMaxY;

                pointMode = tempPlateDataXYZ.PointMode;
                if (pointMode)
                {
                    myPointDataType = tempPlateDataXYZ.PointData;
                    myPointNum = tempPlateDataXYZ.PointNum;
                }
            }

            // Do some checks to avoid possible error
            if ((plateWidth * plateHeight) >= 0)
            {
                setPlateSize(curData);
            }

            // Has to come before refreshNumberFormat below, so the display text is formatted with
            // the plate's own digit count.
            if (ctrlDataType == PlateControlDataType.Numeric)
                MatrixSz = curData.NumericFormatData;

            // Batch mode is turned off before the follow-up calls, so that refreshNumberFormat and
            // the other calls below take effect.
            BatchMode = false;
            IsDirty = false;

            refreshNumberFormat();

            // Sends each position that was marked selected while the grid was built to
            // DeselectCell, without a refresh.
            for (int i = 0; i < selectedPositions.Count; i++)
            {
                DeselectCell(selectedPositions[i], false);
            }

            // Called directly rather than through PlateCursor, so the cursor is applied whatever
            // the batch state.
            setPosMouseCursor(curData.PosMouseCursor);
            PlatePosition.SelectionMode = curData.SelectionMode;
            IsDirty = false;
        }

        /// <summary>
        /// The template starts from the loaded font size, data colour and cell size; calcPlate
        /// later sets its text, gradient and font per cell.
        /// </summary>
        private void initCollections()
        {
            PlateHeaderCell newTemplate = new PlateHeaderCell();
            newTemplate.TextSize = myFontSizeTarget;
            newTemplate.DataColour = additionalInfoColour;
            newTemplate.SquareSize = cellSize;
            headerTemplate = newTemplate;

            selectedPositions = new List<int>();
            highlightedPositions = new List<int>();
            flashingPositions = new List<int>();
        }

        /// <summary>
        /// Order matters: the grid is cleared, then the row and column definitions and grid size
        /// are set, and only then are the children added. AddToGrid and ToChildIndex rely on
        /// ColumnCount being final.
        /// </summary>
        private void setPlateSize(PlateData curData)
        {
            ClearGrid();

            drawLaterals();

            // Passes the relative-charts flag to static PlatePosition state before any position is
            // built.
            PlatePosition.RelativeCharts(relativeCharts);

            calcPlate(curData);
            IsDirty = false;
        }

        /// <summary>
        /// One extra row and one extra column make room for the headers. For an 8 × 12 plate,
        /// RowCount is 9 and ColumnCount is 13.
        /// </summary>
        private void drawLaterals()
        {
            RowCount = plateHeight + 1;
            ColumnCount = plateWidth + 1;
            formatPlate();
        }

        /// <summary>
        /// Sizes the grid to match the definitions. Without headers, the header row and column add
        /// only 0.01 px: an 8 × 12 plate with 40 px cells is 320.01 × 480.01.
        /// </summary>
        private void formatPlate()
        {
            if (displayHeaders)
            {
                myGrid.Height = RowCount * cellSize;
                myGrid.Width = ColumnCount * cellSize;
            }
            else
            {
                myGrid.Height = ((RowCount - 1) * cellSize) + 0.01;
                myGrid.Width = ((ColumnCount - 1) * cellSize) + 0.01;
            }
        }

        /// <summary>
        ///     Builds the header cells and the positions of the plate.
        /// </summary>
        /// <param name="curData">The plate data to display</param>
        private void calcPlate(PlateData curData)
        {
            uint ss = 0;											// The sample well number. Starts at position 1.

            // Row 0 is the column header row. Every later row starts with a row header, then holds
            // its positions. So the children are added in the same row-major order that
            // ToChildIndex expects.
            for (int rr = 0; rr < RowCount; rr++)
            {
                if (rr == 0)
                {
                    // Column headers
                    for (int cc = 0; cc < ColumnCount; cc++)
                    {
                        // The top-left cell and the header in the last column have ShowText false;
                        // the last one still gets its number as Text.
                        if (cc == 0 || cc == (ColumnCount - 1))
                        {
                            headerTemplate.ShowText = false;
                            if (cc == (ColumnCount - 1) && cc != 0)
                                headerTemplate.Text = cc.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            headerTemplate.Text = cc.ToString(CultureInfo.InvariantCulture);
                            headerTemplate.ShowText = true;
                        }

                        // The template is reused, so the gradient and text are set for each cell
                        // and cleared after the copy; otherwise the next header would inherit
                        // them.
                        if (cc != 0)
                        {
                            if (cc == (ColumnCount - 1))
                                headerTemplate.SetGradient(1, 0, 0, 0);
                            else
                                headerTemplate.SetGradient(0, 0, 1, 0);
                        }

                        headerTemplate.FontFamily = fontFamily;
                        headerTemplate.SquareSize = cellSize;
                        AddToGrid(new PlateHeaderCell(headerTemplate));
                        headerTemplate.SetGradient(0, 0, 0, 0);
                        headerTemplate.Text = "";
                    }
                }
                else
                {
                    for (int cc = 0; cc < ColumnCount; cc++)
                    {
                        if (cc == 0)
                        {
                            // Row header
                            headerTemplate.Text = ToRackLabel(rr);
                            headerTemplate.ShowText = true;
                            if (rr != 0 && rr != (RowCount - 1))
                                headerTemplate.SetGradient(0, 0, 0, 1);

                            headerTemplate.FontFamily = fontFamily;
                            headerTemplate.SquareSize = cellSize;
                            AddToGrid(new PlateHeaderCell(headerTemplate));
                            headerTemplate.SetGradient(0, 0, 0, 0);
                            headerTemplate.Text = "";
                        }
                        else
                        {
                            // ss counts positions 1, 2, 3… in the order they are added, so each
                            // position's ID matches the number ToChildIndex takes.
                            ss++;
                            addPosition(rr, cc, ss, curData);
                        }
                    }
                }
            }

            // Handle which highlighted positions come on top of the others
            ApplyHighlight(highlightedPositions);
        }

        /// <summary>
        /// Builds one position and fills it from curData. Square non-chart positions are
        /// PlateEdgePosition objects with corner flags, all others are PlateBasicPosition. The
        /// position is added to the grid only after its state and the tracking lists are set, and a
        /// chart is reset only after it has been added.
        /// </summary>
        private void addPosition(int rr, int cc, uint ss, PlateData curData)
        {
            PlatePosition newSquare;

            if (squareShape == PlateControlPosShape.Square
                && ctrlDataType != PlateControlDataType.XYList
                && ctrlDataType != PlateControlDataType.XYZList)
            {
                newSquare = new PlateEdgePosition(ctrlDataType);
                newSquare = setCorners(rr, cc, (PlateEdgePosition)newSquare);
            }
            else
                newSquare = new PlateBasicPosition(ctrlDataType);

            // Static, so it sets the outer size for every position, not only this one.
            PlatePosition.PosOuterSize = posOuterSize;
            newSquare.ControlSize = cellSize;
            newSquare.ID = (int)ss;

            if (curData.PositionIsNotNull(ss))
            {
                newSquare.InnerColour = curData.GetInnerColour(ss);
                newSquare.HoverText = curData.GetPosHoverText(ss);

                switch (ctrlDataType)
                {
                    case PlateControlDataType.Numeric:
                    case PlateControlDataType.Textual:
                        // Both numeric and textual data are read through PlateDataNumeric; for
                        // numeric data the stored value must parse in the invariant culture.
                        string posVal = ((PlateDataNumeric)curData).GetPosition(ss).Value;

                        if (ctrlDataType == PlateControlDataType.Numeric)
                        {
                            if (!String.IsNullOrEmpty(posVal))
                            {
                                // The stored value uses the invariant culture and is shown in the
                                // current culture: "1.5" becomes "1,5" under a comma-decimal
                                // culture.
                                double dblVal = double.Parse(posVal, CultureInfo.InvariantCulture);
                                posVal = dblVal.ToString(CultureInfo.CurrentCulture);
                            }
                        }

                        if (!String.IsNullOrEmpty(posVal))
                            newSquare.SetInnerValue(posVal);

                        // When no hover text is given, a numeric well's hover text is its own
                        // value in the current culture. DisplayText holds the current-culture
                        // form, so it is parsed with the current culture.
                        if (String.IsNullOrEmpty(newSquare.HoverText) && ctrlDataType == PlateControlDataType.Numeric)
                        {
                            if (!String.IsNullOrEmpty(newSquare.DisplayText))
                            {
                                double tempd = double.Parse(newSquare.DisplayText, CultureInfo.CurrentCulture);
                                newSquare.HoverText = tempd.ToString(CultureInfo.CurrentCulture);
                            }
                        }
                        break;

                    case PlateControlDataType.XYList:
                    case PlateControlDataType.XYZList:

                        if (ctrlDataType == PlateControlDataType.XYList)
                        {
                            PlateDataXY tempPlateDataXY = (PlateDataXY)curData;
                            newSquare.LoadXYPoints(tempPlateDataXY.GetPosition(ss).Points);
                        }

                        if (ctrlDataType == PlateControlDataType.XYZList)
                        {
                            // Here the cast is checked: a PlateData that is not PlateDataXYZ loads
                            // no XYZ points, and no Xmax or Ymax is set.
                            PlateDataXYZ tempPlateDataXYZ = curData as PlateDataXYZ;
                            if (tempPlateDataXYZ != null)
                            {
                                newSquare.Xmax = tempPlateDataXYZ.XYZMaxX;
                                newSquare.Ymax = tempPlateDataXYZ.XYZMaxY;

                                newSquare.LoadXYZPoints(tempPlateDataXYZ.GetPosition(ss).Points);
                            }
                        }

                        if (pointMode)
                            newSquare.DoXYChart(myPointDataType, myPointNum);
                        else
                        {
                            if (ctrlDataType == PlateControlDataType.XYList)
                                newSquare.CreateXYChart();
                            else
                            {
                                // With relative charts every position is scaled to the plate's
                                // MaxZ, which needs a PlateDataXYZ cast.
                                if (relativeCharts)
                                    newSquare.CreateXYZChart(((PlateDataXYZ)curData).MaxZ);
                                else
                                    newSquare.CreateXYZChart();
                            }
                        }
                        break;

                    default:
                        break;
                }

                newSquare.Background = new SolidColorBrush(headerTemplate.FillColour);

                // A transparent outer colour stands for none given, and the plate colour is used.
                if (curData.GetOuterColour(ss) != Colors.Transparent)
                    newSquare.OuterColour = curData.GetOuterColour(ss);
                else
                    newSquare.OuterColour = curData.PlateColour;

                newSquare.PosIsFlagged = curData.GetPosIsFlagged(ss);
                newSquare.PosIsSelected = curData.GetPosIsSelected(ss);
                newSquare.PosIsHighlighted = curData.GetPosIsHighlighted(ss);
                newSquare.PosIsCrossed = curData.GetPosIsCrossed(ss);
                newSquare.IsFlashing = curData.GetPosIsFlashing(ss);
            }
            else
            {
                // A position with no data is drawn white inside with the plate colour as its edge
                // and an empty value, and none of its flags are set.
                newSquare.InnerColour = Colors.White;
                newSquare.OuterColour = curData.PlateColour;
                newSquare.SetInnerValue("");
            }

            // This check also runs for positions with no data; transparent falls back to the
            // plate's data colour.
            if (curData.GetPosDataColour(ss) != Colors.Transparent)
                newSquare.DataColour = curData.GetPosDataColour(ss);
            else
                newSquare.DataColour = additionalInfoColour;

            newSquare.ControlSize = cellSize;
            newSquare.FontFamily = fontFamily;

            if (newSquare.PosIsFlagged)
                newSquare.FlagOn();

            if (newSquare.PosIsCrossed)
                newSquare.CrossOn();

            // Each list is checked with Contains before adding, so a position number is stored at
            // most once.
            if (newSquare.PosIsSelected)
            {
                if (!selectedPositions.Contains((int)ss))
                    selectedPositions.Add((int)ss);
            }

            if (newSquare.PosIsHighlighted && !highlightedPositions.Contains((int)ss))
                highlightedPositions.Add((int)ss);

            if (newSquare.IsFlashing && !flashingPositions.Contains((int)ss))
                flashingPositions.Add((int)ss);

            AddToGrid(newSquare);

            if (ctrlDataType == PlateControlDataType.XYList || ctrlDataType == PlateControlDataType.XYZList)
                newSquare.ResetChart();
        }

        /// <summary>
        /// Corner flags use grid coordinates: positions are in rows 1..RowCount-1 and columns
        /// 1..ColumnCount-1. On a 1 × 1 plate all four flags are true.
        /// </summary>
        private PlateEdgePosition setCorners(int rr, int cc, PlateEdgePosition edgePosition)
        {
            bool cond1 = (rr == 1 && cc == 1);
            bool cond2 = (rr == (RowCount - 1) && cc == (ColumnCount - 1));
            bool cond3 = (rr == (RowCount - 1) && cc == 1);
            bool cond4 = (rr == 1 && cc == (ColumnCount - 1));

            edgePosition.IsTopLeft = cond1;
            edgePosition.IsBottomRight = cond2;
            edgePosition.IsBottomLeft = cond3;
            edgePosition.IsTopRight = cond4;

            return edgePosition;
        }

        #endregion

        #region Position data

        /// <summary>
        /// Stores the value as current-culture text, as both the inner value and the hover text,
        /// then formats DisplayText with the current digit count and format. In batch mode nothing
        /// changes except IsDirty.
        /// </summary>
        internal void SetPointValue(uint pointId, double pointValue)
        {
            if (!BatchMode)
            {
                PlatePosition curSquare = (PlatePosition)myGrid.Children[ToChildIndex((int)pointId)];
                curSquare.SetInnerValue(pointValue.ToString(CultureInfo.CurrentCulture));
                curSquare.HoverText = pointValue.ToString(CultureInfo.CurrentCulture);

                string innerValue = curSquare.InnerValue;
                if (!string.IsNullOrEmpty(innerValue))
                    curSquare.DisplayText = NumericFormatter.Format(innerValue, MatrixSz, dataFormat);
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// Textual positions keep their hover text; for other types the hover text is replaced by
        /// the new text.
        /// </summary>
        internal void SetPointText(uint pointId, string pointText)
        {
            if (!BatchMode)
            {
                PlatePosition curSquare = (PlatePosition)myGrid.Children[ToChildIndex((int)pointId)];
                curSquare.SetInnerValue(pointText);
                if (ctrlDataType != PlateControlDataType.Textual)
                    curSquare.HoverText = pointText;
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// The chart is reset before the new points are loaded, and rebuilt from them afterwards.
        /// element.ID is a position number.
        /// </summary>
        internal void LoadXYElement(XYDataElement element)
        {
            if (!BatchMode)
            {
                int index = ToChildIndex(element.ID);
                PlatePosition curSquare = (PlatePosition)myGrid.Children[index];
                curSquare.ResetChart();
                curSquare.LoadXYPoints(element.Points);
                curSquare.CreateXYChart();
            }
            else
                IsDirty = true;
        }

        /// <summary>
        /// In relative mode, static UseRelativeZ is switched on for every position and this chart
        /// is scaled to the given maxZ; otherwise it is scaled on its own. Xmax and Ymax come from
        /// the values kept by LoadPlate.
        /// </summary>
        internal void LoadXYZElement(XYZDataElement element, double maxZ)
        {
            if (!BatchMode)
            {
                int index = ToChildIndex(element.ID);
                PlatePosition curSquare = (PlatePosition)myGrid.Children[index];
                curSquare.ResetChart();
                curSquare.LoadXYZPoints(element.Points);
                curSquare.Xmax = xyzMaxX;
                curSquare.Ymax = xyzMaxY;

                if (relativeCharts)
                {
                    PlatePosition.UseRelativeZ(true);
                    curSquare.CreateXYZChart(maxZ);
                }
                else
                    curSquare.CreateXYZChart();
            }
            else
                IsDirty = true;
        }

        internal NumericFormat NumberFormat
        {
            set
            {
                if (!BatchMode)
                {
                    dataFormat = value;
                    refreshNumberFormat();
                }
                else
                    IsDirty = true;
            }
        }

        internal int NumericFormatDigits
        {
            set
            {
                if (!BatchMode)
                {
                    MatrixSz = value;
                    refreshNumberFormat();
                }
                else
                    IsDirty = true;
            }
        }

        /// <summary>
        /// Textual plates are skipped. Every other position with a non-empty InnerValue gets its
        /// DisplayText rebuilt from InnerValue, so the raw value is not lost when the format
        /// changes.
        /// </summary>
        private void refreshNumberFormat()
        {
            if (ctrlDataType == PlateControlDataType.Textual)
                return;

            for (int i = 0; i < myGrid.Children.Count; i++)
            {
                if (myGrid.Children[i] is PlatePosition)
                {
                    string innerValue = ((PlatePosition)myGrid.Children[i]).InnerValue;
                    if (!string.IsNullOrEmpty(innerValue))
                        ((PlatePosition)myGrid.Children[i]).DisplayText = NumericFormatter.Format(innerValue, MatrixSz, dataFormat);
                }
            }
        }

        internal FontFamily PlateFontFamily
        {
            set
            {
                if (!BatchMode)
                {
                    fontFamily = value;
                    // Every child is cast to Control; a child that is not a Control throws
                    // InvalidCastException.
                    foreach (Control plateSq in myGrid.Children)
                    {
                        plateSq.FontFamily = value;
                    }
                }
                else
                    IsDirty = true;
            }
        }

        internal Color DataColour
        {
            set
            {
                if (!BatchMode)
                {
                    additionalInfoColour = value;
                    doAdditionalAdjusts();
                }
                else
                    IsDirty = true;
            }
        }

        /// <summary>
        /// Starts at child 1, so the top-left header cell keeps its colour. Every child that is not
        /// a PlateHeaderCell is cast to PlatePosition.
        /// </summary>
        private void doAdditionalAdjusts()
        {
            for (int i = 1; i < myGrid.Children.Count; i++)
            {
                if (myGrid.Children[i] is PlateHeaderCell)
                    ((PlateHeaderCell)myGrid.Children[i]).DataColour = additionalInfoColour;
                else
                    ((PlatePosition)myGrid.Children[i]).DataColour = additionalInfoColour;
            }
        }

        internal void SetCellOuterColour(int posNum, Color outerColour)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).OuterColour = outerColour;
            else
                IsDirty = true;
        }

        internal void SetCellInnerColour(int posNum, Color innerColour)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).InnerColour = innerColour;
            else
                IsDirty = true;
        }

        internal void SetCellDataColour(int posNum, Color dataColour)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).DataColour = dataColour;
            else
                IsDirty = true;
        }

        internal void SetCellText(int posNum, string hoverText)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).HoverText = hoverText;
            else
                IsDirty = true;
        }

        internal void SetCellFlagged(int posNum, bool flagValue)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).PosIsFlagged = flagValue;
            else
                IsDirty = true;
        }

        internal void SetCellCrossed(int posNum, bool crossedValue)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).PosIsCrossed = crossedValue;
            else
                IsDirty = true;
        }

        internal void SetCellHighlighted(int posNum, bool highlightValue)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).PosIsHighlighted = highlightValue;
            else
                IsDirty = true;
        }

        /// <summary>
        /// Only changes the list that the flashing handler walks; turning it on waits for the next
        /// call of that handler. Turning it off also calls StopFlashing right away, but only if the
        /// position was in the list.
        /// </summary>
        internal void SetCellFlashing(int posNum, bool flashValue)
        {
            if (!BatchMode)
            {
                if (flashValue)
                {
                    if (!flashingPositions.Contains(posNum))
                        flashingPositions.Add(posNum);
                }
                else
                {
                    if (flashingPositions.Contains(posNum))
                    {
                        flashingPositions.Remove(posNum);
                        ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).StopFlashing();
                    }
                }
            }
            else
                IsDirty = true;
        }

        #endregion

        #region Mouse location

        /// <summary>
        /// Static and write-only. Setting false makes the stored previous data -1, so the next
        /// MouseEnter raises LocationMouseOver again unless its data is also -1. Setting true does
        /// nothing.
        /// </summary>
        internal static bool ResetHover
        {
            set
            {
                if (!value)
                {
                    prevData = -1;
                }
            }
        }

        /// <summary>
        /// Each child calls this on MouseEnter. The event is raised only when the location type or
        /// its number has changed since the last raise. The previous state is static, so it is
        /// shared by every instance.
        /// </summary>
        internal void Position_MouseEnter(object sender, MouseEventArgs e)
        {
            // GetLocationType also sets iData, so it must run before iData is compared.
            LocationType curLocation = GetLocationType();
            if (curLocation == prevLocation && iData == prevData)
                return;

            if (LocationMouseOver != null)
                LocationMouseOver(curLocation, iData);

            prevLocation = curLocation;
            prevData = iData;
        }

        /// <summary>
        ///     Contains the plate index for the most recently triggered event.
        /// </summary>
        internal int iData
        {
            // Written by GetLocationType: the site number, the column number, the row number (0 if
            // not found), or 0.
            get { return addInfo; }
            set { addInfo = value; }
        }

        internal LocationType GetLocationType()
        {
            // Site 0 means the mouse is not over a well. A header whose text starts with a digit
            // is a column header, unless it is in the row header column (rack style numbers the
            // rows too); any other header text is looked up as a row label.
            if (PlatePosition.returnSiteNo() == 0)
            {
                if (!string.IsNullOrEmpty(PlateHeaderCell.GetMouseOverText()))
                {
                    if (char.IsDigit(PlateHeaderCell.GetMouseOverText(), 0) && !isRowHeaderUnderMouse())
                    {
                        // Header text that starts with a digit is parsed as a whole number in the
                        // invariant culture, so text such as "12" gives column 12.
                        iData = int.Parse(PlateHeaderCell.GetMouseOverText(), CultureInfo.InvariantCulture);
                        return LocationType.ColHeader;
                    }
                    else
                    {
                        iData = locationisRow(PlateHeaderCell.GetMouseOverText());
                        return LocationType.RowHeader;
                    }
                }
                else
                {
                    iData = 0;
                    if (PlateHeaderCell.MouseOver)
                        return LocationType.RowCol;
                    else
                        return LocationType.NotOnPlate;
                }
            }
            else
            {
                iData = PlatePosition.returnSiteNo();
                return LocationType.Position;
            }
        }

        /// <summary>
        /// Row headers are the first cell of each row, at child index i × ColumnCount. The label is
        /// matched exactly and its row number 1..plateHeight is returned, or 0 if nothing matches.
        /// </summary>
        private int locationisRow(string rowText)
        {
            for (int i = 1; i <= plateHeight; i++)
            {
                if (((PlateHeaderCell)this.myGrid.Children[(i * ColumnCount)]).Text == rowText)
                    return i;
            }

            return 0;
        }

        /// <summary>
        /// Checks the same row-header children as locationisRow, so a numeric label in rack style
        /// is read as a row, not a column.
        /// </summary>
        private bool isRowHeaderUnderMouse()
        {
            for (int i = 1; i <= plateHeight; i++)
            {
                if (this.myGrid.Children[(i * ColumnCount)].IsMouseOver)
                    return true;
            }

            return false;
        }

        internal static bool IsRackStyle
        {
            get;
            set;
        }

        /// <summary>
        ///     Returns the row label for a numerical index: the number itself in rack style, otherwise one or two letters.
        /// </summary>
        /// <param name="vertCoOrd">The numerical index</param>
        /// <returns>The row label.</returns>
        internal static string ToRackLabel(int vertCoOrd)
        {
            // Rack style gives the number itself: row 3 is "3".
            if (IsRackStyle)
                return vertCoOrd.ToString(CultureInfo.InvariantCulture);

            string baseIndex = "";
            // Works from 0: rows 1..26 are "A".."Z". Row 27 gives 26, so the first letter is 1 (A)
            // and the second is 0 (A), making "AA"; row 28 is "AB".
            vertCoOrd = vertCoOrd - 1;
            int firstLetter = vertCoOrd / 26;
            int secondLetter = vertCoOrd % 26;
            if (firstLetter > 0)
                baseIndex += ((char)(firstLetter + 64)).ToString();

            baseIndex += ((char)(secondLetter + 65)).ToString();
            return baseIndex;
        }

        #endregion

        /// <summary>
        /// Chart positions use changeFlagStatus, all other positions use flagDisplay.
        /// </summary>
        internal void SetSelectedVisuals(bool flagState)
        {
            for (int y = 0; y < myGrid.Children.Count; y++)
            {
                if (myGrid.Children[y] is PlatePosition)
                {
                    if (ctrlDataType == PlateControlDataType.XYList || ctrlDataType == PlateControlDataType.XYZList)
                        ((PlatePosition)myGrid.Children[y]).changeFlagStatus(flagState);
                    else
                        ((PlatePosition)myGrid.Children[y]).flagDisplay(flagState);
                }
            }
        }

        #region Scaling

        /// <summary>
        /// Static one-shot flag: the next AnimateScale runs with zero duration and then clears it.
        /// </summary>
        internal static bool NeedFastTransform
        {
            get;
            set;
        }

        /// <summary>
        /// Makes the given transform this control's LayoutTransform and animates ScaleX and ScaleY
        /// together, from the current ScaleX to the target. isQuick chooses between SlowAnimationMs
        /// and FastAnimationMs unless a fast transform is pending. Returns the target so the caller
        /// can keep it.
        /// </summary>
        internal double AnimateScale(ScaleTransform sender, bool isQuick, double curZoomTarget)
        {
            this.LayoutTransform = sender;
            Duration animationSpeed;

            if (!NeedFastTransform)
            {
                if (isQuick)
                    animationSpeed = TimeSpan.FromMilliseconds(SlowAnimationMs);
                else
                    animationSpeed = TimeSpan.FromMilliseconds(FastAnimationMs);
            }
            else
                animationSpeed = TimeSpan.FromMilliseconds(0);

            DoubleAnimation myDoubleAnimation = new DoubleAnimation(
               sender.ScaleX,
               curZoomTarget,
               animationSpeed);

            sender.BeginAnimation(ScaleTransform.ScaleXProperty,
                 myDoubleAnimation);
            sender.BeginAnimation(ScaleTransform.ScaleYProperty,
                 myDoubleAnimation);

            NeedFastTransform = false;
            return curZoomTarget;
        }

        /// <summary>
        /// Only header cells are recoloured; the plate colour of each position stays as it was set
        /// during loading.
        /// </summary>
        internal Color PlateColour
        {
            set
            {
                if (!BatchMode)
                {
                    plateColour = value;
                    colourTheGrid();
                }
                else
                    IsDirty = true;
            }
        }

        private void colourTheGrid()
        {
            for (int y = 0; y < myGrid.Children.Count; y++)
            {
                if (myGrid.Children[y] is PlateHeaderCell)
                    ((PlateHeaderCell)myGrid.Children[y]).FillColour = plateColour;
            }
        }

        /// <summary>
        /// A desired size of 0 is ignored. At or above CellSize, the base font shrinks in
        /// proportion: CellSize 40, desired 80, base 12 gives 6. Below CellSize the base size is
        /// used. CellFontSize only reaches header cells.
        /// </summary>
        internal void ScaleFont(double desiredSize, double baseFontSize)
        {
            if (desiredSize == 0)
                return;

            if (desiredSize / CellSize >= 1)
                CellFontSize = baseFontSize / (desiredSize / CellSize);
            else
                CellFontSize = baseFontSize;
        }

        internal static bool is3DPlate
        {
            get;
            set;
        }

        /// <summary>
        /// A well size of 0 does nothing. The font is computed from the square or round rule. If
        /// the plate size has just changed, the target is stored and applied directly. Otherwise a
        /// 3D plate goes through the FontSize setter, and any other plate goes through it with
        /// BatchMode forced on, so that setter only sets IsDirty. The earlier BatchMode value is
        /// restored afterwards.
        /// </summary>
        internal void SetPositionSize(double wellSize, double baseFontSize, bool justChangedPlateSz)
        {
            double newFontSize;

            if (wellSize != 0)
            {
                if (squareShape == PlateControlPosShape.Square)
                    newFontSize = calulateSquareDetails(wellSize, baseFontSize);
                else
                    newFontSize = calulateRoundDetails(wellSize, baseFontSize);

                if (!justChangedPlateSz)
                {
                    if (is3DPlate)
                        FontSize = newFontSize;
                    else
                    {
                        bool orgBatch = BatchMode;
                        BatchMode = true;
                        FontSize = newFontSize;
                        BatchMode = orgBatch;
                    }
                }
                else
                {
                    setFontSizeTarget(newFontSize);
                }
            }
        }

        /// <summary>
        /// True when the computed font size differs from the stored target; the doubles are
        /// compared exactly.
        /// </summary>
        internal bool IsSizeChanged(double wellSize, double baseFontSize)
        {
            double tempSize;

            if (squareShape == PlateControlPosShape.Square)
                tempSize = calulateSquareDetails(wellSize, baseFontSize);
            else
                tempSize = calulateRoundDetails(wellSize, baseFontSize);

            if (tempSize != FontSize)
                return true;
            else
                return false;
        }

        /// <summary>
        ///     Calculate the required font size for a Square topology.
        /// </summary>
        /// <param name="desiredSize">The new requested size of the well</param>
        /// <param name="baseFontSize">The font size to scale</param>
        /// <returns>The font size, no smaller than the minimum font size.</returns>
        private double calulateSquareDetails(double desiredSize, double baseFontSize)
        {
            // Example: CellSize 40 and outer 25% give an inner size of 30. The threshold divides
            // by 30 - 2 = 28, so a desired size of 56 gives a ratio of 2. The font becomes 12 /
            // (56 / 27) ≈ 5.79 for a base of 12, unless that is below the minimum font size.
            double innerSize = CellSize * (1 - (PositionOuterSize / 100d));
            double newFontSizeTarget;
            if (Math.Abs(desiredSize / ((CellSize * (1 - (PositionOuterSize / 100d))) - (CellSize / 20d))) >= 1)
                newFontSizeTarget = baseFontSize / (desiredSize / (innerSize - (innerSize / 10d)));
            else
                newFontSizeTarget = baseFontSize;

            if (newFontSizeTarget < PlateData.MinimumFontSize)
                newFontSizeTarget = PlateData.MinimumFontSize;

            return newFontSizeTarget;
        }

        /// <summary>
        ///     Calculate the required font size for a round topology.
        /// </summary>
        /// <param name="desiredSize">The new requested size of the well</param>
        /// <param name="baseFontSize">The font size to scale</param>
        /// <returns>The font size, no smaller than the minimum font size.</returns>
        private double calulateRoundDetails(double desiredSize, double baseFontSize)
        {
            double newFontSizeTarget;

            // CellSize / 10 is integer division: 40 gives 36 and 45 gives 41. With 36, a desired
            // size of 72 halves a base of 12 to 6, before the minimum-size clamp.
            if (Math.Abs(desiredSize / (CellSize - (CellSize / 10))) >= 1)
                newFontSizeTarget = baseFontSize / (desiredSize / (CellSize - (CellSize / 10)));
            else
                newFontSizeTarget = baseFontSize;

            if (newFontSizeTarget < PlateData.MinimumFontSize)
                newFontSizeTarget = PlateData.MinimumFontSize;

            return newFontSizeTarget;
        }

        /// <summary>
        ///     Finds the displayed text which is the largest in pixels.
        /// </summary>
        /// <returns>The largest string in pixels.</returns>
        internal string FindLargestText()
        {
            double maxLength = 0;
            string maxHoverString = "";

            // Loops over every position number; on a tie the first position found is kept. If
            // nothing measures more than 0, the result is "".
            for (int i = 1; i <= ((RowCount - 1) * (ColumnCount - 1)); i++)
            {
                string curString = ((PlatePosition)myGrid.Children[ToChildIndex(i)]).DisplayText;
                double curLength = getFontLength(curString);

                if (curLength > maxLength)
                {
                    maxLength = curLength;
                    maxHoverString = curString;
                }
            }
            return maxHoverString;
        }

        /// <summary>
        ///     Measures a string in the plate's font.
        /// </summary>
        /// <param name="txtString">The string to measure.</param>
        /// <returns>The larger of the width and height in pixels.</returns>
        private double getFontLength(string txtString)
        {
            System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Italic;
            System.Drawing.FontStyle trythis = System.Drawing.FontStyle.Italic;
            System.Drawing.Font myFont;
            try
            {
                // Builds a System.Drawing font from the WPF family's name and EffectiveFontSize,
                // so the size is never 0.
                myFont = new System.Drawing.Font(fontFamily.ToString(), (float)EffectiveFontSize, trythis);
            }
            catch
            {
                myFont = new System.Drawing.Font(fontFamily.ToString(), (float)EffectiveFontSize, fontStyle);
            }
            // TextRenderer measures in pixels; the larger of width and height is returned, so tall
            // text can win.
            System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(txtString, myFont);
            double lengthWidth = textSize.Width;
            double lengthHeight = textSize.Height;

            return (lengthWidth > lengthHeight) ? lengthWidth : lengthHeight;
        }

        #endregion

        #region Selection

        /// <summary>
        /// Does nothing unless the child is a PlatePosition. A position whose PosIsSelected is
        /// false has its selection visuals cleared. A position still marked selected is only
        /// refreshed, and only when refresh is true.
        /// </summary>
        internal void DeselectCell(int posNum, bool refresh)
        {
            int index = ToChildIndex(posNum);
            if (this.myGrid.Children[index] is PlatePosition)
            {
                if (!((PlatePosition)this.myGrid.Children[index]).PosIsSelected)
                    ((PlatePosition)this.myGrid.Children[index]).DeselectCell();
                else if (refresh)
                    ((PlatePosition)this.myGrid.Children[index]).RefreshCellSelection();
            }
        }

        internal void RefreshCellSelection(int posNum)
        {
            if (this.myGrid.Children[ToChildIndex(posNum)] is PlatePosition)
                ((PlatePosition)this.myGrid.Children[ToChildIndex(posNum)]).RefreshCellSelection();
        }

        /// <summary>
        ///     Returns the positions inside the rectangle spanned by two positions.
        /// </summary>
        internal List<int> GetRangeIds(int firstPos, int lastPos)
        {
            List<int> rowIds;
            List<int> colIds;
            List<int> rangeIds = new List<int>();

            if (firstPos == lastPos)
                return rangeIds;

            // A first position in the last column has remainder 0, so the two positions are passed
            // the other way round to the row and column helpers.
            if (firstPos % (ColumnCount - 1) != 0)
            {
                rowIds = rowsBetween(firstPos, lastPos);
                colIds = columnsSpanned(firstPos, lastPos);
            }
            else
            {
                rowIds = rowsBetween(lastPos, firstPos);
                colIds = columnsSpanned(lastPos, firstPos);
            }

            for (int i = 0; i < colIds.Count; i++)
            {
                if (rowIds.Contains(colIds[i]))
                    rangeIds.Add(colIds[i]);
            }

            return rangeIds;
        }

        /// <summary>
        /// Static: all ids between the two positions inclusive, smallest first; equal positions
        /// give an empty list.
        /// </summary>
        internal static List<int> GetIdRange(int firstPos, int lastPos)
        {
            List<int> rangeIds = new List<int>();

            if (firstPos < lastPos)
            {
                for (int i = firstPos; i <= lastPos; i++)
                    rangeIds.Add(i);
            }
            else if (firstPos > lastPos)
            {
                for (int i = lastPos; i <= firstPos; i++)
                    rangeIds.Add(i);
            }

            return rangeIds;
        }

        /// <summary>
        /// Selects whole runs down columns. It takes the leftmost position down to the bottom of
        /// its column, every full column in between, then the other position up to the top of its
        /// column, added bottom to top. Example, W = 12 on 8 rows, 14 to 28: 14, 26, … 86, then 3,
        /// 15, … 87, then 28, 16, 4.
        /// </summary>
        internal List<int> GetIdRangeWithRows(int firstPos, int lastPos)
        {
            List<int> rangeIds = new List<int>();

            if (firstPos == lastPos)
                return rangeIds;

            // Equal remainders mean one column: it steps by W from the smaller to the larger, so
            // 14 and 38 give 14, 26, 38.
            if (firstPos % (ColumnCount - 1) == lastPos % (ColumnCount - 1))
            {
                // Both positions are in the same column
                if (firstPos < lastPos)
                {
                    for (int i = firstPos; i <= lastPos; i += ColumnCount - 1)
                        rangeIds.Add(i);
                }
                else
                {
                    for (int i = lastPos; i <= firstPos; i += ColumnCount - 1)
                        rangeIds.Add(i);
                }
                return rangeIds;
            }

            int firstCol = int.Parse(GetColumnNumber(firstPos), CultureInfo.CurrentCulture);
            int lastCol = int.Parse(GetColumnNumber(lastPos), CultureInfo.CurrentCulture);
            // The positions are swapped so that firstPos is in the leftmost column.
            if (firstCol > lastCol)
            {
                int temp = firstPos;
                firstPos = lastPos;
                lastPos = temp;
            }

            rangeIds.AddRange(columnFrom(firstPos));
            // The argument order decides which position comes second, so a last-column position
            // with remainder 0 is passed second, where columnsBetween maps it to W.
            if (firstPos % (ColumnCount - 1) > lastPos % (ColumnCount - 1))
                rangeIds.AddRange(columnsBetween(firstPos, lastPos));
            else
                rangeIds.AddRange(columnsBetween(lastPos, firstPos));
            rangeIds.AddRange(columnUpTo(lastPos));

            return rangeIds;
        }

        /// <summary>
        /// Takes startPos and every position W further on, up to the last position W × (RowCount -
        /// 1). Given a column number, this is the whole column.
        /// </summary>
        private List<int> columnFrom(int startPos)
        {
            List<int> ids = new List<int>();
            for (int i = startPos; i <= (ColumnCount - 1) * (RowCount - 1); i += ColumnCount - 1)
                ids.Add(i);
            return ids;
        }

        /// <summary>
        /// Takes endPos and every position W before it while above 0, so the output runs from
        /// bottom to top.
        /// </summary>
        private List<int> columnUpTo(int endPos)
        {
            List<int> ids = new List<int>();
            for (int i = endPos; i > 0; i -= ColumnCount - 1)
                ids.Add(i);
            return ids;
        }

        /// <summary>
        /// Full columns strictly between the two positions' columns. Only the second position's
        /// remainder of 0 becomes W. The column numbers are sorted, then each end is moved in by
        /// one: columns 2 and 5 give full columns 3 and 4.
        /// </summary>
        private List<int> columnsBetween(int firstPos, int lastPos)
        {
            List<int> ids = new List<int>();
            int firstCol = firstPos % (ColumnCount - 1);
            int lastCol = lastPos % (ColumnCount - 1);

            if (lastCol == 0)
                lastCol = ColumnCount - 1;

            if (firstCol > lastCol)
            {
                int temp = firstCol;
                firstCol = lastCol;
                lastCol = temp;
            }

            firstCol++;
            lastCol--;
            for (int i = firstCol; i <= lastCol; i++)
                ids.AddRange(columnFrom(i));

            return ids;
        }

        /// <summary>
        /// Full rows of both positions plus the rows between them, found by stepping W back from
        /// the later position; the result can repeat a row.
        /// </summary>
        private List<int> rowsBetween(int firstPos, int lastPos)
        {
            List<int> ids = new List<int>();
            ids.AddRange(rowOf(firstPos));

            if (lastPos > firstPos)
            {
                if (lastPos / (ColumnCount - 1) > firstPos / (ColumnCount - 1) + 1)
                {
                    for (int i = lastPos - (ColumnCount - 1); i > firstPos; i -= ColumnCount - 1)
                        ids.AddRange(rowOf(i));
                }
            }
            else
            {
                if (firstPos / (ColumnCount - 1) > lastPos / (ColumnCount - 1))
                {
                    for (int i = firstPos - (ColumnCount - 1); i > lastPos; i -= ColumnCount - 1)
                        ids.AddRange(rowOf(i));
                }
            }

            ids.AddRange(rowOf(lastPos));
            return ids;
        }

        /// <summary>
        /// Full columns from the lower to the higher column of the two positions, both included; a
        /// remainder of 0 on either side becomes W.
        /// </summary>
        private List<int> columnsSpanned(int firstPos, int lastPos)
        {
            List<int> ids = new List<int>();
            int firstCol = firstPos % (ColumnCount - 1);
            int lastCol = lastPos % (ColumnCount - 1);

            if (lastCol == 0)
                lastCol = ColumnCount - 1;
            if (firstCol == 0)
                firstCol = ColumnCount - 1;

            if (firstCol > lastCol)
            {
                int temp = firstCol;
                firstCol = lastCol;
                lastCol = temp;
            }

            for (int i = firstCol; i <= lastCol; i++)
                ids.AddRange(columnFrom(i));

            return ids;
        }

        /// <summary>
        /// Every position in posNum's row. A remainder of 0 is first lowered by one so it stays in
        /// its row. With W = 12, both 14 and 24 give 13..24.
        /// </summary>
        private List<int> rowOf(int posNum)
        {
            List<int> ids = new List<int>();

            if (posNum % (ColumnCount - 1) == 0)
                posNum--;

            posNum -= posNum % (ColumnCount - 1) - 1;
            for (int i = posNum; i < posNum + (ColumnCount - 1); i++)
                ids.Add(i);

            return ids;
        }

        /// <summary>
        /// Reading walks positions 1..plateHeight × plateWidth and returns those whose
        /// PosIsSelected is true, in ascending order.
        /// </summary>
        internal uint[] SelectedPositions
        {
            get
            {
                List<uint> ssNums = new List<uint>();
                for (int zLoop = 1; zLoop <= plateHeight * plateWidth; zLoop++)
                {
                    if (myGrid.Children[ToChildIndex(zLoop)] != null)
                    {
                        if (((PlatePosition)this.myGrid.Children[ToChildIndex(zLoop)]).PosIsSelected)
                            ssNums.Add((uint)zLoop);
                    }
                }

                return ssNums.ToArray();
            }
            set
            {
                // Sets PosIsSelected on each listed position; positions not in the array keep
                // their current state.
                List<uint> posNumArray = new List<uint>(value);
                for (int zLoop = 0; zLoop < posNumArray.Count; zLoop++)
                {
                    if (myGrid.Children[ToChildIndex((int)posNumArray[zLoop])] != null)
                        ((PlatePosition)this.myGrid.Children[ToChildIndex((int)posNumArray[zLoop])]).PosIsSelected = true;
                    else
                    {
                        if (squareShape == PlateControlPosShape.Square)
                        {
                            PlateBasicPosition tempPlatePos = new PlateBasicPosition(ctrlDataType);
                            tempPlatePos.ID = zLoop;
                            AddToGrid(tempPlatePos);
                        }
                        else
                        {
                            PlateEdgePosition tempPlatePos = new PlateEdgePosition(ctrlDataType);
                            tempPlatePos.ID = zLoop;
                            AddToGrid(tempPlatePos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The getter reads the static PlatePosition text shared by every position. The setter
        /// updates that text and the local copy that UpdateToolTip and CurrentText use.
        /// </summary>
        internal string SelectedToolTip
        {
            get
            {
                return PlatePosition.SelectedToolTipText;
            }
            set
            {
                if (!BatchMode)
                {
                    PlatePosition.SelectedToolTipText = value;
                    selToolTip = value;
                }
                else
                    IsDirty = true;
            }
        }

        /// <summary>
        /// Over a site, returns that position's InnerValue; otherwise returns the tool tip text
        /// that was set.
        /// </summary>
        internal string CurrentText
        {
            get
            {
                if (PlatePosition.returnSiteNo() != 0)
                    return ((PlatePosition)(myGrid.Children[ToChildIndex(PlatePosition.returnSiteNo())])).InnerValue;
                else
                    return selToolTip;
            }
        }

        /// <summary>
        ///     Builds the tool tip text for a range between two positions, putting the earlier position first.
        /// </summary>
        /// <param name="firstPos">The first position of the range.</param>
        /// <param name="lastPos">The last position of the range.</param>
        internal void UpdateToolTip(int firstPos, int lastPos)
        {
            // Text set through SelectedToolTip wins, so nothing is built while it is non-empty.
            if (!string.IsNullOrEmpty(selToolTip))
                return;

            string firstLetter = GetRowLetter(firstPos);
            string firstNum = GetColumnNumber(firstPos);
            string lastLetter = GetRowLetter(lastPos);
            string lastNum = GetColumnNumber(lastPos);
            // Compares the row letters by ordinal value; it is used only when both labels have the
            // same length.
            int localmaxVal = string.CompareOrdinal(firstLetter, lastLetter);
            string tempCompLetter = GetRowLetter(firstPos);
            string tempCompNum = GetRowLetter(lastPos);
            // Both orders are built: first-to-last and last-to-first, with the text from
            // ErrorMessages.GetString(579) between the two labels.
            string tempCompStr1 = GetRowLetter(firstPos) + GetColumnNumber(firstPos) + ErrorMessages.GetString(579) + GetRowLetter(lastPos) + GetColumnNumber(lastPos);
            string tempCompStr2 = GetRowLetter(lastPos) + GetColumnNumber(lastPos) + ErrorMessages.GetString(579) + GetRowLetter(firstPos) + GetColumnNumber(firstPos);

            // A shorter row label comes earlier ("Z" before "AA"), then letter order, then column
            // number. Example: B3 and A5 have the same length and "B" sorts after "A", so the
            // last-to-first string is used, starting with A5.
            if (tempCompLetter.Length > tempCompNum.Length)
                PlatePosition.SelectedToolTipText = tempCompStr2;
            else if (tempCompLetter.Length < tempCompNum.Length)
                PlatePosition.SelectedToolTipText = tempCompStr1;
            else if (localmaxVal < 0)
                PlatePosition.SelectedToolTipText = tempCompStr1;
            else if (localmaxVal > 0)
                PlatePosition.SelectedToolTipText = tempCompStr2;
            else
            {
                if (int.Parse(firstNum, CultureInfo.InvariantCulture) > int.Parse(lastNum, CultureInfo.InvariantCulture))
                    PlatePosition.SelectedToolTipText = tempCompStr2;
                else
                    PlatePosition.SelectedToolTipText = tempCompStr1;
            }
        }

        /// <summary>
        /// Changes only the position's PosIsSelected; the selectedPositions list from loading is
        /// not updated.
        /// </summary>
        internal void SetCellSelectedState(int posNum, bool selectValue)
        {
            if (!BatchMode)
                ((PlatePosition)myGrid.Children[ToChildIndex(posNum)]).PosIsSelected = selectValue;
            else
                IsDirty = true;
        }

        /// <summary>
        /// Walks positions 1..plateHeight × plateWidth and collects, in ascending order, those
        /// whose PosIsSelected is true.
        /// </summary>
        internal List<int> GetUnselectedIds()
        {
            List<int> posIdList = new List<int>();
            for (int i = 1; i <= plateHeight * plateWidth; i++)
            {
                if (((PlatePosition)myGrid.Children[ToChildIndex(i)]).PosIsSelected)
                    posIdList.Add(i);
            }

            return posIdList;
        }

        #endregion
    }
}
