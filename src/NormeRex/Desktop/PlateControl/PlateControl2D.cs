using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NormeRex.Desktop.PlateControl.BaseClasses;
using NormeRex.Desktop.PlateControl.Control2D;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.Desktop.PlateControl.LocationType;
using NormeRex.Desktop.PlateControl.PlateControlData;
using NormeRex.Desktop.PlateControl.PlateControlData.Element;

namespace NormeRex.Desktop.PlateControl
{
    /// <summary>
    /// The flat (2D) plate control, the sibling of PlateControl3D: plateData holds everything that
    /// is saved and loaded, and the table of wells (TableStyleGrid) renders it. Setters write
    /// plateData first and then pass the stored value on to the table; while BatchMode is on the
    /// table is only marked dirty and is rebuilt by Redraw. The 3D view keeps one of these, with
    /// its headers off, as the layout of its wells.
    /// </summary>
    public sealed class PlateControl2D : BasicPlateControl
    {
        private static LocationMouseButtonEventHandler mouseButtonDown;
        private static LocationMouseButtonEventHandler mouseButtonUp;
        private static LocationMouseButtonEventHandler mouseButtonDoubleClick;
        private static LocationMouseButtonEventHandler mouseButtonClick;

        private PlateData plateData;
        private readonly TableStyleGrid plateView;
        private readonly ScaleTransform zoom = new ScaleTransform(1, 1);
        private Enumerations.LocationType pressedLocation;
        private int pressedData;

        public override event EventHandler FontSizeRecalcRequired;

        public PlateControl2D()
        {
            plateData = new PlateDataNumeric();
            plateView = new TableStyleGrid();
            Content = plateView;

            plateView.MouseDown += plateView_MouseDown;
            plateView.MouseUp += plateView_MouseUp;
        }

        /// <summary>
        /// The table is a layer of the 3D view (its font sizes are then set at once, not in batch).
        /// </summary>
        internal static bool Is3DPlate
        {
            get => TableStyleGrid.is3DPlate;
            set => TableStyleGrid.is3DPlate = value;
        }

        #region Settings

        public override bool BatchMode
        {
            get => plateData.BatchMode;
            set
            {
                plateData.BatchMode = value;
                plateView.BatchMode = value;
            }
        }

        public override bool IsDirty => plateView.IsDirty || IsRedrawAllRequired;

        public override string PlateControlXML
        {
            get => plateData?.PlateControlXML;
            set
            {
                if (plateData != null)
                {
                    plateData = PlateData.Load(value);
                }

                SetValue(PlateControlXMLProperty, value);
            }
        }

        public override PlateControlDataType PlateControlDataType
        {
            get => plateData.PlateControlDataType;
            set
            {
                // As in the 3D control: the data is kept for the same type and for Numeric to
                // Textual; any other change rebuilds it with the same settings and no points.
                if (plateData.PlateControlDataType == value ||
                    (plateData.PlateControlDataType == PlateControlDataType.Numeric && value == PlateControlDataType.Textual))
                {
                    plateData.PlateControlDataType = value;
                    markDirty();
                    return;
                }

                plateData.RemoveAllPoints();
                PlateData settings = new PlateDataNumeric();
                settings.LoadParameterFromObject(plateData);
                if (value == PlateControlDataType.XYList)
                {
                    plateData = new PlateDataXY();
                }
                else if (value == PlateControlDataType.XYZList)
                {
                    plateData = new PlateDataXYZ();
                }
                else
                {
                    plateData = new PlateDataNumeric();
                }

                plateData.LoadParameterFromObject(settings);
                plateData.PlateControlDataType = value;
                markDirty();
            }
        }

        public override int PositionsDown
        {
            get => plateData.PositionsDown;
            set => SetValue(PositionsDownProperty, value);
        }

        public override int PositionsAcross
        {
            get => plateData.PositionsAcross;
            set => SetValue(PositionsAcrossProperty, value);
        }

        protected override void setPositionsAcross()
        {
            plateData.PositionsAcross = (int)GetValue(PositionsAcrossProperty);
            markDirty();
        }

        protected override void setPositionsDown()
        {
            plateData.PositionsDown = (int)GetValue(PositionsDownProperty);
            markDirty();
        }

        public override bool DisplayHeaders
        {
            get => plateData.DisplayHeaders;
            set
            {
                plateData.DisplayHeaders = value;
                markDirty();
            }
        }

