/*
 * Adds an "Edit Chart Appearance" item to the context menu of a SpreadsheetGear WorkbookView and
 * opens the chart appearance editor window over the chart it targets. The item is shown only when
 * exactly one selected shape has a name from the list given to FillExistingCharts.
 * InitializeWorkbookEvents must run first; the context-menu handler then stores the chosen shape
 * in the item's Tag, and ShowCAEWindow and GetCurrentChartId read it from there. The editor's
 * results, errors and unsaved-change prompts are passed on through this class's events. Once the
 * view has loaded, left-button drags and the Delete key are blocked while shapes are selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Tools;
using NormeRex.PlugIns;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Windows.Controls;

namespace NormeRex.Desktop.ExcelChartEditor.Helpers
{
    public sealed class CAEWorkbookUIManager : ICAEWorkbookUIManager, IDisposable
    {
        /// <summary>
        /// Names of shapes that count as editable charts, compared by exact, case-sensitive string
        /// equality in DoesExist.
        /// </summary>
        private readonly List<string> _existingCharts = new List<string>();
        private readonly IDependencyContainer _container;
        /// <summary>
        /// Screen position of the workbook view's top-left corner, taken when the menu opened over
        /// a known chart and reset to (0,0) otherwise; it feeds both the editor's in-place position
        /// and its default size.
        /// </summary>
        private Point _offset;
        private VerticalScrollbarsPresenter _scrollbarsPresenter;
        private HorizontalScrollbarsPresenter horizontalScrollBarPresenter;
        private MenuItem _chartMenuItem;
        private WorkbookView _workbook;
        /// <summary>
        /// Chooses how a right-click that is not on a known chart is handled: the whole menu is
        /// suppressed, or only the chart item is collapsed.
        /// </summary>
        private bool _clearExistingContextMenuItems;

        public CAEWorkbookUIManager(IDependencyContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        private IDependencyContainer Container => _container;

        public event RoutedEventHandler ChartMenuItemClick;
        public event EventHandler<CAEResultEventArgs> CAEWindowClosed;
        public event EventHandler<string> ErrorOccurred;
        public event EventHandler<MessageBoxResultEventArgs> UnsavedChangesActionRequested;

        public void InitializeWorkbookEvents(WorkbookView workbook, bool clearExistingContextMenuItems)
        {
            // Unhooking first lets this method be called again without doubled handlers, and
            // removes the previous item from the previous workbook's menu. The workbook's
            // ContextMenu must already exist, since it is used without a null check.
            UnregisterWorkbookEvents();
            _workbook = workbook ?? throw new ArgumentNullException(nameof(workbook));
            _clearExistingContextMenuItems = clearExistingContextMenuItems;

            // A fresh menu item is made on every call, so any Tag stored on the old item is
            // dropped.
            _chartMenuItem = new MenuItem { Header = "Edit Chart Appearance" };
            if (clearExistingContextMenuItems)
            {
                _workbook.ContextMenu.Items.Clear();
            }
            int itemIndex = _workbook.ContextMenu.Items.Add(_chartMenuItem);
            RegisterWorkbookEvents();
        }

        /// <summary>
        /// Needs a chart chosen through the context menu beforehand, because CreateCAEWindow reads
        /// the shape's cells without a null check.
        /// </summary>
        public void ShowCAEWindow(ReportChart reportChart)
        {
            // Scrolls the sheet so the chart's top-left cell is the first visible row and column
            // before the editor is placed over it.
            LockWorkbookForNonPatchCustomization();
            using (WorkbookLocker workbookLocker = WorkbookLocker.Lock(_workbook))
            {
                IShape currentShape = (_chartMenuItem.Tag as IShape);
                MainWindow caeWindow = CreateCAEWindow(reportChart, currentShape);
                WindowSpaceAndPlaceModel currentPlacement = WindowSpaceAndPlaceModel.FromWindow(Window.GetWindow(_workbook));

                // creating window space and place handle to save/restore popup windows placement
                // after closing this window it will be automatically deleted
                WindowWithPopupHandle windowWithPopupHandle = Container.Resolve<WindowsSpaceAndPlaceSyncHelper>()
                    .CreateHandle(Window.GetWindow(_workbook), currentPlacement, caeWindow, MAAPopupWindowConstants.DefaultPopupWindowOffset);
                // The editor is shown modeless, so the workbook lock ends with this using block
                // while the editor stays open.
                caeWindow.Show();
                caeWindow.Closed += (sender, args) =>
                {
                    windowWithPopupHandle.Dispose();
                    // A chart type of None is reported to subscribers as AnalyticalTool.
                    OnCAEWindowClosed(new CAEResultEventArgs(caeWindow.Result, caeWindow.CustomizationText, caeWindow.Context.CustomizationParameters.ChartCustomization, (caeWindow.ChartType == CustomizableChartType.None ? CustomizableChartType.AnalyticalTool : caeWindow.ChartType)));
                };
            }
        }

        private MainWindow CreateCAEWindow(ReportChart reportChart, IShape currentShape)
        {
            Window owner = Window.GetWindow(_workbook);
            MainWindow caeWindow = new MainWindow(Container, reportChart)
            {
                Owner = owner
            };

            // register for error reporting
            caeWindow.Context.ErrorOccurred -= Context_ErrorOccurred; // eliminate duplicated subscription
            caeWindow.Context.ErrorOccurred += Context_ErrorOccurred;

            // EnsureHandle creates the owner's native handle if it has none yet, so the screen can
            // always be looked up.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(owner).EnsureHandle());
            // When the owner is maximized, the top-left corner of its screen is used instead of
            // owner.Left and owner.Top.
            Point targetPosition = owner.WindowState == WindowState.Maximized
                ? new Point(screen.Bounds.Left, screen.Bounds.Top)
                : new Point(owner.Left, owner.Top);

            // Covers the block from the shape's top-left cell up to one row and one column before
            // its bottom-right cell. For a shape from (2,1) to (10,5), that gives rows 2 to 9 and
            // columns 1 to 4.
            SpreadsheetGear.IRange topLeftCell = _workbook.ActiveWorksheet.Cells[currentShape.TopLeftCell.Row, currentShape.TopLeftCell.Column,
                currentShape.BottomRightCell.Row - 1, currentShape.BottomRightCell.Column - 1];
            SpreadsheetGear.IRange usedRange = _workbook.ActiveWorksheet.UsedRange;

            Size defaultWindowSize = GetDefaultWindowSize(owner);
            caeWindow.SetInPlaceMode(targetPosition, _offset, defaultWindowSize, topLeftCell, usedRange);

            caeWindow.PreviewUnsavedChangesClose += CaeWindow_PreviewUnsavedChangesClose;

            return caeWindow;
        }

        private void Context_ErrorOccurred(object sender, string e)
        {
            ErrorOccurred?.Invoke(sender, e);
        }

        /// <summary>
        /// The width is the owner's right edge minus the workbook's screen X minus a border
        /// allowance. For example, Left 100, ActualWidth 1200 and offset X 150 give 1300 - 150 - 7
        /// = 1143. The height is worked out the same way, and a maximized owner loses 21 instead of
        /// 7.
        /// </summary>
        private Size GetDefaultWindowSize(Window owner)
        {
            const double windowBorders = 7;
            const double wMaxBorders = 21;
            return owner.WindowState != WindowState.Maximized
                ? new Size((owner.ActualWidth + owner.Left - _offset.X) - windowBorders, (owner.ActualHeight + owner.Top - _offset.Y) - windowBorders) // windows borders offset
                : new Size((owner.ActualWidth + owner.Left - _offset.X) - wMaxBorders, (owner.ActualHeight + owner.Top - _offset.Y) - wMaxBorders); // windows borders offset
        }

        /// <summary>
        /// Returns an empty string before initialization or when no shape has been stored. Because
        /// right-clicks elsewhere do not clear the Tag, this gives the last chart chosen through
        /// the menu.
        /// </summary>
        public string GetCurrentChartId()
        {
            if (_workbook == null)
            {
                return string.Empty;
            }
            using (WorkbookLocker.Lock(_workbook))
            {
                var selectedShape = (_chartMenuItem.Tag as IShape);
                var shapeName = selectedShape == null
                    ? string.Empty
                    : selectedShape.Name;
                return shapeName;
            }
        }

        /// <summary>
        /// Replaces the whole list, so a chart missing from the new set stops showing the menu
        /// item.
        /// </summary>
        public void FillExistingCharts(IEnumerable<string> charts)
        {
            _existingCharts.Clear();
            _existingCharts.AddRange(charts);
        }

        /// <summary>
        /// Moves the view so the selected shape's top-left cell becomes the scroll origin; it does
        /// nothing when no shape is stored.
        /// </summary>
        private void LockWorkbookForNonPatchCustomization()
        {
            using (WorkbookLocker.Lock(_workbook))
            {
                var selectedShape = (_chartMenuItem.Tag as IShape);
                var topLeftCell = selectedShape?.TopLeftCell;
                if (topLeftCell != null)
                {
                    _workbook.ActiveWorksheet.WindowInfo.ScrollColumn = topLeftCell.Column;
                    _workbook.ActiveWorksheet.WindowInfo.ScrollRow = topLeftCell.Row;
                }
            }
        }

        /// <summary>
        /// The mouse and key blockers are not attached here; WorkbookWpfView_Loaded adds them once
        /// the view is loaded and its visual tree exists.
        /// </summary>
        private void RegisterWorkbookEvents()
        {
            _chartMenuItem.Click += ChartMenuItem_OnClick;
            _workbook.ContextMenuOpening += WorkbookOnContextMenuOpening;
            _workbook.Loaded += WorkbookWpfView_Loaded;
        }

        /// <summary>
        /// Can be called before initialization or more than once, since each field is null-checked
        /// and removing a handler that is not attached does nothing.
        /// </summary>
        private void UnregisterWorkbookEvents()
        {
            if (_chartMenuItem != null)
            {
                _chartMenuItem.Click -= ChartMenuItem_OnClick;
            }

            if (_workbook != null)
            {
                try
                {
                    _workbook.Loaded -= WorkbookWpfView_Loaded;
                    _workbook.ContextMenuOpening -= WorkbookOnContextMenuOpening;
                    _workbook.PreviewMouseMove -= workbook_PreviewMouseMove;
                    _workbook.PreviewKeyDown -= workbook_PreviewKeyDown;
                    if (_chartMenuItem != null)
                    {
                        if (_workbook.ContextMenu.Items.Contains(_chartMenuItem))
                        {
                            _workbook.ContextMenu.Items.Remove(_chartMenuItem);
                        }
                    }
                }
                catch (Exception)
                {
                    //A Dispose() exception can be swallowed, even if it is an actual error.
                    //This try/catch is here for robustness reasons. (In case the user closes the Excel window before closing CAE)
                    //the Dispose() will crash because the control doesn't exist anymore.
                    //The user will never see this exception because he will have already closed the excel.
                }
            }
        }

        /// <summary>
        /// Caches the scrollbar presenters so that workbook_PreviewMouseMove can leave scrollbar
        /// drags working.
        /// </summary>
        private void WorkbookWpfView_Loaded(object sender, RoutedEventArgs e)
        {
            _workbook.PreviewMouseMove += workbook_PreviewMouseMove;
            _workbook.PreviewKeyDown += workbook_PreviewKeyDown;
            _scrollbarsPresenter = _workbook.GetVisualChildren<VerticalScrollbarsPresenter>().FirstOrDefault();
            horizontalScrollBarPresenter = _workbook.GetVisualChildren<HorizontalScrollbarsPresenter>().FirstOrDefault();
        }

        /// <summary>
        /// Marking Delete as handled while any shape is selected keeps the workbook view from
        /// processing the key.
        /// </summary>
        private void workbook_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                var selectedShapeRange = _workbook.ShapeSelection;
                if (selectedShapeRange != null)
                {
                    e.Handled = true;
                }
            }
        }

        private bool DoesExist(string shapeName)
        {
            return _existingCharts.Any(ch => string.Equals(shapeName, ch));
        }

        /// <summary>
        /// The item applies only when exactly one shape is selected and its name is a known chart;
        /// that shape is then kept in the Tag for ShowCAEWindow and GetCurrentChartId. Exceptions
        /// are logged instead of rethrown.
        /// </summary>
        private void WorkbookOnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                using (WorkbookLocker.Lock(_workbook))
                {
                    var selectedShapeRange = _workbook.ShapeSelection;
                    if (selectedShapeRange != null && selectedShapeRange.Count == 1 && DoesExist(selectedShapeRange[0].Name))
                    {
                        _chartMenuItem.Tag = selectedShapeRange[0];
                        _chartMenuItem.Visibility = Visibility.Visible;
                        _offset = _workbook.PointToScreen(new Point(0, 0));
                    }
                    else
                    {
                        _offset = default(Point);
                        if (_clearExistingContextMenuItems)
                        {
                            // In clearing mode the chart item is the only entry, so handling the
                            // event keeps an empty menu from opening.
                            e.Handled = true;
                        }
                        else
                        {
                            // Collapsing only the chart item leaves the workbook's other menu
                            // entries available.
                            _chartMenuItem.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Swallows left-button moves while shapes are selected, except over either scrollbar, so
        /// shapes cannot be dragged while scrolling still works.
        /// </summary>
        private void workbook_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!(_scrollbarsPresenter?.IsMouseOver ?? false) &&
                !(horizontalScrollBarPresenter?.IsMouseOver ?? false) &&
                (e.LeftButton == MouseButtonState.Pressed) &&
                (_workbook?.ShapeSelection != null))
            {
                e.Handled = true;
            }
        }

        private void ChartMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            OnChartMenuItemClick(e);
        }

        private void OnChartMenuItemClick(RoutedEventArgs args)
        {
            var handler = ChartMenuItemClick;
            handler?.Invoke(this, args);
        }

        /// <summary>
        /// Unhooks the handlers and drops the view references; the finalizer runs the same steps,
        /// and any exception from a control that is already gone is swallowed inside
        /// UnregisterWorkbookEvents.
        /// </summary>
        public void Dispose()
        {
            UnregisterWorkbookEvents();
            _workbook = null;
            _scrollbarsPresenter = null;
            horizontalScrollBarPresenter = null;
        }

        ~CAEWorkbookUIManager()
        {
            Dispose();
        }

        private void OnCAEWindowClosed(CAEResultEventArgs args)
        {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var handler = CAEWindowClosed;
            handler?.Invoke(this, args);
        }

        private void OnUnsavedChangesActionRequested(MessageBoxResultEventArgs e)
        {
            var handler = UnsavedChangesActionRequested;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Passes the editor's unsaved-changes prompt to subscribers unchanged, along with its
        /// arguments, so they can set the result.
        /// </summary>
        private void CaeWindow_PreviewUnsavedChangesClose(object sender, MessageBoxResultEventArgs e)
        {
            OnUnsavedChangesActionRequested(e);
        }
    }
}
