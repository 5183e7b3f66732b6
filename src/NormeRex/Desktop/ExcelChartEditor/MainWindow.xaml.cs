/*
 * Shows a borderless, see-through window laid over the spot where a chart sits, with a workbook
 * view next to a customization grid, so the chart's look can be edited in place. The caller
 * constructs it, then calls SetInPlaceMode before the window loads (otherwise OnLoaded closes it
 * and throws). It also calls SubscribeToLocationSync before Show, whose callback is awaited first.
 * The view model raises ResizeRequested, which sizes the workbook view to the room left in the
 * window and stores the size so window resizes can reapply it. Closing goes through TryClose,
 * which lets subscribers of PreviewUnsavedChangesClose decide whether to apply, discard or keep
 * editing.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.ExcelChartEditor.Helpers;
using NormeRex.Desktop.ExcelChartEditor.ViewModel;
using NormeRex.Desktop.Native;
using NormeRex.PlugIns;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace NormeRex.Desktop.ExcelChartEditor {
  public partial class MainWindow : Controls.MonitoredWindow, ICanRequireSync {
    #region Constants
    public const string ApplicationName = "Chart Appearance Editor";
    private const int CustomizationWidth = 370;
    #endregion

    #region Private Fields
    private bool _result;
    private Size _currentWorkbookSize;

    private bool _initialized;
    /// <summary>
    /// Both SubscribeToLocationSync overloads store into this one field, the synchronous one
    /// wrapped in an already-completed task, so CenterEditAlign has a single path to await.
    /// </summary>
    private Func<Task<bool>> _onLocationSync; //func is needed to prevent code repetition
    private EventHandler<MessageBoxResultEventArgs> _previewUnsavedChangesClose;
    #endregion

    #region Constructors
    MainWindow([NotNull] IDependencyContainer container) {
      InitializeComponent();

      Container = container.Resolve<IDependencyContainer>();
      DataContext = new MainViewModel(container);

      customizationGrid.Width = CustomizationWidth;

      Context.WorkbookView = workbookView;
      // Size requests from the view model come straight here, which both resizes the view and
      // records the size for OnSizeChanged.
      Context.ResizeRequested += UpdateChartEditorSize;

      Loaded += OnLoaded;
    }

    /// <summary>
    /// ReportChart is assigned before the temporary edit steps because both read customization from
    /// it; parameter controls are built into parametersGrid.
    /// </summary>
    private MainWindow([NotNull] IDependencyContainer container, ReportChart reportChart, bool temporaryEditMode) : this(container) {
      Context.ReportChart = reportChart;
      if (temporaryEditMode) {
        Context.UpdateCustomizationFromReport(false, null);
        Context.GenerateParametersControls(parametersGrid);
      }
    }

    public MainWindow([NotNull] IDependencyContainer container, ReportChart reportChart)
      : this(container, reportChart, true){

    }
    #endregion

    #region Properties
    internal bool Result {
      get { return _result; }
      private set { _result = value; }
    }

    internal MainViewModel Context => ((MainViewModel) DataContext);

    public string CustomizationText => ModelSerializer.SerializeToString(Context?.CustomizationParameters.ChartCustomization);

    public CustomizableChartType ChartType => Context.ChartType;
    #endregion

    #region Events
    public event EventHandler<MessageBoxResultEventArgs> PreviewUnsavedChangesClose {
      add { _previewUnsavedChangesClose += value; }
      remove { _previewUnsavedChangesClose -= value; }
    }
    #endregion
    
    /// <summary>
    /// This hides Window.Show rather than overriding it, so only calls made through a MainWindow
    /// reference wait for the location sync before the window appears.
    /// </summary>
    public async void Show() {
      await CenterEditAlign();
      base.Show();
    }

    #region Event Handling
    private void OnLoaded(object sender, RoutedEventArgs e) {
      if (!_initialized) {
        Close();
        throw new DialogNotInitializedException("Chart Appearance Editor wasn't initialized. Use 'SetInPlaceMode' method for initialization.");
      }

      // The context menu is suppressed while the workbook is locked.
      using (WorkbookLocker.Lock(workbookView)) {
        workbookView.ContextMenuOpening += (o, args) => { args.Handled = true; };
      }

      Context.UpdateChart(true);
    }
    #endregion

    public void SubscribeToLocationSync(Func<bool> onLocationSync) {
      _onLocationSync = () => Task.FromResult(onLocationSync());
    }

    public void SubscribeToLocationSync(Func<Task<bool>> onLocationSync) {
      _onLocationSync = onLocationSync;
    }

    private async Task CenterEditAlign() {
      await _onLocationSync();
    }

    /// <summary>
    /// The window takes the workbook's position and size, and chartPanel is offset by the chart's
    /// distance from that top point. For example, a top point of (100, 50) and a chart at (300,
    /// 200) give a left margin of 200 and a top margin of 150 - 28 = 122. chartBorder is then
    /// placed directly above chartPanel by subtracting its own height.
    /// </summary>
    public void SetInPlaceMode(Point maaTopPoint, Point originalChartPoint, Size originalWorkbookSize, IRange originalChartRange, IRange usedRange) {
      Top = maaTopPoint.Y;
      Left = maaTopPoint.X;

      Width = originalWorkbookSize.Width;
      Height = originalWorkbookSize.Height;

      chartPanel.Margin = new Thickness(originalChartPoint.X - maaTopPoint.X, originalChartPoint.Y - maaTopPoint.Y - 28d, 0, 0);

      chartBorder.Margin = new Thickness(chartPanel.Margin.Left, chartPanel.Margin.Top - chartBorder.Height, 0, 0);

      WindowStyle = WindowStyle.None;
      AllowsTransparency = true;

      Context.OriginalChartRange = originalChartRange;
      Context.OriginalWorksheetRange = usedRange;

      if (NormeRex.Common.Desktop.ApplicationHelpers.SystemInformation.IsWindows10()) {
        // The opacity is kept above zero because fully transparent areas of a transparent window
        // do not take mouse input, and the backdrop click handler relies on that input.
        Background = new SolidColorBrush {Color = System.Windows.Media.Colors.White, Opacity = 0.01};
        Windows.BlurBackground(this);
      } else {
        Background = new SolidColorBrush {Color = System.Windows.Media.Colors.Gray, Opacity = 0.6};
      }

      // Resizes are only reflowed once in-place mode has set the margins the size math depends on.
      SizeChanged += OnSizeChanged;

      _initialized = true;
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
      // The window changed size, not the content, so the last requested workbook size is reapplied
      // against the new bounds.
      UpdateChartEditorSize(null, _currentWorkbookSize);
    }

    /// <summary>
    /// Width room is Width minus the left margin minus CustomizationWidth. With Width 1200 and a
    /// margin of 200 that room is 630: a request of 800 is clipped to 630 and shows a horizontal
    /// scrollbar, while 500 fits and hides it. When the room is zero or less, the width is left as
    /// it was. Height room is Height minus the top margin, with no such check.
    /// </summary>
    private void UpdateChartEditorSize(object sender, Size newSize) {
      using (WorkbookLocker.Lock(workbookView)) {
        if (newSize.Width > (Width - chartPanel.Margin.Left - CustomizationWidth)) {
          if ((Width - chartPanel.Margin.Left - CustomizationWidth) > 0) {
            workbookView.Width = Width - chartPanel.Margin.Left - CustomizationWidth;
            workbookView.ActiveWorkbookWindowInfo.DisplayHorizontalScrollBar = true;
          }
        } else {
          workbookView.Width = newSize.Width;
          workbookView.ActiveWorkbookWindowInfo.DisplayHorizontalScrollBar = false;
        }

        if (newSize.Height > (Height - chartPanel.Margin.Top)) {
          workbookView.Height = Height - chartPanel.Margin.Top;
          workbookView.ActiveWorkbookWindowInfo.DisplayVerticalScrollBar = true;
        } else {
          workbookView.Height = newSize.Height;
          workbookView.ActiveWorkbookWindowInfo.DisplayVerticalScrollBar = false;
        }

        ExpandOccupyingElementsSizes();
        UpdateScrollingUiElementsVisibility();
      }

      _currentWorkbookSize = newSize;
      // The border spans the customization grid plus the workbook view's final width, including
      // the extra 30 added for scrollbars.
      chartBorder.Width = customizationGrid.Width + workbookView.Width;
    }

    /// <summary>
    /// A shown scrollbar takes room from the other dimension, so 30 is added there, but only while
    /// the view still fits in the window.
    /// </summary>
    private void ExpandOccupyingElementsSizes() {
      if (workbookView.ActiveWorkbookWindowInfo.DisplayHorizontalScrollBar) {
        if ((workbookView.Height + 30d + chartPanel.Margin.Top) < Height) {
          workbookView.Height += 30d;
        }
      }

      if (workbookView.ActiveWorkbookWindowInfo.DisplayVerticalScrollBar) {
        if ((workbookView.Width + CustomizationWidth + chartPanel.Margin.Left + 30d) < Width) {
          workbookView.Width += 30d;
        }
      }
    }

    /// <summary>
    /// Scrolling is enabled if either scrollbar shows, and the workbook configuration is applied
    /// again on every resize.
    /// </summary>
    private void UpdateScrollingUiElementsVisibility() {
      if (workbookView.ActiveWorkbookWindowInfo.DisplayHorizontalScrollBar ||
          workbookView.ActiveWorkbookWindowInfo.DisplayVerticalScrollBar) {
        SpreadSheetGearHelper.EnableScrolling(workbookView);
      } else {
        SpreadSheetGearHelper.DisableScrolling(workbookView);
      }
      SpreadSheetGearHelper.ConfigureWorkbook(workbookView);
      SpreadSheetGearHelper.DisableWorkbookEditActions(workbookView, false);
      SpreadSheetGearHelper.HideWorkbookUiElements(workbookView, false);
    }

    private void Apply_OnClick(object sender, RoutedEventArgs e) {
      // Result turns true only on a successful save; if the save fails, the window stays open.
      if (Context.TrySaveChanges()) {
        _result = true;
        FocusOwnerAndClose();
      }
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e) {
      // Unlike the backdrop click, which uses the default of true, this passes false as canBeSaved
      // in the event args.
      TryClose(false);
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e) {
      FocusOwnerAndClose();
    }

    protected virtual void RaisePreviewUnsavedChangesClose(MessageBoxResultEventArgs e) {
      _previewUnsavedChangesClose?.Invoke(this, e);
    }

    private void MainWindow_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      //Handle close only if the window was clicked, and not any of its children's controls
      if (e.Source as MainWindow != null) {
        TryClose();
      }
    }

    /// <summary>
    /// When there are no changes, the window simply closes. The message text is filled only when
    /// parameters have errors. In that case Yes keeps editing and other answers end in closing.
    /// Without errors, Yes applies, No discards by closing, Cancel keeps the window open, and any
    /// other result falls through to closing.
    /// </summary>
    private void TryClose(bool canBeSaved = true) {
      if (Context.HasChanges) {
        var beforeCloseMessage = Context.CustomizationParameters.HasErrors
          ? $"Parameters are invalid and cannot be stored:{Context.FormattedErrorMessage}Do you want to continue editing? (If No is selected all changes will be lost)"
          : string.Empty;
        var eventArgs = new MessageBoxResultEventArgs(canBeSaved, beforeCloseMessage);
        RaisePreviewUnsavedChangesClose(eventArgs);
        if (Context.CustomizationParameters.HasErrors) {
          switch (eventArgs.Result) {
            case MessageBoxResult.Yes: {
              return;
            }
            case MessageBoxResult.No: {
              FocusOwnerAndClose();
              }
              break;
          }
        } else {
          switch (eventArgs.Result) {
            case MessageBoxResult.Yes:
              // When apply succeeds the window is already closed here; on failure it stays
              // open for correction.
              Apply_OnClick(null, null);
              return;
            case MessageBoxResult.No:
              break;
            case MessageBoxResult.Cancel:
              return;
          }
        }
      }
      FocusOwnerAndClose();
    }

    private void FocusOwnerAndClose() {
      // The owner gets focus first so that focus goes back to it when this window closes.
      Owner?.Focus();
      Close();
    }
  }
}
