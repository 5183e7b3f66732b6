/*
 * Draws a plate layout onto the templated RootCanvas as a grid of wells with optional row and
 * column headers, per-well fills, per-well content taken from the selected matrix (formatted text,
 * a stretched curve or an XYZCellControl) and orange crossed-out flags. Dependency property
 * callbacks drive it: changes to the data selection first call ResolveMatrix to size the cells,
 * then Redraw clears the canvas and rebuilds it in a fixed order. Drawn children are named by a
 * type prefix and, for per-well shapes, a well index, and are later found again by that name;
 * flashing, flag toggling and caption visibility all reach shapes this way. Pointer movement is
 * debounced to raise MouseOverCanvas and move a tip popup, and a press then release raises
 * MouseLeftButtonClick. The mouse wheel zooms a ScaleTransform that is otherwise refitted to the
 * parent on each layout pass.
 */
using ActiproSoftware.Windows.Extensions;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.LayoutGrid;
using NormeRex.Desktop.PlateControl.Enumerations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace NormeRex.Desktop.PlateCanvas
{
    [TemplatePart(Name = "RootCanvas", Type = typeof(Canvas))]
    public partial class PlateCanvas : Control
    {
        /// <summary>
        /// Base font size, also reused as the pixel margin in ResolveMatrix: a cell's size is this
        /// value plus its inner drawing area.
        /// </summary>
        private const int DefaultCellContentFontSize = 30;

        /// <summary>
        /// Name prefixes for canvas children; GetShapeName appends "_" and a well index, so
        /// "CONTENT_14" is the content shape of well 14.
        /// </summary>
        private const string ShapeTypeGrid = "GRID";
        private const string ShapeTypeHeaders = "HEADERS";
        private const string ShapeTypeCellLayout = "LAYOUT";
        private const string ShapeTypeCellContent = "CONTENT";
        private const string ShapeTypeCellFlag = "FLAG";

        private const string HeaderFontName = "Segoe UI";
        private const string DefaultFontName = "Calibri";

        /// <summary>
        /// White fill for the background, for inactive or unused wells and for any index with no
        /// brush entry.
        /// </summary>
        private static readonly Brush UnusedBrush = Brushes.White;
        private static readonly Brush FlagBrush = Brushes.Orange;

        #region Dependency Properties
        /// <summary>
        /// Setting Layout rebuilds headers and contents; drawing needs both this and the template's
        /// RootCanvas.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
                DependencyProperty.Register("Layout", typeof(LayoutDetails.Layout), typeof(PlateCanvas),
                new PropertyMetadata(null, OnLayoutPropertyChanged));

        /// <summary>
        /// No change callback and no default value; RedrawIntl reads its UsePlexContainers flag and
        /// its Matrices list, so it must be set before a redraw reaches the contents.
        /// </summary>
        public static readonly DependencyProperty MeasurementsProperty =
                DependencyProperty.Register("Measurements", typeof(SupportedMeasurements), typeof(PlateCanvas),
                new PropertyMetadata());

        /// <summary>
        /// Data source; together with ContainerIndex and MatrixIndex it selects the matrix whose
        /// shape decides the cell size.
        /// </summary>
        public static readonly DependencyProperty ContainersProperty =
                DependencyProperty.Register("Containers", typeof(Containers<double>), typeof(PlateCanvas),
                new PropertyMetadata(null, OnContainersPropertyChanged));

        public static readonly DependencyProperty ShowHeadersProperty =
                DependencyProperty.Register("ShowHeaders", typeof(bool), typeof(PlateCanvas),
                new PropertyMetadata(true, OnShowHeadersPropertyChanged));

        public static readonly DependencyProperty GridBrushProperty =
                DependencyProperty.Register("GridBrush", typeof(Brush), typeof(PlateCanvas),
                new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty ContainerIndexProperty =
                DependencyProperty.Register("ContainerIndex", typeof(int), typeof(PlateCanvas),
                new PropertyMetadata(0, OnContainerIndexPropertyChanged));

        public static readonly DependencyProperty MatrixIndexProperty =
                DependencyProperty.Register("MatrixIndex", typeof(int), typeof(PlateCanvas),
                new PropertyMetadata(0, OnMatrixIndexPropertyChanged));

        /// <summary>
        /// Text shown in the hover popup; the popup opens only while this is non-empty and the
        /// pointer is inside the canvas.
        /// </summary>
        public static readonly DependencyProperty CanvasTipProperty =
                DependencyProperty.Register("CanvasTip", typeof(string), typeof(PlateCanvas),
                new PropertyMetadata(null, OnCanvasTipPropertyChanged));

        /// <summary>
        /// RedrawIntl overwrites this from the recognized cell type: Circle for endpoint data,
        /// Square for every other type.
        /// </summary>
        public static readonly DependencyProperty PosShapeProperty =
                DependencyProperty.Register("PosShape", typeof(PlateControlPosShape), typeof(PlateCanvas),
                new PropertyMetadata(PlateControlPosShape.Circle, OnPosShapePropertyChanged));

        /// <summary>
        /// No change callback, so toggling it alone takes effect at the next redraw.
        /// </summary>
        public static readonly DependencyProperty IsInHeatmapModeProperty =
                DependencyProperty.Register("IsInHeatmapMode", typeof(bool), typeof(PlateCanvas),
                new PropertyMetadata(false));

        /// <summary>
        /// Brushes per well index used as fills when IsInHeatmapMode is set; replacing the
        /// dictionary triggers a full redraw.
        /// </summary>
        public static readonly DependencyProperty LayoutHeatmapProperty =
                DependencyProperty.Register("LayoutHeatmap", typeof(Dictionary<int, Brush>), typeof(PlateCanvas),
                new PropertyMetadata(null, OnHeatmapLayoutPropertyChanged));

        public static readonly DependencyProperty ZoomAllowedProperty =
                DependencyProperty.Register("ZoomAllowed", typeof(bool), typeof(PlateCanvas),
                new PropertyMetadata(true));

        /// <summary>
        /// Passed to the position path builders and, for XYZ content, decides whether min and max
        /// are the matrix-wide extremes or the well's own.
        /// </summary>
        public static readonly DependencyProperty ScalingTypeProperty =
                DependencyProperty.Register("ScalingType", typeof(KineticScalingType), typeof(PlateCanvas),
                new PropertyMetadata(KineticScalingType.Plate, OnScalingTypePropertyChanged));

        /// <summary>
        /// Default is six decimal places; the callback skips the redraw when the new value equals
        /// the old.
        /// </summary>
        public static readonly DependencyProperty NumberFormattingProperty =
                DependencyProperty.Register("NumberFormatting", typeof(MatrixNumericalFormatting), typeof(PlateCanvas),
                new PropertyMetadata(new MatrixNumericalFormatting { Precision = 6, Type = MatrixNumericalFormattingType.DecimalPlaces }, OnNumberFormattingPropertyChanged));

        /// <summary>
        /// Both events use direct routing, so only handlers on this control receive them; both
        /// carry the location type and well index from ResolveMousePosition.
        /// </summary>
        public static readonly RoutedEvent MouseOverCanvasEvent = EventManager.RegisterRoutedEvent("MouseOverCanvas", RoutingStrategy.Direct, typeof(MouseOverCanvasEventHandler), typeof(PlateCanvas));
        public static readonly RoutedEvent MouseLeftButtonClickEvent = EventManager.RegisterRoutedEvent("MouseLeftButtonClick", RoutingStrategy.Direct, typeof(MouseOverCanvasEventHandler), typeof(PlateCanvas));
        #endregion

        static PlateCanvas()
        {
            // Points the control at its default style, which has to supply a Canvas named
            // RootCanvas.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlateCanvas), new FrameworkPropertyMetadata(typeof(PlateCanvas)));
        }

        /// <summary>
        /// Cell (indicator) size and inner drawing area in pixels; the defaults of 100 and 80 leave
        /// a 10 pixel margin on each side, and ResolveMatrix returns to them whenever the selection
        /// is not a 3D matrix.
        /// </summary>
        private int canvasWidth = 80, indicatorWidth = 100;
        private int canvasHeight = 80, indicatorHeight = 100;
        /// <summary>
        /// Multiplied by a 3D matrix's PositionHeight to size cell height; containerWidthFactor
        /// plays the same role for PositionWidth.
        /// </summary>
        private double cellContentFontSize = 23.5;
        private int containerWidthFactor = 24;
        /// <summary>
        /// Debouncers: matrix changes redraw contents 100 ms after the last restart, and hover
        /// handling runs 300 ms after the last pointer move or tip change.
        /// </summary>
        private readonly DelayOperationEngine matrixChangeEngine = new DelayOperationEngine(100);
        private readonly DelayOperationEngine mouseMovedEngine = new DelayOperationEngine(300);
        /// <summary>
        /// Ticks every FlashFrequency milliseconds; flashOpacity ramps between about 0 and 1, with
        /// animationDirection flipping at each end.
        /// </summary>
        private readonly DispatcherTimer flashTimer = new DispatcherTimer();
        private bool animationDirection = true;
        private double flashOpacity;
        /// <summary>
        /// Per-well state keyed by well index. activeWells is set when content drawing finds data
        /// and unclippedValuesDictionary from the layout position's IsUsed; a well's fill and
        /// caption show only when both are true. flaggedWells and isFlashing keep requested states
        /// so they survive redraws.
        /// </summary>
        private readonly Dictionary<int, Brush> unusedHeatmapDictionary = new Dictionary<int, Brush>();
        private readonly Dictionary<int, bool> activeWells = new Dictionary<int, bool>();
        private readonly Dictionary<int, bool> unclippedValuesDictionary = new Dictionary<int, bool>();
        private readonly Dictionary<int, bool> flaggedWells = new Dictionary<int, bool>();
        private readonly Dictionary<int, bool> isFlashing = new Dictionary<int, bool>();
        /// <summary>
        /// One flag shape per well index; cleared together with the canvas children so flags are
        /// recreated after each reset.
        /// </summary>
        private readonly Dictionary<int, Shape> flagCache = new Dictionary<int, Shape>();

        /// <summary>
        /// Hover tip, assembled once in the constructor.
        /// </summary>
        private readonly Popup canvasPopup = new Popup();
        private readonly TextBlock popupTextBlock = new TextBlock();
        private readonly Border popupBorder = new Border();

        private Canvas RootCanvas;
        private bool MouseHasEntered;
        /// <summary>
        /// Index of the cell last reported by the hover handler; set to -1 when the pointer leaves,
        /// so re-entering on the same cell shows it again.
        /// </summary>
        private int lastShownCell;

        public PlateCanvas()
        {
            this.matrixChangeEngine.Elapsed += this.matrixChangeEngine_Elapsed;
            this.mouseMovedEngine.Elapsed += this.mouseMovedEngine_Elapsed;

            // The timer starts at once and again on every Loaded, and is stopped while the control
            // is unloaded.
            this.flashTimer.Interval = TimeSpan.FromMilliseconds(FlashFrequency);
            this.flashTimer.Tick += new EventHandler(this.OnFlashAnimationTick);
            this.flashTimer.Start();
            this.Loaded += (s, e) => this.flashTimer.Start();
            this.Unloaded += (s, e) => this.flashTimer.Stop();

            // The popup is positioned relative to this control in mouseMovedEngine_Elapsed; it and
            // its content ignore hit testing so the pointer keeps reaching the canvas underneath.
            this.canvasPopup.StaysOpen = true;
            this.canvasPopup.AllowsTransparency = true;
            this.canvasPopup.PlacementTarget = this;
            this.canvasPopup.IsHitTestVisible = false;
            this.canvasPopup.Placement = PlacementMode.Relative;

            this.popupBorder.IsHitTestVisible = false;
            this.popupTextBlock.IsHitTestVisible = false;
            this.popupBorder.BorderThickness = new Thickness(0);
            this.popupBorder.Background = Brushes.AliceBlue;
            this.popupTextBlock.Margin = new Thickness(2);
            this.popupBorder.Child = this.popupTextBlock;
            this.canvasPopup.Child = this.popupBorder;
        }

        #region Dependency Property Wrappers

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;
            @this.Redraw(redrawHeaders: true, redrawContents: true);
        }

        public LayoutDetails.Layout Layout
        {
            get { return (LayoutDetails.Layout)this.GetValue(LayoutProperty); }
            set { this.SetValue(LayoutProperty, value); }
        }

        public SupportedMeasurements Measurements
        {
            get { return (SupportedMeasurements)this.GetValue(MeasurementsProperty); }
            set { this.SetValue(MeasurementsProperty, value); }
        }

        /// <summary>
        /// Cell size depends on the selected matrix, so ResolveMatrix runs before the redraw that
        /// uses the new sizes; the index and scaling callbacks follow the same order.
        /// </summary>
        private static void OnContainersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;
            @this.ResolveMatrix();

            @this.Redraw(redrawHeaders: true, redrawContents: true);
        }

        public Containers<double> Containers
        {
            get { return (Containers<double>)this.GetValue(ContainersProperty); }
            set { this.SetValue(ContainersProperty, value); }
        }

        private static void OnShowHeadersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;

            @this.Redraw(redrawHeaders: true, redrawContents: true);
        }

        public bool ShowHeaders
        {
            get { return (bool)this.GetValue(ShowHeadersProperty); }
            set { this.SetValue(ShowHeadersProperty, value); }
        }

        public Brush GridBrush
        {
            get { return (Brush)this.GetValue(GridBrushProperty); }
            set { this.SetValue(GridBrushProperty, value); }
        }

        private static void OnContainerIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;
            @this.ResolveMatrix();

            @this.Redraw(redrawHeaders: true, redrawContents: true);
        }

        public int ContainerIndex
        {
            get { return (int)this.GetValue(ContainerIndexProperty); }
            set { this.SetValue(ContainerIndexProperty, value); }
        }

        private static void OnMatrixIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;
            @this.ResolveMatrix();

            @this.Redraw(redrawHeaders: true, redrawContents: true);
        }

        public int MatrixIndex
        {
            get { return (int)this.GetValue(MatrixIndexProperty); }
            set { this.SetValue(MatrixIndexProperty, value); }
        }

        /// <summary>
        /// Compares ordinally with the text already shown and, only on a change, restarts the hover
        /// debounce so the popup refreshes 300 ms later.
        /// </summary>
        private static void OnCanvasTipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;

            string text = e.NewValue as string;

            if (0 != StringComparer.Ordinal.Compare(text, @this.popupTextBlock.Text))
            {
                @this.popupTextBlock.Text = text;
                @this.mouseMovedEngine.Restart(null);
            }
        }

        public string CanvasTip
        {
            get { return (string)this.GetValue(CanvasTipProperty); }
            set { this.SetValue(CanvasTipProperty, value); }
        }

        /// <summary>
        /// Only a changed shape redraws here; RedrawIntl itself assigns PosShape, so a change of
        /// cell type can re-enter Redraw through this callback.
        /// </summary>
        private static void OnPosShapePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                PlateCanvas @this = (PlateCanvas)d;
                @this.Redraw(redrawHeaders: true, redrawContents: false);
            }
        }

        public PlateControlPosShape PosShape
        {
            get { return (PlateControlPosShape)this.GetValue(PosShapeProperty); }
            set { this.SetValue(PosShapeProperty, value); }
        }

        public bool IsInHeatmapMode
        {
            get { return (bool)this.GetValue(IsInHeatmapModeProperty); }
            set { this.SetValue(IsInHeatmapModeProperty, value); }
        }

        private static void OnHeatmapLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;

            @this.Redraw(redrawHeaders: true, redrawContents: true);
        }

        public Dictionary<int, Brush> LayoutHeatmap
        {
            get { return (Dictionary<int, Brush>)this.GetValue(LayoutHeatmapProperty); }
            set { this.SetValue(LayoutHeatmapProperty, value); }
        }

        public bool ZoomAllowed
        {
            get { return (bool)this.GetValue(ZoomAllowedProperty); }
            set { this.SetValue(ZoomAllowedProperty, value); }
        }

        private static void OnScalingTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlateCanvas @this = (PlateCanvas)d;
            @this.ResolveMatrix();

            @this.Redraw(redrawHeaders: true, redrawContents: true);
        }

        public KineticScalingType ScalingType
        {
            get { return (KineticScalingType)this.GetValue(ScalingTypeProperty); }
            set { this.SetValue(ScalingTypeProperty, value); }
        }

        private static void OnNumberFormattingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue.Equals(e.NewValue))
            {
                return;
            }

            PlateCanvas @this = (PlateCanvas)d;
            @this.Redraw(redrawHeaders: false, redrawContents: true);
        }

        public MatrixNumericalFormatting NumberFormatting
        {
            get { return (MatrixNumericalFormatting)this.GetValue(NumberFormattingProperty); }
            set { this.SetValue(NumberFormattingProperty, value); }
        }

        public event MouseOverCanvasEventHandler MouseOverCanvas
        {
            add { this.AddHandler(MouseOverCanvasEvent, value); }
            remove { this.RemoveHandler(MouseOverCanvasEvent, value); }
        }

        public event MouseOverCanvasEventHandler MouseLeftButtonClick
        {
            add { this.AddHandler(MouseLeftButtonClickEvent, value); }
            remove { this.RemoveHandler(MouseLeftButtonClickEvent, value); }
        }

        #endregion

        /// <summary>
        /// Matrix chosen by ResolveMatrix for cell sizing; RedrawIntl indexes Containers directly
        /// rather than reading this field.
        /// </summary>
        private IMatrix<double> matrix = null;

        /// <summary>
        /// Marshals the content redraw onto the control's dispatcher and waits for it to finish.
        /// </summary>
        private void matrixChangeEngine_Elapsed(object sender)
        {
            this.Dispatcher.Invoke(() => this.Redraw(redrawHeaders: false, redrawContents: true));
        }

        private void ResolveMatrix()
        {
            // A missing Containers or an out-of-range index leaves matrix null, which falls
            // through to the default sizes.
            this.matrix = this.Containers?.ElementAtOrDefault(this.ContainerIndex)?.ElementAtOrDefault(this.MatrixIndex);

            if (null != this.matrix)
            {
                Matrix3D<double> m3d = this.matrix as Matrix3D<double>;

                if (null != m3d)
                {
                    // Example: PositionHeight 3 gives (int)(30 + 3 × 23.5) = 100 and canvasHeight
                    // 70; PositionWidth 3 gives 30 + 3 × 24 = 102 and canvasWidth 72.
                    this.indicatorHeight = (int)(DefaultCellContentFontSize + (m3d.PositionHeight * this.cellContentFontSize));
                    this.indicatorWidth = DefaultCellContentFontSize + (m3d.PositionWidth * this.containerWidthFactor);
                    this.canvasHeight = this.indicatorHeight - DefaultCellContentFontSize;
                    this.canvasWidth = this.indicatorWidth - DefaultCellContentFontSize;

                    return;
                }
            }

            // A non-3D or missing matrix gets fixed 100 pixel cells with an 80 pixel drawing area.
            this.indicatorHeight = this.indicatorWidth = 100;
            this.canvasHeight = this.canvasWidth = 80;
        }

        /// <summary>
        /// Each tick moves opacity by 0.1 in the current direction; starting at 0 it reaches about
        /// 1 after ten ticks (roughly 600 ms), flips and falls back. All flashing wells share this
        /// one value, so they pulse in step.
        /// </summary>
        private void OnFlashAnimationTick(object sender, EventArgs e)
        {
            double offset = this.animationDirection ? AbsoluteAnimationStep : -AbsoluteAnimationStep;
            this.flashOpacity += offset;

            if (this.flashOpacity > 0.99 || this.flashOpacity < 0.01)
            {
                this.animationDirection = !this.animationDirection;
            }

            // Looks up each flashing well's LAYOUT shape by name on every tick; wells with no such
            // shape are skipped.
            foreach (Shape shape in this.isFlashing.Where(c => c.Value).Select(c => this.FindShapeInRootCanvas<Shape>($"{ShapeTypeCellLayout}_{c.Key}")))
            {
                if (null != shape)
                {
                    shape.Opacity = this.flashOpacity;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // RootCanvas stays null if the template lacks it, and then the drawing and mouse paths
            // return early.
            this.RootCanvas = this.GetTemplateChild("RootCanvas") as Canvas;

            if (null != this.RootCanvas)
            {
                this.RootCanvas.Background = Brushes.LightGray;
                // ScaleToCanvas and the wheel zoom both read and modify this transform; as a
                // LayoutTransform its scale also changes the size the canvas takes in layout.
                this.RootCanvas.LayoutTransform = new ScaleTransform();
                this.RootCanvas.MouseWheel += this.OnCanvasMouseWheel;
                this.RootCanvas.MouseMove += this.OnCanvasMouseMove;
                this.RootCanvas.MouseEnter += this.OnCanvasMouseEnter;
                this.RootCanvas.MouseLeave += this.OnCanvasMouseLeave;
                this.RootCanvas.MouseLeftButtonDown += this.OnCanvasMLBDown;
                this.RootCanvas.MouseLeftButtonUp += this.OnCanvasMLBUp;
            }

            // The first real draw happens here, since property changes before the template is
            // applied find no RootCanvas.
            this.Redraw(redrawHeaders: true, redrawContents: true);
            this.ScaleToCanvas();
        }

        /// <summary>
        /// Set on press and consumed on release; wheel, enter, leave and hover updates clear it, so
        /// a click is reported only for a press and release with none of those in between.
        /// </summary>
        private bool mouseLeftButtonDown = false;

        private void OnCanvasMLBDown(object sender, MouseButtonEventArgs e)
        {
            this.mouseLeftButtonDown = true;
        }

        private void OnCanvasMLBUp(object sender, MouseButtonEventArgs e)
        {
            if (this.mouseLeftButtonDown)
            {
                this.mouseLeftButtonDown = false;
                // Despite the method name, this raises MouseLeftButtonClick for the release point.
                this.RaiseMouseOverCanvasEvent(e.GetPosition(this.RootCanvas));
            }
        }

        private void RaiseMouseOverCanvasEvent(Point position)
        {
            this.ResolveMousePosition(position, out LocationType lt, out int cellIndex);
            MouseOverCanvasEventArgs args = new MouseOverCanvasEventArgs(lt, cellIndex) { RoutedEvent = MouseLeftButtonClickEvent };
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Records the request even when no shape exists yet; the tick handler applies it once a
        /// LAYOUT shape with that index is on the canvas. Stopping resets opacity to 1 so the well
        /// is not left half-faded.
        /// </summary>
        public void SetPositionIsFlashing(int zPosition, bool isFlashing)
        {
            this.isFlashing[zPosition] = isFlashing;

            if (!isFlashing)
            {
                ResetStoryboardingShapeOpacity(zPosition);
            }
        }

        private void ResetStoryboardingShapeOpacity(int index)
        {
            if (null == this.RootCanvas)
            {
                return;
            }

            Shape shape = this.FindShapeInRootCanvas<Shape>($"{ShapeTypeCellLayout}_{index}");

            if (null != shape)
            {
                shape.Opacity = 1;
            }
        }

        public void SetPositionIsFlagged(int zPosition, bool isFlagged)
        {
            // Stored first so RedrawIntl reapplies the state after later redraws, even when
            // nothing can be drawn now.
            this.flaggedWells[zPosition] = isFlagged;

            // No drawing needed if we don't have a canvas or a layout.
            if (null == this.RootCanvas || null == this.Layout)
            {
                return;
            }

            this.ResetFlagVisibility(zPosition);
        }

        /// <summary>
        /// Flags are made lazily: an X from corner to corner of the whole cell, 8 pixels wide,
        /// placed by turning the well index back into canvas coordinates. Example: index 14 on a
        /// 12-wide layout with headers gives column 1 + 2 = 3 and row 1 + 1 = 2, so left 300 and
        /// top 200 with 100 pixel cells. Reused flags are only raised to z-index 1; their size and
        /// position are not recomputed.
        /// </summary>
        private Shape GetOrCreateFlag(int index)
        {
            string name = this.GetShapeName(ShapeTypeCellFlag, index);

            Shape flag;
            if (!this.flagCache.ContainsKey(index))
            {
                string geometry = $"M0,0 L{this.indicatorWidth},{this.indicatorHeight} M0,{this.indicatorHeight} L{this.indicatorWidth},0";
                flag = this.CreatePath(Geometry.Parse(geometry), name);
                flag.Stroke = FlagBrush;
                flag.StrokeThickness = 8;

                flag.Width = this.indicatorWidth;
                flag.Height = this.indicatorHeight;

                int qheaders = this.ShowHeaders ? 1 : 0;
                int j = qheaders + (index % this.Layout.Width);
                int i = qheaders + (index / this.Layout.Width);
                Canvas.SetLeft(flag, j * this.indicatorWidth);
                Canvas.SetTop(flag, i * this.indicatorHeight);
                this.RootCanvas.Children.Add(flag);

                this.flagCache.Add(index, flag);
            }
            else
            {
                flag = this.flagCache[index];
                Panel.SetZIndex(flag, 1);
            }

            return flag;
        }

        /// <summary>
        /// Removes every drawn child and forgets cached flags, so the next GetOrCreateFlag builds
        /// new ones on the fresh canvas.
        /// </summary>
        public void ResetCanvas()
        {
            this.RootCanvas?.Children?.Clear();
            this.flagCache.Clear();
        }

        /// <summary>
        /// Hover handling, run once the pointer has been still for 300 ms or the tip changed. It
        /// skips a repeated report for the same well, otherwise raises MouseOverCanvas so handlers
        /// can update CanvasTip, then closes and reopens the popup 20 pixels below the pointer.
        /// </summary>
        private void mouseMovedEngine_Elapsed(object sender)
        {
            DispatcherOperation op = this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Point p = Mouse.GetPosition(this.RootCanvas);
                this.mouseLeftButtonDown = false;
                this.ResolveMousePosition(p, out LocationType lt, out int cellIndex);

                // Header and off-plate locations are reported every time; only a repeated well
                // index is suppressed.
                if (lt == LocationType.Position)
                {
                    if (cellIndex == this.lastShownCell)
                    {
                        return;
                    }
                }

                MouseOverCanvasEventArgs args = new MouseOverCanvasEventArgs(lt, cellIndex) { RoutedEvent = MouseOverCanvasEvent };
                this.RaiseEvent(args);

                // Closing first lets UpdatePopupVisibility reopen the popup at the new offsets.
                this.canvasPopup.IsOpen = false;
                // Popup offsets are relative to this control (PlacementMode.Relative), not to the
                // canvas, so the pointer position is measured again here.
                p = Mouse.GetPosition(this);

                this.canvasPopup.HorizontalOffset = p.X + 0;
                this.canvasPopup.VerticalOffset = p.Y + 20;

                this.lastShownCell = cellIndex;

                this.UpdatePopupVisibility();
            }));
        }

        /// <summary>
        /// The popup is closed through the dispatcher; with MouseHasEntered false,
        /// UpdatePopupVisibility closes it.
        /// </summary>
        private void OnCanvasMouseLeave(object sender, MouseEventArgs e)
        {
            this.mouseLeftButtonDown = false;
            this.MouseHasEntered = false;
            this.lastShownCell = -1;

            DispatcherOperation op = this.Dispatcher.BeginInvoke(new Action(this.UpdatePopupVisibility));
        }

        private void OnCanvasMouseEnter(object sender, MouseEventArgs e)
        {
            this.mouseLeftButtonDown = false;
            this.MouseHasEntered = true;
            this.mouseMovedEngine.Restart(null);
        }

        private void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            this.mouseMovedEngine.Restart(null);
        }

        private void UpdatePopupVisibility()
        {
            this.canvasPopup.IsOpen = !string.IsNullOrEmpty(this.CanvasTip) && this.MouseHasEntered;
        }

        /// <summary>
        /// Maps a canvas point to header, well or off-plate. Points at or left of the header width
        /// are RowHeader (the corner included), points above the header height are ColHeader, and
        /// without a layout the result is NotOnPlate with index -1. Example with headers, 100 pixel
        /// cells and a 12×8 layout: (350, 250) gives row floor(150/100) = 1, column floor(250/100)
        /// = 2, index 1 × 12 + 2 = 14.
        /// </summary>
        private void ResolveMousePosition(Point position, out LocationType locationType, out int index)
        {
            locationType = LocationType.NotOnPlate;
            index = -1;

            if (null == this.Layout)
            {
                return;
            }

            int hOffset = (this.ShowHeaders) ? this.indicatorWidth : 0;
            int vOffset = (this.ShowHeaders) ? this.indicatorHeight : 0;

            if (position.X > hOffset)
            {
                if (position.Y > vOffset)
                {
                    locationType = LocationType.Position;

                    // Row and column are clamped to the last one, so a point past the grid still
                    // maps to an index inside the layout.
                    int row = Math.Min((int)Math.Floor((position.Y - vOffset) / this.indicatorHeight), this.Layout.Height - 1);
                    int column = Math.Min((int)Math.Floor((position.X - hOffset) / this.indicatorWidth), this.Layout.Width - 1);
                    index = (row * this.Layout.Width) + column;
                }
                else
                {
                    locationType = LocationType.ColHeader;
                }
            }
            else
            {
                locationType = LocationType.RowHeader;
            }
        }

        /// <summary>
        /// Each of these layout hooks refits the canvas to its parent until the user has zoomed
        /// with the wheel; after that the user's scale is kept.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (!this.userChangedScaling)
            {
                this.ScaleToCanvas();
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (!this.userChangedScaling)
            {
                this.ScaleToCanvas();
            }

            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (!this.userChangedScaling)
            {
                this.ScaleToCanvas();
            }

            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Uniform fit: the parent's actual size minus a 4 pixel buffer, divided by the canvas's
        /// own size, taking the smaller ratio. Example: parent 600×400 and canvas 1300×900 give
        /// 596/1300 ≈ 0.458 and 396/900 = 0.44, so both scales become 0.44.
        /// </summary>
        private void ScaleToCanvas()
        {
            // We need a valid layoutTransform.
            ScaleTransform transform = this.RootCanvas?.LayoutTransform as ScaleTransform;

            // Skipped before the template is applied or while this control has no size; beyond
            // this point RootCanvas.Parent has to be a FrameworkElement.
            if (null == transform || (this.ActualWidth.IsEffectivelyZero() || this.ActualHeight.IsEffectivelyZero()))
            {
                return;
            }

            const double buffer = 4;
            double availableWidth = ((FrameworkElement)this.RootCanvas.Parent).ActualWidth - buffer;
            double availableHeight = ((FrameworkElement)this.RootCanvas.Parent).ActualHeight - buffer;
            double scaleX = availableWidth / this.RootCanvas.Width;
            double scaleY = availableHeight / this.RootCanvas.Height;

            transform.ScaleX = transform.ScaleY = Math.Min(scaleX, scaleY);
        }

        /// <summary>
        /// Set by the first wheel zoom; while true, layout passes stop refitting the canvas.
        /// </summary>
        private bool userChangedScaling = false;
        /// <summary>
        /// Zoom limits and step per wheel event, then the flash timer interval in milliseconds and
        /// the opacity change per tick.
        /// </summary>
        private const double MinScale = 0.25;
        private const double MaxScale = 4;
        private const double ScaleStep = 0.0625;
        private const int FlashFrequency = 60;
        private const double AbsoluteAnimationStep = 0.1;

        /// <summary>
        /// The scale grows or shrinks by 0.0625 per wheel event around the pointer position and is
        /// clamped to 0.25 through 4; for example 0.25 scrolled down stays 0.25. Marking the event
        /// handled stops it routing further up the tree.
        /// </summary>
        private void OnCanvasMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Cancel MLB flag.  The mouse might have moved down before it moved up.
            this.mouseLeftButtonDown = false;

            ScaleTransform transform = this.RootCanvas?.LayoutTransform as ScaleTransform;

            if (null == transform)
            {
                return;
            }

            if (!this.ZoomAllowed)
            {
                return;
            }

            Point mouseCenter = Mouse.GetPosition(this.RootCanvas);
            transform.CenterX = mouseCenter.X;
            transform.CenterY = mouseCenter.Y;

            double newScale = transform.ScaleX;
            newScale += (e.Delta > 0) ? ScaleStep : -ScaleStep;

            if (newScale > MaxScale)
            {
                newScale = MaxScale;
            }

            if (newScale < MinScale)
            {
                newScale = MinScale;
            }

            transform.ScaleX = transform.ScaleY = newScale;
            this.userChangedScaling = true;
            e.Handled = true;
        }

        #region Drawing Methodologies
        /// <summary>
        /// Full rebuild: does nothing until Layout and RootCanvas both exist, then clears the
        /// canvas, sizes it in whole cells (plus one header row and column when shown), lays the
        /// background and grid lines, the headers, and finally every well. RedrawIntl gets true for
        /// both parts whatever the arguments. The lock is reentrant for the same thread, so a
        /// nested Redraw from the PosShape callback runs inside it.
        /// </summary>
        private void Redraw(bool redrawHeaders, bool redrawContents)
        {
            if (null == this.Layout || null == this.RootCanvas)
            {
                return;
            }

            lock (this)
            {
                int qheaders = this.ShowHeaders ? 1 : 0;
                int w = this.Layout.Width + qheaders;
                int h = this.Layout.Height + qheaders;

                this.ResetCanvas();
                // Example: a 12×8 layout with headers and 100 pixel cells gives a 1300×900 canvas.
                this.RootCanvas.Width = w * this.indicatorWidth;
                this.RootCanvas.Height = h * this.indicatorHeight;
                this.layRedrawBackground(w, h, this.ShowHeaders);
                if (this.ShowHeaders)
                {
                    this.layRedrawHeaders(w, h);
                }
                this.RedrawIntl(redrawHeaders: true, redrawContents: true);
            }
        }

        /// <summary>
        /// Draws each well: with headers requested, its layout fill and IsUsed state; with contents
        /// requested, a fresh content shape for the matrix's cell type; then in every case its
        /// fill, caption visibility and flag state. Returns early without a canvas, without a
        /// layout for headers or without containers for contents.
        /// </summary>
        private void RedrawIntl(bool redrawHeaders, bool redrawContents)
        {
            if (null == this.RootCanvas ||
              (redrawHeaders && null == this.Layout) ||
              (redrawContents && null == this.Containers))
            {
                return;
            }

            int headerOffset = (this.ShowHeaders) ? 1 : 0;

            // With plex containers every data container maps to the layout's first container;
            // otherwise to the one at the same index.
            int containerIndex = this.Measurements.UsePlexContainers ? 0 : this.ContainerIndex;
            Container corrContainer = this.Layout.GetCorrespondingContainer(containerIndex);
            // Containers is indexed directly, so ContainerIndex and MatrixIndex have to be in
            // range here.
            IMatrix<double> matrix = this.Containers[this.ContainerIndex][this.MatrixIndex];
            CellContentType cellType = MatrixHelpers.RecognizeCellType(this.Measurements.Matrices[this.MatrixIndex]);
            // Assigning PosShape can trigger OnPosShapePropertyChanged and a nested Redraw when
            // the shape changes.
            this.PosShape = ConvertCellContentTypeToPosShape(cellType);

            double absoluteMax = 0, absoluteMin = 0;

            // Matrix-wide extremes scale kinetic and XYZ content; endpoint text needs none and
            // instead gets one font size shared by all wells.
            if (redrawContents && CellContentType.Endpoint != cellType)
            {
                MatrixHelpers.ResolveMatrixExtremes(matrix, out absoluteMin, out absoluteMax, false);
            }

            if (CellContentType.Endpoint == cellType)
            {
                this.CalculateFontSizeForNA(matrix as Matrix1D<double>);
            }

            // i and j are canvas row and column, offset by one when headers take row 0 and column
            // 0; ndx converts them back to the layout's zero-based index.
            for (int i = headerOffset; i < this.Layout.Height + headerOffset; i++)
            {
                for (int j = headerOffset; j < this.Layout.Width + headerOffset; j++)
                {
                    int ndx = this.ResolveZIndexByCanvasCoordinates(i, j);

                    if (redrawHeaders)
                    {
                        string wellColor = this.Layout.GetSampleColor(corrContainer.Positions[ndx]);

                        // Kept per index for layRedrawCellStroke, which hides wells whose position
                        // is not used.
                        this.unclippedValuesDictionary[ndx] = corrContainer.Positions[ndx].IsUsed;

                        this.layRedrawCellBrush(i, j, wellColor);
                    }

                    if (redrawContents)
                    {
                        // Removes the well's previous content shape before drawing its
                        // replacement.
                        this.RemoveDrawnCanvasChild(this.GetShapeName(ShapeTypeCellContent, i, j));

                        switch (cellType)
                        {
                            case CellContentType.Endpoint:
                                // Endpoint text uses the shared fontSizeForText computed just
                                // before the loop.
                                this.layRedrawCellContentNA(i, j, (matrix as Matrix1D<double>)?.ElementAtOrDefault(ndx));
                                break;
                            // Kinetic data may be 1D or 2D; any other matrix type draws nothing
                            // and leaves the well's active state as it was.
                            case CellContentType.Kinetic:
                                Matrix1D<double> kin1D = matrix as Matrix1D<double>;

                                if (null != kin1D)
                                {
                                    this.layRedrawCellContentKinetic(i, j, kin1D.ElementAtOrDefault(ndx), absoluteMin, absoluteMax);
                                }
                                else
                                {
                                    Matrix2D<double> kin2D = matrix as Matrix2D<double>;

                                    if (null != kin2D)
                                    {
                                        this.layRedrawCellContentKinetic(i, j, kin2D.ElementAtOrDefault(ndx), absoluteMin, absoluteMax);
                                    }
                                }

                                break;
                            case CellContentType.XYZ:
                                Matrix3D<double> m3d = matrix as Matrix3D<double>;

                                if (null != m3d)
                                {
                                    // PositionWidth is passed as the caption count for the XYZ
                                    // cell view.
                                    this.layRedrawCellContentXYZ(i, j, m3d.ElementAtOrDefault(ndx), m3d.PositionWidth, absoluteMin, absoluteMax);
                                }

                                break;
                        }
                    }

                    // Runs after content for every well, because fill and caption visibility
                    // depend on the activeWells entries the content methods just set.
                    this.layRedrawCellStroke(i, j);
                    // Recreates the well's flag after the canvas reset and applies its stored
                    // flagged state.
                    this.ResetFlagVisibility(ndx);
                }
            }
        }

        private PlateControlPosShape ConvertCellContentTypeToPosShape(CellContentType type)
        {
            switch (type)
            {
                case CellContentType.Endpoint:
                    return PlateControlPosShape.Circle;
                default:
                    return PlateControlPosShape.Square;
            }
        }

        /// <summary>
        /// Font size shared by all endpoint captions.
        /// </summary>
        private double fontSizeForText;

        /// <summary>
        /// Measures each well's formatted value at 30 points, keeps the widest text, then shrinks
        /// by 5% steps until that text fits the cell width. The size is multiplied by 0.95 after
        /// each measurement, so the stored value is one step below the first size that fitted: text
        /// that already fits at 30 stores 28.5. An empty matrix leaves the widest text empty, which
        /// fits at once.
        /// </summary>
        private void CalculateFontSizeForNA(Matrix1D<double> matrix)
        {
            IEnumerable<string> cellContents = matrix.Select(c => this.CalculateValueToDisplay(c));
            double remainingWidth;
            double widestWidth = 0;
            string widest = string.Empty;

            double fontSize = DefaultCellContentFontSize;
            Typeface typeface = this.ResolveTypeface(DefaultFontName);

            foreach (string content in cellContents)
            {
                FormattedText formattedText = this.ResolveFormattedText(content, typeface, fontSize);

                if (widestWidth < formattedText.Width)
                {
                    widestWidth = formattedText.Width;
                    widest = content;
                }
            }

            // Determine font size.
            do
            {
                FormattedText formattedText = this.ResolveFormattedText(widest, typeface, fontSize);

                // Half the spare width; zero or negative means the text touches or overflows the
                // cell edges.
                remainingWidth = (this.indicatorWidth - formattedText.Width) / 2;

                fontSize *= 0.95;
            } while (remainingWidth <= 0);

            this.fontSizeForText = fontSize;
        }

        /// <summary>
        /// A position without points shows as empty text; otherwise only its first value is
        /// formatted, in the current culture.
        /// </summary>
        private string CalculateValueToDisplay(Position1D<double> position)
        {
            if (position.Count <= 0)
            {
                return string.Empty;
            }

            return DoubleFormatting.Format(position[0].Value, this.NumberFormatting, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Called for each well during a redraw, so each index gets a flag shape, shown only when
        /// its flaggedWells entry is true.
        /// </summary>
        private void ResetFlagVisibility(int index)
        {
            bool shouldAdd = this.flaggedWells.ContainsKey(index) ? this.flaggedWells[index] : false;

            this.GetOrCreateFlag(index).Visibility = shouldAdd ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Removes each child whose name begins with the given text; ToList takes a snapshot so
        /// removing does not disturb the enumeration.
        /// </summary>
        private void RemoveDrawnCanvasChild(string name)
        {
            foreach (FrameworkElement childElement in this.RootCanvas.Children.OfType<FrameworkElement>().Where(c => c.Name.StartsWith(name)).ToList())
            {
                this.RootCanvas.Children.Remove(childElement);
            }
        }

        /// <summary>
        /// Returns the first child of type T whose name begins with the given text, or null when
        /// none matches or there is no canvas.
        /// </summary>
        private T FindShapeInRootCanvas<T>(string name) where T : FrameworkElement
        {
            return this.RootCanvas?.Children.OfType<T>().FirstOrDefault(c => c.Name.StartsWith(name));
        }

        private void layRedrawCellStroke(int i, int j)
        {
            // Also determine caption visibility, as this is the only method that runs after a redraw.
            int ndx = this.ResolveZIndexByCanvasCoordinates(i, j);

            // Visible only when content drawing found data for the well and its layout position is
            // used; a missing entry in either dictionary counts as false.
            bool isVisible = (this.activeWells.ContainsKey(ndx) && this.activeWells[ndx] && this.unclippedValuesDictionary.ContainsKey(ndx) && this.unclippedValuesDictionary[ndx]);

            Shape layoutCell = this.FindShapeInRootCanvas<Shape>(this.GetShapeName(ShapeTypeCellLayout, i, j));

            if (null != layoutCell)
            {
                // Visible wells take their heatmap or internal brush; the rest turn white.
                layoutCell.Fill = isVisible ? this.ResolveBackgroundByCoordinates(ndx) : UnusedBrush;
            }

            FrameworkElement caption = this.FindShapeInRootCanvas<FrameworkElement>(this.GetShapeName(ShapeTypeCellContent, i, j));

            if (null != caption)
            {
                caption.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Endpoint caption for one well: a missing position, no points or a null first value mark
        /// the well inactive and draw nothing; otherwise the value is drawn as text geometry
        /// centred in the cell.
        /// </summary>
        private void layRedrawCellContentNA(int yPosition, int xPosition, Position1D<double> ticket)
        {
            int ndx = ResolveZIndexByCanvasCoordinates(yPosition, xPosition);

            double? value = (ticket?.Count > 0) ? ticket[0]?.Value : null;

            if (!value.HasValue)
            {
                this.activeWells[ndx] = false;

                return;
            }

            // Shows "-" when the first point reports no value.
            string displayText = ticket[0].HasValue ? DoubleFormatting.Format(value.Value, this.NumberFormatting, CultureInfo.CurrentCulture) : "-";

            this.activeWells[ndx] = true;

            Geometry geometry = this.ResolveGeometry(displayText, yPosition, xPosition, null, this.fontSizeForText);
            Path cell = this.CreatePath(geometry, this.GetShapeName(ShapeTypeCellContent, yPosition, xPosition));
            int childNdx = this.RootCanvas.Children.Add(cell);
        }

        /// <summary>
        /// Kinetic curve from 2D position data: missing or empty data marks the well inactive,
        /// otherwise the position builds path markup scaled between min and max according to
        /// ScalingType.
        /// </summary>
        private void layRedrawCellContentKinetic(int yPosition, int xPosition, Position2D<double> ticket, double min, double max)
        {
            int ndx = ResolveZIndexByCanvasCoordinates(yPosition, xPosition);

            if (null == ticket || !ticket.HasPoints)
            {
                this.activeWells[ndx] = false;

                return;
            }

            this.activeWells[ndx] = true;
            string pathIn = ticket.GetPathData(min, max, this.ScalingType, false);

            this.layRedrawCellContentKinetic(yPosition, xPosition, pathIn);
        }

        /// <summary>
        /// Same steps as the 2D overload, for 1D position data.
        /// </summary>
        private void layRedrawCellContentKinetic(int yPosition, int xPosition, Position1D<double> ticket, double min, double max)
        {
            int ndx = ResolveZIndexByCanvasCoordinates(yPosition, xPosition);

            if (null == ticket || !ticket.HasPoints)
            {
                this.activeWells[ndx] = false;

                return;
            }

            this.activeWells[ndx] = true;

            string pathIn = ticket.GetPathData(min, max, this.ScalingType, false);
            this.layRedrawCellContentKinetic(yPosition, xPosition, pathIn);
        }

        /// <summary>
        /// The path is stretched over the drawing area and centred in the cell: with 100 pixel
        /// cells and an 80 pixel area, a well in canvas column 3 starts at 3 × 100 + 10 = 310.
        /// Clearing Fill leaves only the curve's stroke visible.
        /// </summary>
        private void layRedrawCellContentKinetic(int yPosition, int xPosition, string pathData)
        {
            Path cell = this.CreatePath(Geometry.Parse(pathData), this.GetShapeName(ShapeTypeCellContent, yPosition, xPosition));
            cell.Stretch = Stretch.Fill;
            cell.Width = this.canvasWidth;
            cell.Height = this.canvasHeight;

            cell.Fill = null;
            cell.StrokeLineJoin = PenLineJoin.Bevel;
            cell.StrokeThickness = 2;
            int childNdx = this.RootCanvas.Children.Add(cell);

            Canvas.SetLeft(cell, (xPosition * this.indicatorWidth) + ((this.indicatorWidth - cell.Width) * 0.5));
            Canvas.SetTop(cell, (yPosition * this.indicatorHeight) + ((this.indicatorHeight - cell.Height) * 0.5));
        }

        /// <summary>
        /// XYZ content for one well, handed to an XYZCellControl. The well is inactive when it has
        /// no first point, or when all its points are flagged or all lack a value.
        /// </summary>
        private void layRedrawCellContentXYZ(int yPosition, int xPosition, Position3D<double> ticket, int captionCount, double min, double max)
        {
            int ndx = ResolveZIndexByCanvasCoordinates(yPosition, xPosition);

            double? firstZ = ticket?.ElementAtOrDefault(0)?.Z;

            if (!firstZ.HasValue || ticket.All(c => c.IsFlagged) || ticket.All(c => !c.HasValue))
            {
                this.activeWells[ndx] = false;

                return;
            }

            this.activeWells[ndx] = true;
            // Only unflagged points with values feed the per-well range; the view still receives
            // the full ticket.
            Point3D<double>[] points = ticket.Where(c => !c.IsFlagged && c.HasValue).ToArray();

            // With any other scaling type the matrix-wide extremes passed in are kept.
            if (this.ScalingType == KineticScalingType.Position && points.Length > 0)
            {
                // Resolve local min max, will exclude flagged well content.
                min = points.Min(c => c.Z);
                max = points.Max(c => c.Z);
            }

            // Hand matrix & spatial info off to the view container...
            XYZCellControl view = new XYZCellControl()
            {
                DataContext = new XYZHeatmapCellViewModel(ticket, captionCount, min, max),
                Name = this.GetShapeName(ShapeTypeCellContent, yPosition, xPosition),
                RenderTransform = new TranslateTransform((this.indicatorWidth * xPosition) + 15, (this.indicatorHeight * yPosition) + 15)
            };
            // The view is placed by its RenderTransform, 15 pixels into the cell, rather than by
            // Canvas.SetLeft and SetTop.
            int childNdx = this.RootCanvas.Children.Add(view);
        }

        /// <summary>
        /// Canvas coordinates become the well index, so these names match the ones built from
        /// indexes in the flash tick and the flag code.
        /// </summary>
        private string GetShapeName(string type, int yPosition, int xPosition)
        {
            return this.GetShapeName(type, this.ResolveZIndexByCanvasCoordinates(yPosition, xPosition));
        }

        private string GetShapeName(string type, int zPosition)
        {
            return $"{type}_{zPosition}";
        }

        /// <summary>
        /// Column headers numbered 1 to w − 1 go along canvas row 0, row headers from
        /// PositionHelpers.GetRowStringRepresentation go down column 0, both in Segoe UI at half
        /// the smaller cell dimension. All glyph geometries are collected into one group drawn as a
        /// single path named HEADERS.
        /// </summary>
        private void layRedrawHeaders(int w, int h)
        {
            GeometryGroup headers = new GeometryGroup();
            double min = Math.Min(this.indicatorWidth, this.indicatorHeight) * 0.5;

            for (int i = 1; i < w; i++)
            {
                Geometry rectGeom = this.ResolveGeometry(i.ToString(CultureInfo.InvariantCulture), 0, i, HeaderFontName, min);
                headers.Children.Add(rectGeom);
            }

            for (int i = 1; i < h; i++)
            {
                string alpha = NormeRex.Data.PositionHelpers.GetRowStringRepresentation(i);
                Geometry rectGeom = this.ResolveGeometry(alpha.ToString(CultureInfo.InvariantCulture), i, 0, HeaderFontName, min);
                headers.Children.Add(rectGeom);
            }

            this.RootCanvas.Children.Add(this.CreatePath(headers, ShapeTypeHeaders));
        }

        /// <summary>
        /// Builds the text geometry at the origin, then translates it into canvas cell (i, j) with
        /// offsets that centre its bounds. Example: 100 pixel cells and bounds 40 wide starting at
        /// left 2 give hOffset (100 − 40 − 2) / 2 = 29.
        /// </summary>
        private Geometry ResolveGeometry(string text, int i, int j, string fontName = null, double fontSize = 24)
        {
            Typeface typeface = this.ResolveTypeface(fontName);
            FormattedText ft = this.ResolveFormattedText(text, typeface, fontSize);

            Geometry textGeometry = ft.BuildGeometry(new Point(0, 0));
            double hOffset = (indicatorWidth - textGeometry.Bounds.Width - textGeometry.Bounds.Left) / 2;
            double vOffset = (indicatorHeight - textGeometry.Bounds.Height - textGeometry.Bounds.Top) / 2;

            textGeometry.Transform = new TranslateTransform((this.indicatorWidth * j) + hOffset, (this.indicatorHeight * i) + vOffset);

            return textGeometry;
        }

        /// <summary>
        /// A null family falls back to Calibri; all text uses a light weight.
        /// </summary>
        private Typeface ResolveTypeface(string familyName = null)
        {
            familyName = familyName ?? DefaultFontName;
            return this.ResolveTypeface(new FontFamily(familyName));
        }

        private Typeface ResolveTypeface(FontFamily familyName)
        {
            return new Typeface(familyName, FontStyles.Normal, FontWeights.Light, FontStretches.Normal);
        }

        /// <summary>
        /// The white rectangle covers only the well area beside the headers; then 1 pixel vertical
        /// and horizontal lines at each interior cell boundary span the full canvas, headers
        /// included. Line names come from GetShapeName and so from converted well indexes.
        /// </summary>
        private void layRedrawBackground(int w, int h, bool showHeaders)
        {
            int headerOffset = showHeaders ? 1 : 0;
            Rectangle background = new Rectangle
            {
                Width = ((w - headerOffset) * this.indicatorWidth),
                Height = ((h - headerOffset) * this.indicatorHeight),
                StrokeThickness = 0,
                Fill = UnusedBrush,
                Name = this.GetShapeName(ShapeTypeGrid, 0)
            };
            Canvas.SetLeft(background, headerOffset * this.indicatorWidth);
            Canvas.SetTop(background, headerOffset * this.indicatorHeight);
            this.RootCanvas.Children.Add(background);

            for (int i = 1; i < w; i++)
            {
                int left = i * this.indicatorWidth;
                int bottom = h * this.indicatorHeight;
                this.RootCanvas.Children.Add(this.CreatePath(Geometry.Parse(string.Format("M{0},0 L{1},{2}", left, left, bottom)), this.GetShapeName(ShapeTypeGrid, (1), i)));
            }

            for (int i = 1; i < h; i++)
            {
                int top = i * this.indicatorHeight;
                int right = w * this.indicatorWidth;
                this.RootCanvas.Children.Add(this.CreatePath(Geometry.Parse(string.Format("M0,{0} L{1},{2}", top, right, top)), this.GetShapeName(ShapeTypeGrid, (i), 1)));
            }
        }

        /// <summary>
        /// Drawn paths use GridBrush for both stroke and fill, so text geometry appears solid; with
        /// hit testing off, mouse events land on the canvas itself.
        /// </summary>
        private Path CreatePath(Geometry geometry, string name)
        {
            return new Path
            {
                StrokeThickness = 1,
                Stroke = this.GridBrush,
                Fill = this.GridBrush,
                Data = geometry,
                IsHitTestVisible = false,
                Name = name
            };
        }

        /// <summary>
        /// In heatmap mode brushes come from LayoutHeatmap, otherwise from the internal dictionary;
        /// an index with no entry is white. LayoutHeatmap has to be set while heatmap mode is on.
        /// </summary>
        private Brush ResolveBackgroundByCoordinates(int index)
        {
            Dictionary<int, Brush> dictionaryToUse;

            if (this.IsInHeatmapMode)
            {
                dictionaryToUse = this.LayoutHeatmap;
            }
            else
            {
                dictionaryToUse = this.unusedHeatmapDictionary;
            }

            if (!dictionaryToUse.ContainsKey(index))
            {
                return UnusedBrush;
            }

            return dictionaryToUse[index];
        }

        /// <summary>
        /// Inverse of the flag placement: with headers, canvas (2, 3) on a 12-wide layout gives (1
        /// × 12) + 2 = 14. Without a layout the nullable product is null and -1 is returned.
        /// </summary>
        private int ResolveZIndexByCanvasCoordinates(int yPosition, int xPosition)
        {
            int qheaders = this.ShowHeaders ? 1 : 0;
            int yPos = yPosition - qheaders;
            int? zPos = (yPos * this.Layout?.Width) + (xPosition - qheaders);

            return zPos ?? -1;
        }
        #endregion

        /// <summary>
        /// Current culture, GridBrush and 1 pixel per DIP; the result serves both for measuring and
        /// for building geometry.
        /// </summary>
        private FormattedText ResolveFormattedText(string s, Typeface t, double f)
        {
            return new FormattedText(s, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, t, f, GridBrush, 1);
        }
    }
}
