/*
 * Shows a popup window that hides itself from Alt+Tab and the taskbar when it loads. It then
 * awaits an optional location-sync callback, docks itself to the bottom-right of the primary
 * screen and plays a show animation. A close request plays a hide animation, and the completion of
 * that animation actually closes the window. Shown and Closed are relayed to IPopup subscribers.
 * Any location-sync subscription must be made before the window loads, because it is read only
 * then.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using NormeRex.Desktop.Native;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Analysis.Views
{
  /// <summary>
  /// Interaction logic for GearsWindow.xaml
  /// </summary>
  public partial class GearsWindow : IPopup, ICanRequireSync
  {
    private const int GWL_EX_STYLE = -20;
    private const int WS_EX_APPWINDOW = 0x00040000;
    private const int WS_EX_TOOLWINDOW = 0x00000080;

    private readonly Storyboard showStoryboard;
    private readonly Storyboard hideStoryboard;
    /// <summary>
    /// A null value means there is no callback and the sync counts as successful. Each
    /// SubscribeToLocationSync call overwrites the previous callback.
    /// </summary>
    private Func<Task<bool>> onLocationSyncAsync;

    public GearsWindow()
    {
      InitializeComponent();

      showStoryboard = (Storyboard)Resources["LongRunningProcessStartStoryboard"];
      hideStoryboard = (Storyboard)Resources["LongRunningProcessStopStoryboard"];


      hideStoryboard.Completed += StopStoryboardOnCompleted;
      PreviewKeyDown += OnPreviewKeyDown;

      Loaded += OnLoaded;
      base.Closed += OnWindowClosed;
    }


    public IntPtr Handle
    {
      get
      {
        WindowInteropHelper interopHelper = new WindowInteropHelper(this);
        return interopHelper.Handle;
      }
    }

    public event PopupEventHandler Shown;

    private void OnShown()
    {
      Shown?.Invoke(this);
    }

    /// <summary>
    /// Hides Window.Closed; OnWindowClosed forwards the base event to this one.
    /// </summary>
    public new event PopupEventHandler Closed;

    private void OnClosed()
    {
      Closed?.Invoke(this);
    }

    public void SubscribeToLocationSync(Func<bool> onLocationSync)
    {
      // The synchronous callback is wrapped so it runs, inline, only when SynchronizeLocationAsync
      // awaits it.
      onLocationSyncAsync = () => Task.FromResult(onLocationSync());
    }

    public void SubscribeToLocationSync(Func<Task<bool>> onLocationSync)
    {
      onLocationSyncAsync = onLocationSync;
    }

    /// <summary>
    /// The handle is read through Dispatcher.Invoke, so other threads can call this, but they block
    /// until the UI thread responds.
    /// </summary>
    public bool GetIsForeground()
    {
      var foreground = Windows.GetForegroundWindow();
      var thisHandle = Dispatcher.Invoke(() => Handle);

      return foreground == thisHandle;
    }

    private void OnWindowClosed(object o, EventArgs eventArgs)
    {
      OnClosed();
    }

    /// <summary>
    /// Shown is raised only after the style change, the sync and the positioning. Because this
    /// handler is async void, an exception from the callback surfaces on the dispatcher.
    /// </summary>
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Hide from alt-tab and taskbar
      Windows.SetWindowLong(Handle, GWL_EX_STYLE, (Windows.GetWindowLong(Handle, GWL_EX_STYLE) | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);

      // Wait to switch the location
      await SynchronizeLocationAsync();

      OnShown();
    }

    /// <summary>
    /// With Alt held, F4 arrives as SystemKey. Marking it handled blocks Alt+F4, so the window can
    /// close only through the hide animation.
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (Keyboard.Modifiers == ModifierKeys.Alt)
      {
        if (e.SystemKey == Key.F4)
        {
          e.Handled = true;
        }
      }
    }

    private async Task SynchronizeLocationAsync()
    {
      // When the callback returns false, the window is still positioned and animated but stays
      // hidden.
      var success = onLocationSyncAsync == null || await onLocationSyncAsync();
      // For example, a primary screen 1920 wide and a window 300 wide give Left = 1620.
      var left = SystemParameters.PrimaryScreenWidth - ActualWidth;
      var top = SystemParameters.PrimaryScreenHeight - ActualHeight;

      Left = left;
      Top = top;
      Visibility = success ? Visibility.Visible : Visibility.Hidden;

      Dispatcher.BeginInvoke(() => showStoryboard.Begin());
    }

    private void BeginHideAnimation()
    {
      // The show animation is stopped first so that the two storyboards don't animate at the same
      // time.
      showStoryboard.Stop();
      hideStoryboard.Begin();
    }

    public void RequestClose()
    {
      Dispatcher.BeginInvoke(BeginHideAnimation);
    }

    public Task RequestCloseAsync()
    {
      // The returned task completes once the hide animation has started, not when the window has
      // closed.
      return Dispatcher.InvokeAsync(BeginHideAnimation).Task;
    }

    private void StopStoryboardOnCompleted(object sender, EventArgs e)
    {
      // Both handlers are detached before Close, which raises Closed and, through it, the Closed
      // event of this class.
      hideStoryboard.Completed -= StopStoryboardOnCompleted;
      PreviewKeyDown -= OnPreviewKeyDown;

      Close();
    }

    void IPopup.Show()
    {
      Show();
    }
  }
}