        public override PlateControlPosShape PosShape
        {
            get => plateData.PosShape;
            set
            {
                plateData.PosShape = value;
                markDirty();
            }
        }

        public override int PosOuterSize
        {
            get => plateData.PosOuterSize;
            set
            {
                if (value < 0 || value > 100)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                plateData.PosOuterSize = value;
                markDirty();
            }
        }

        public override double FontSizeTarget
        {
            get => plateData.FontSizeTarget;
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                plateData.FontSizeTarget = value;
                plateView.FontSizeTarget = value;
            }
        }

        public override double FontSizeActual => plateView.FontSizeActual;

        public override NumericFormat NumericFormat
        {
            get => plateData.NumericFormat;
            set
            {
                plateData.NumericFormat = value;
                plateView.NumericFormat = value;
            }
        }

        public override int NumericFormatData
        {
            get => plateData.NumericFormatData;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                plateData.NumericFormatData = value;
                plateView.NumericFormatData = value;
            }
        }

        public override FontFamily FontFamily
        {
            get => plateData.FontFamily;
            set
            {
                plateData.FontFamily = value;
                plateView.FontFamily = value;
            }
        }

        public override Color DataColour
        {
            get => plateData.DataColour;
            set
            {
                plateData.DataColour = value;
                plateView.DataColour = value;
            }
        }

        public override SelectingMode SelectionMode
        {
            get => plateData.SelectionMode;
            set
            {
                plateData.SelectionMode = value;
                markDirty();
            }
        }

        public override Color HeaderColour
        {
            get => plateData.HeaderColour;
            set
            {
                plateData.HeaderColour = value;
                plateView.HeaderColour = value;
            }
        }

        public override Color PlateColour
        {
            get => plateData.PlateColour;
            set
            {
                plateData.PlateColour = value;
                markDirty();
            }
        }

        public override Color BackgroundColour
        {
            get => plateData.BackgroundColour;
            set
            {
                plateData.BackgroundColour = value;
                Background = new SolidColorBrush(value);
            }
        }

        public override Enumerations.Cursor PosMouseCursor
        {
            get => getCursorFromString(plateData.PosMouseCursorStr);
            set
            {
                plateData.PosMouseCursor = getPosMouseCursor(value);
                plateData.PosMouseCursorStr = value.ToString();
                plateView.PosMouseCursor = plateData.PosMouseCursor;
            }
        }

        public override bool IsRackStyle
        {
            get => TableStyleGrid.IsRackStyle;
            set
            {
                TableStyleGrid.IsRackStyle = value;
                markDirty();
            }
        }

        public override bool PointMode
        {
            get => IsXYList ? ((PlateDataXY)plateData).PointMode : IsXYZList && ((PlateDataXYZ)plateData).PointMode;
            set
            {
                if (IsXYList)
                {
                    ((PlateDataXY)plateData).PointMode = value;
                }
                else if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).PointMode = value;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                markDirty();
            }
        }

        public override PointDataType PointData
        {
            get => IsXYList ? ((PlateDataXY)plateData).PointData : IsXYZList ? ((PlateDataXYZ)plateData).PointData : PointDataType.X;
            set
            {
                if (IsXYList && value != PointDataType.Z)
                {
                    ((PlateDataXY)plateData).PointData = value;
                }
                else if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).PointData = value;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                plateView.PointData = value;
            }
        }

        /// <summary>
        /// 1-based here, 0-based in the data and the table (as in the 3D control).
        /// </summary>
        public override uint PointNum
        {
            get => IsXYList ? ((PlateDataXY)plateData).PointNum + 1 : IsXYZList ? ((PlateDataXYZ)plateData).PointNum + 1 : 0;
            set
            {
                if (value == 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (IsXYList)
                {
                    ((PlateDataXY)plateData).PointNum = value - 1;
                }
                else if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).PointNum = value - 1;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                plateView.PointNum = value - 1;
            }
        }

        public override bool RelativeCharts
        {
            get => IsXYList ? ((PlateDataXY)plateData).RelativeCharts : IsXYZList && ((PlateDataXYZ)plateData).RelativeCharts;
            set
            {
                if (IsXYList)
                {
                    ((PlateDataXY)plateData).RelativeCharts = value;
                }
                else if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).RelativeCharts = value;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                markDirty();
            }
        }

        public override int XYZMaxX
        {
            get => IsXYZList ? ((PlateDataXYZ)plateData).XYZMaxX : 0;
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).XYZMaxX = value;
                    markDirty();
                }
            }
        }

        public override int XYZMaxY
        {
            get => IsXYZList ? ((PlateDataXYZ)plateData).XYZMaxY : 0;
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).XYZMaxY = value;
                    markDirty();
                }
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// The table is rebuilt from plateData now, or on the next Redraw while in batch mode.
        /// </summary>
        private void markDirty()
        {
            if (BatchMode)
            {
                IsRedrawAllRequired = true;
                plateView.IsDirty = true;
            }
            else
            {
                plateView.Load(plateData);
                IsRedrawAllRequired = false;
            }
        }

        public override void Redraw()
        {
            if (IsDirty && !BatchMode)
            {
                plateView.Load(plateData);
                plateView.IsDirty = false;
                IsRedrawAllRequired = false;
            }
        }

        protected override void Reload()
        {
            if (!BatchMode)
            {
                plateView.Load(plateData);
            }
        }

        /// <summary>
        /// Fits the wells' text into the wells: the font size is recalculated from the widest
        /// text, and FontSizeRecalcRequired tells the owner that it changed.
        /// </summary>
        public override void RecalcFontSize()
        {
            var maxText = plateView.GetMaxText();
            if (string.IsNullOrEmpty(maxText))
            {
                return;
            }

            var size = measure(maxText);
            if (plateView.GetMustRecalcSize(size, plateData.FontSizeTarget))
            {
                plateView.RecalculatePositionFontSize(size, plateData.FontSizeTarget, false);
                FontSizeRecalcRequired?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The wells' font sizes are worked out again on the next drawing.
        /// </summary>
        internal void MakeRecalc()
        {
            plateView.IsDirty = true;
            IsRedrawAllRequired = true;
        }

        /// <summary>
        /// Shows or hides the wells' content (the charts of XY and XYZ lists, the text of others);
        /// the 3D view hides it while its own shapes show the values.
        /// </summary>
        internal void setXyXyzListsVisibility(bool isVisible)
        {
            plateView.SetContentVisible(isVisible);
        }

        private double measure(string text)
        {
            var formatted = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(plateData.FontFamily ?? new FontFamily("Arial"), FontStyles.Italic, FontWeights.Normal, FontStretches.Normal),
                plateData.FontSizeTarget, Brushes.Black);
            return Math.Max(formatted.Width, formatted.Height);
        }

        #endregion

        #region Files

        /// <summary>
        /// Loads a plate file or plate XML text (PlateData.Load tells them apart) and draws it.
        /// </summary>
        public override void Load(string strFilename)
        {
            plateData = PlateData.Load(strFilename);
            Background = new SolidColorBrush(plateData.BackgroundColour);
            plateView.Load(plateData);
        }

        public override void Save(string strFilename)
        {
            plateData.Save(strFilename);
        }

        public override void SaveAsImage(string strFilename)
        {
            var bitmap = new RenderTargetBitmap((int)ActualWidth, (int)ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            var png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(bitmap));
            using (Stream stream = new FileStream(strFilename, FileMode.Create, FileAccess.Write))
            {
                png.Save(stream);
            }
        }

        #endregion

        #region Points

        private void checkPosition(uint uPosition)
        {
            if (uPosition < 1 || uPosition > PositionsDown * PositionsAcross)
            {
                throw new ArgumentOutOfRangeException(nameof(uPosition));
            }
        }

        public override void RemoveAllPoints()
        {
            plateData.RemoveAllPoints();
            markDirty();
        }

        public override void RemoveAttributes()
        {
            plateData.RemoveAttributes();
            markDirty();
        }

        public override void SetPointNumeric(uint uPosition, double dData)
        {
            checkPosition(uPosition);
            plateData.SetPointNumeric(uPosition, dData);
            plateView.SetPointNumeric(uPosition, dData);
        }

        public override void SetPointString(uint uPosition, string sData)
        {
            checkPosition(uPosition);
            plateData.SetPointString(uPosition, sData);
            plateView.SetPointString(uPosition, sData);
        }

        public override void AddPointXY(uint uPosition, double dX, double dY)
        {
            checkPosition(uPosition);
            plateData.AddPointXY(uPosition, dX, dY);
            plateView.ResetPointsXY(((PlateDataXY)plateData).GetPosition(uPosition));
        }

        public override void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ)
        {
            checkPosition(uPosition);
            plateData.SetPointXYZ(uPosition, uX, uY, dZ);
            var data = (PlateDataXYZ)plateData;
            plateView.ResetPointsXYZ(data.GetPosition(uPosition), data.MaxZ);
        }

        public override string GetPointDataString(uint uPosition)
        {
            checkPosition(uPosition);
            if (!IsXYList && !IsXYZList && plateData.PositionIsNotNull(uPosition))
            {
                return ((PlateDataNumeric)plateData).GetPosition(uPosition).Value;
            }

            return "";
        }

        #endregion

        #region Positions

        public override Color GetOuterColour(uint uPosition) => plateData.GetOuterColour(uPosition);

        public override Color GetInnerColour(uint uPosition) => plateData.GetInnerColour(uPosition);

        public override Color GetPosDataColour(uint uPosition) => plateData.GetPosDataColour(uPosition);

        public override string GetPosHoverText(uint uPosition) => plateData.GetPosHoverText(uPosition);

        public override bool GetPosIsCrossed(uint uPosition) => plateData.GetPosIsCrossed(uPosition);

        public override bool GetPosIsFlagged(uint uPosition) => plateData.GetPosIsFlagged(uPosition);

        public override bool GetPosIsHighlighted(uint uPosition) => plateData.GetPosIsHighlighted(uPosition);

        public override bool GetPosIsSelected(uint uPosition) => plateData.GetPosIsSelected(uPosition);

        public override bool GetPosIsFlashing(uint uPosition) => plateData.GetPosIsFlashing(uPosition);

        public override bool GetPointIsCrossed(uint uPosition, int num) => plateData.GetPointIsCrossed(uPosition, num);

        public override bool GetPointIsFlagged(uint uPosition, int num) => plateData.GetPointIsFlagged(uPosition, num);

        public override bool GetPointIsHighlighted(uint uPosition, int num) => plateData.GetPointIsHighlighted(uPosition, num);

        public override bool GetPointIsSelected(uint uPosition, int num) => plateData.GetPointIsSelected(uPosition, num);

        public override void SetOuterColour(uint uPosition, Color newOuterColour)
        {
            checkPosition(uPosition);
            plateData.SetOuterColour(uPosition, newOuterColour);
            plateView.SetOuterColour((int)uPosition, newOuterColour);
        }

        public override void SetInnerColour(uint uPosition, Color newInnerColour)
        {
            checkPosition(uPosition);
            plateData.SetInnerColour(uPosition, newInnerColour);
            plateView.SetInnerColour((int)uPosition, newInnerColour);
        }

        public override void SetPosDataColour(uint uPosition, Color newPosDataColour)
        {
            checkPosition(uPosition);
            plateData.SetPosDataColour(uPosition, newPosDataColour);
            plateView.SetPosDataColour((int)uPosition, newPosDataColour);
        }

        public override void SetPosHoverText(uint uPosition, string newHoverText)
        {
            checkPosition(uPosition);
            plateData.SetPosHoverText(uPosition, newHoverText);
            plateView.SetPosHoverText((int)uPosition, newHoverText);
        }

        public override void SetPosIsCrossed(uint uPosition, bool isCrossed)
        {
            checkPosition(uPosition);
            plateData.SetPosIsCrossed(uPosition, isCrossed);
            plateView.SetPosIsCrossed((int)uPosition, isCrossed);
        }

        public override void SetPosIsFlagged(uint uPosition, bool isFlagged)
        {
            checkPosition(uPosition);
            plateData.SetPosIsFlagged(uPosition, isFlagged);
            plateView.SetPosIsFlagged((int)uPosition, isFlagged);
        }

        public override void SetPosIsHighlighted(uint uPosition, bool isHighlighted)
        {
            checkPosition(uPosition);
            plateData.SetPosIsHighlighted(uPosition, isHighlighted);
            plateView.SetPosIsHighlighted((int)uPosition, isHighlighted);
        }

        public override void SetPosIsSelected(uint uPosition, bool isSelected)
        {
            checkPosition(uPosition);
            plateData.SetPosIsSelected(uPosition, isSelected);
            plateView.SetPosIsSelected((int)uPosition, isSelected);
        }

        public override void SetPosIsFlashing(uint uPosition, bool isFlashing)
        {
            checkPosition(uPosition);
            plateData.SetPosIsFlashing(uPosition, isFlashing);
            plateView.SetPosIsFlashing((int)uPosition, isFlashing);
        }

        public override void SetPointIsCrossed(uint uPosition, int num, bool isCrossed)
        {
            checkPosition(uPosition);
            plateData.SetPointIsCrossed(uPosition, num, isCrossed);
            markDirty();
        }

        public override void SetPointIsFlagged(uint uPosition, int num, bool isFlagged)
        {
            checkPosition(uPosition);
            plateData.SetPointIsFlagged(uPosition, num, isFlagged);
            markDirty();
        }

        public override void SetPointIsHighlighted(uint uPosition, int num, bool isHighlighted)
        {
            checkPosition(uPosition);
            plateData.SetPointIsHighlighted(uPosition, num, isHighlighted);
            markDirty();
        }

        public override void SetPointIsSelected(uint uPosition, int num, bool isSelected)
        {
            checkPosition(uPosition);
            plateData.SetPointIsSelected(uPosition, num, isSelected);
            markDirty();
        }

        #endregion

        #region View

        public override void ViewZoomIn()
        {
            plateView.DoTransform(zoom, true, zoom.ScaleX * 2);
        }

        public override void ViewZoomOut()
        {
            plateView.DoTransform(zoom, true, zoom.ScaleX / 2);
        }

        public override void ViewTopWhole()
        {
            plateView.DoTransform(zoom, false, 1);
        }

        public override void ViewZoomToDefault(uint uPosition)
        {
            checkPosition(uPosition);
            plateView.DoTransform(zoom, false, 1);
        }

        public override void ViewShiftToPosition(uint uPosition)
        {
            checkPosition(uPosition);
            plateView.BringIntoView();
        }

        #endregion

        #region Mouse

        public override event LocationMouseOverEventHandler LocationMouseOver
        {
            add { TableStyleGrid.MouseOver += value; }
            remove { TableStyleGrid.MouseOver -= value; }
        }

        public override event LocationMouseButtonEventHandler LocationMouseButtonDown
        {
            add { mouseButtonDown += value; }
            remove { mouseButtonDown -= value; }
        }

        public override event LocationMouseButtonEventHandler LocationMouseButtonUp
        {
            add { mouseButtonUp += value; }
            remove { mouseButtonUp -= value; }
        }

        public override event LocationMouseButtonEventHandler LocationMouseButtonDoubleClick
        {
            add { mouseButtonDoubleClick += value; }
            remove { mouseButtonDoubleClick -= value; }
        }

        public override event LocationMouseButtonEventHandler LocationMouseButtonClick
        {
            add { mouseButtonClick += value; }
            remove { mouseButtonClick -= value; }
        }

        private static Enumerations.MouseButton convert(System.Windows.Input.MouseButton button)
        {
            switch (button)
            {
                case System.Windows.Input.MouseButton.Left:
                    return Enumerations.MouseButton.Left;
                case System.Windows.Input.MouseButton.Right:
                    return Enumerations.MouseButton.Right;
                case System.Windows.Input.MouseButton.Middle:
                    return Enumerations.MouseButton.Middle;
                default:
                    return Enumerations.MouseButton.Other;
            }
        }

        private void plateView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var location = plateView.GetLocationTypes();
            pressedLocation = location;
            pressedData = plateView.iData;
            if (e.ClickCount == 2)
            {
                mouseButtonDoubleClick?.Invoke(convert(e.ChangedButton), location, plateView.iData);
            }
            else
            {
                mouseButtonDown?.Invoke(convert(e.ChangedButton), location, plateView.iData);
            }
        }

        /// <summary>
        /// A release where the button went down is also a click.
        /// </summary>
        private void plateView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var location = plateView.GetLocationTypes();
            mouseButtonUp?.Invoke(convert(e.ChangedButton), location, plateView.iData);
            if (location == pressedLocation && plateView.iData == pressedData)
            {
                mouseButtonClick?.Invoke(convert(e.ChangedButton), location, plateView.iData);
            }
        }

        #endregion
    }
}
