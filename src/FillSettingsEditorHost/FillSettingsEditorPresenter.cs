/*
 * Keeps at most one fill settings editor window and its view model alive at a time. Reset and
 * Apply create a new window and view model pair only when none exists, raise Finished, and then
 * show it: modally for Reset, and for Apply modelessly, placed beside the selection. The pair is
 * torn down either when the view model reports a result, which closes the window and forwards the
 * state through StateChanged, or when the window closes by other means. Placement reads the
 * monitor that holds the editor window, converts its device-pixel bounds with DPIHelper, and
 * checks which sides of the selection area have room.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Tools;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using Point = System.Drawing.Point;

namespace FillSettingsEditorHost
{
  internal class FillSettingsEditorPresenter : IPlateEventSource
  {
    #region Ctor

    public FillSettingsEditorPresenter(IDependencyContainer container)
    {
      if (container == null)
      {
        throw new ArgumentNullException(nameof(container));
      }

      Container = container;
      MainWindow = container.Resolve<IMainWindow>();
      Logger = container.Resolve<ILog>();
    }

    #endregion

    #region Properties

    private IDependencyContainer Container { get; }

    private IMainWindow MainWindow { get; }

    private ILog Logger { get; }

    private Window EditorWindow { get; set; }

    private FillSettingsEditor EditorWindowViewModel { get; set; }

    #endregion

    #region Events

    public event Action Finished;

    public event Action<SelectionState> StateChanged;

    #endregion

    #region Public methods

    public void Reset()
    {
      // When an editor is already open, the call returns at once, so neither Finished nor a second
      // Show happens.
      if (!ShowNewIfClosedInternal()) return;

      Finished?.Invoke();

      EditorWindow.ShowDialog();
    }

    public void Apply(PageRange args, SelectionHolder fillShape)
    {
      if (!ShowNewIfClosedInternal()) return;

      Finished?.Invoke();

      // Show runs before MoveWindowTo so the window has a native handle by the time
      // GetCurrentMonitor asks WindowInteropHelper for it.
      EditorWindowViewModel.IsSelectionMode = true;
      EditorWindowViewModel.UpdateIsSingleLine(args);
      EditorWindow.Show();

      MoveWindowTo(fillShape);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Handlers are detached before CleanUp closes the window, so Closed does not reach
    /// OnEditorWindowClosed and dispose the view model a second time. StateChanged fires only after
    /// both fields are cleared, so a handler that calls Reset or Apply gets a fresh window.
    /// </summary>
    private void OnFillSettingsSubmitted(SelectionState state)
    {
      EditorWindowViewModel.ResultChosen -= OnFillSettingsSubmitted;
      EditorWindowViewModel.Dispose();
      EditorWindow.DataContext = null;
      EditorWindow.Closed -= OnEditorWindowClosed;

      CleanUp();

      EditorWindowViewModel = null;
      EditorWindow = null;

      StateChanged?.Invoke(state);
    }

    private bool ShowNewIfClosedInternal()
    {
      if (EditorWindow != null)
      {
        return false;
      }

      InitiateNewMainWindow();

      return true;
    }

    private void InitiateNewMainWindow()
    {
      EditorWindowViewModel = Container.Resolve<FillSettingsEditor>();
      EditorWindowViewModel.ResultChosen += OnFillSettingsSubmitted;

      EditorWindow = CreateNewEditorViewModel();
      EditorWindow.DataContext = EditorWindowViewModel;
      EditorWindow.Closed += OnEditorWindowClosed;
    }

    private void OnEditorWindowClosed(object sender, EventArgs e)
    {
      // Closed events from windows other than the current editor are ignored.
      if (!ReferenceEquals(sender, EditorWindow)) return;

      EditorWindow.Closed -= OnEditorWindowClosed;
      EditorWindowViewModel.ResultChosen -= OnFillSettingsSubmitted;
      EditorWindowViewModel.Dispose();
      EditorWindow.DataContext = null;

      EditorWindowViewModel = null;
      EditorWindow = null;
    }

    private FillSettingsEditorWindow CreateNewEditorViewModel()
    {
      return new FillSettingsEditorWindow
      {
        Owner = MainWindow.Self,
        Container = Container
      };
    }

    private void MoveWindowTo(SelectionHolder fillShape)
    {
      // Without a selection area, the window keeps the position WPF gave it.
      if (fillShape == null || !fillShape.Area.HasValue) return;

      MoveWindowTo(fillShape.Area.Value);
    }

    /// <summary>
    /// Right is preferred over left. Example: area Left=100, Right=300, Bottom=400, window 250x200,
    /// monitor at 0,0 sized 1920x1080. Left fails (100-250&lt;0), right fits (300+250&lt;1920) and
    /// bottom fits (400+200&lt;1080), so the window goes to Left=300, Top=400.
    /// </summary>
    private void MoveWindowTo(Rect area)
    {
      var direction = GetMoveDirections(area);

      // When neither side has room, the window's top-left corner is placed on the area's top-left
      // corner.
      if (!direction.Right && !direction.Left)
      {
        EditorWindow.Top = area.Top;
        EditorWindow.Left = area.Left;
        return;
      }

      EditorWindow.Left = direction.Right ? area.Right : area.Left - EditorWindow.Width;

      // When the window does not fit below, its bottom edge is lined up with the area's bottom.
      EditorWindow.Top = direction.Bottom ? area.Bottom : area.Bottom - EditorWindow.Height;
    }

    private DockSides GetMoveDirections(Rect area)
    {
      var currentScreen = GetCurrentMonitor();

      // Distances are measured from the monitor's left or top edge, not from the origin of the
      // virtual desktop.
      var totalLeftDistance = System.Math.Abs(currentScreen.Location.X - area.Left);
      var totalRightDistance = System.Math.Abs(currentScreen.Location.X - area.Right);
      var totalBottomDistance = System.Math.Abs(currentScreen.Location.Y - area.Bottom);

      var canMoveLeft = totalLeftDistance - EditorWindow.Width > 0;
      var canMoveRight = totalRightDistance + EditorWindow.Width < currentScreen.Width;
      var canMoveToBottom = totalBottomDistance + EditorWindow.Height < currentScreen.Height;

      return new DockSides(canMoveLeft, canMoveRight, canMoveToBottom);
    }

    private Rectangle GetCurrentMonitor()
    {
      var handle = new WindowInteropHelper(EditorWindow).Handle;
      var currentMonitor = System.Windows.Forms.Screen.FromHandle(handle);

      var bounds = currentMonitor.Bounds;

      // All four bounds pass through the same width conversion, including the Y coordinate and the
      // height.
      var x = AdjustWidthFromDevice(bounds.Location.X);
      var y = AdjustWidthFromDevice(bounds.Location.Y);
      var width = AdjustWidthFromDevice(bounds.Width);
      var height = AdjustWidthFromDevice(bounds.Height);

      var result = new Rectangle
      {
        Location = new Point(x, y),
        Width = width,
        Height = height
      };

      return result;
    }

    private int AdjustWidthFromDevice(int width)
    {
      return (int)DPIHelper.AdjustPixelWidthFromDevice(EditorWindow, width);
    }

    private void CleanUp()
    {
      // Exceptions from Close are logged and swallowed, so the caller's teardown still clears its
      // fields and raises StateChanged.
      try
      {
        EditorWindow.Close();
      }
      catch (Exception e)
      {
        Logger.Error(e.Message, e);
      }
    }

    /// <summary>
    /// Holds which sides of the selection area have room for the editor window.
    /// </summary>
    private class DockSides
    {
      private readonly bool _left;
      private readonly bool _right;
      private readonly bool _bottom;

      public DockSides(bool left, bool right, bool bottom)
      {
        _left = left;
        _right = right;
        _bottom = bottom;
      }

      public bool Left => _left;

      public bool Right => _right;

      public bool Bottom => _bottom;
    }

    #endregion
  }
}
