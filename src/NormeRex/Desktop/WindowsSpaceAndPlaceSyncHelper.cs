/*
 * Keeps a popup window's position, size and minimized/normal state in step with a base window,
 * running every read and write on the dispatcher thread that owns the window involved. Each
 * operation has two overloads. The one taking the base window captures its placement or state on
 * the base window's thread, then calls the overload that applies that value to the popup on the
 * popup's thread. All thread marshalling goes through CallDelegateInUiThreadOfElement. Failures
 * are logged and reported as a false result instead of being thrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using NormeRex.Desktop.Native;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop
{
    public class WindowsSpaceAndPlaceSyncHelper
    {
        private readonly INotificationService _popupNotificationService;
        private readonly ILog _log;

        public WindowsSpaceAndPlaceSyncHelper(INotificationService popupNotificationService, ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _popupNotificationService = popupNotificationService ?? throw new ArgumentNullException(nameof(popupNotificationService));
        }

        private INotificationService NotificationService => _popupNotificationService;
        private ILog Log => _log;

        public WindowWithPopupHandle CreateHandle(Window baseWindow, WindowSpaceAndPlaceModel windowInitialSpaceAndPlace, Window popupWindow, PopupWindowOffset popupWindowOffset)
        {
            // The helper itself is handed to the new WindowWithPopupHandle together with both
            // windows and the offsets.
            return new WindowWithPopupHandle(baseWindow, windowInitialSpaceAndPlace, popupWindow, popupWindowOffset, this);
        }

        public async Task<bool> SyncWindowsLocation(Window baseWindow, Window popupWindow, PopupWindowOffset popupWindowOffset)
        {
            try
            {
                WindowSpaceAndPlaceModel? windowSpaceAndPlace = null;
                // If the base window's dispatcher is already shutting down, the lambda never runs
                // and windowSpaceAndPlace stays null, so the next line returns false without
                // touching the popup.
                await CallDelegateInUiThreadOfElement(baseWindow, () => windowSpaceAndPlace = WindowSpaceAndPlaceModel.FromWindow(baseWindow), true);
                return (windowSpaceAndPlace.HasValue && await SyncWindowsLocation(windowSpaceAndPlace.Value, popupWindow, popupWindowOffset));
            }
            catch (AggregateException ex)
            {
                // Only the first inner exception is logged; any others in the aggregate are
                // dropped.
                OnSyncWindowsLocationException(baseWindow, ex.InnerExceptions.First());
            }
            catch (Exception ex)
            {
                OnSyncWindowsLocationException(baseWindow, ex);
            }
            return false;
        }

        public Task<bool> SyncWindowsLocation(WindowSpaceAndPlaceModel windowSpaceAndPlace, Window popupWindow, PopupWindowOffset popupWindowOffset)
            => CallDelegateInUiThreadOfElement(
                popupWindow,
                () =>
                {
                    // A maximized base moves the popup to the top-left corner of the working area
                    // of the monitor that holds the base window's handle. SWP_NOSIZE keeps the
                    // popup's size. Top is then shifted by MaximizedHeight, downward when it sits
                    // at or above 0 and upward otherwise. For example, a working area top of 0
                    // with MaximizedHeight 30 gives a Top of 30.
                    if (windowSpaceAndPlace.State == WindowState.Maximized)
                    {
                        var workingArea =
                            CurrentMonitorWorkingArea.CalculateWorkingArea(windowSpaceAndPlace.IntPtr);

                        var moved =
                            Native.Windows.SetWindowPos(
                                new WindowInteropHelper(popupWindow).EnsureHandle(),
                                IntPtr.Zero, workingArea.Left, workingArea.Top, 0, 0, Native.SetWindowPosFlags.SWP_NOSIZE | Native.SetWindowPosFlags.SWP_SHOWWINDOW);
                        popupWindow.Top = popupWindow.Top <= 0
                            ? popupWindow.Top + popupWindowOffset.MaximizedHeight
                            : popupWindow.Top - popupWindowOffset.MaximizedHeight;
                    }
                    else
                    {
                        // Otherwise the popup is placed at a fixed offset from the base window's
                        // rectangle: a base X of 100 with an offset Left of 10 puts the popup at
                        // 110.
                        popupWindow.Left = windowSpaceAndPlace.WindowRect.X + popupWindowOffset.Left;
                        popupWindow.Top = windowSpaceAndPlace.WindowRect.Y + popupWindowOffset.Top;
                    }
                },
                false);

        public async Task<bool> SyncWindowsSize(Window baseWindow, Window popupWindow, PopupWindowOffset popupWindowOffset)
        {
            try
            {
                WindowSpaceAndPlaceModel? windowSpaceAndPlace = null;
                await CallDelegateInUiThreadOfElement(baseWindow, () => windowSpaceAndPlace = WindowSpaceAndPlaceModel.FromWindow(baseWindow), true);
                return (windowSpaceAndPlace.HasValue && await SyncWindowsSize(windowSpaceAndPlace.Value, popupWindow, popupWindowOffset));
            }
            catch (AggregateException ex)
            {
                OnSyncWindowsLocationException(baseWindow, ex.InnerExceptions.First());
            }
            catch (Exception ex)
            {
                OnSyncWindowsLocationException(baseWindow, ex);
            }
            return false;
        }

        public Task<bool> SyncWindowsSize(WindowSpaceAndPlaceModel windowSpaceAndPlace, Window popupWindow, PopupWindowOffset popupWindowOffset)
            => CallDelegateInUiThreadOfElement(
                popupWindow,
                () =>
                {
                    // A maximized base fills the popup over the whole working area (width
                    // Right-Left, height Bottom-Top) and then applies the same Top shift. When the
                    // shift is downward, the Height reduction below keeps the bottom edge in
                    // place: a working area from 0 to 1040 with MaximizedHeight 30 gives Top 30
                    // and Height 1010, which still ends at 1040.
                    if (windowSpaceAndPlace.State == WindowState.Maximized)
                    {
                        var workingArea =
                            CurrentMonitorWorkingArea.CalculateWorkingArea(windowSpaceAndPlace.IntPtr);

                        var moved =
                            Native.Windows.SetWindowPos(
                                new WindowInteropHelper(popupWindow).EnsureHandle(),
                                IntPtr.Zero, workingArea.Left, workingArea.Top, workingArea.Right - workingArea.Left, workingArea.Bottom - workingArea.Top, Native.SetWindowPosFlags.SWP_SHOWWINDOW);
                        popupWindow.Top = popupWindow.Top <= 0
                            ? popupWindow.Top + popupWindowOffset.MaximizedHeight
                            : popupWindow.Top - popupWindowOffset.MaximizedHeight;
                        popupWindow.Height -= popupWindowOffset.MaximizedHeight;
                    }
                    else
                    {
                        // Only size is set here, as the base size minus fixed margins. For
                        // example, a base width of 800 with NormalWidth 16 gives 784. Position is
                        // left to SyncWindowsLocation.
                        popupWindow.Width = windowSpaceAndPlace.WindowRect.Width - popupWindowOffset.NormalWidth;
                        popupWindow.Height = windowSpaceAndPlace.WindowRect.Height - popupWindowOffset.NormalHeight;
                    }
                },
                false);

        public async Task<bool> SyncWindowsState(Window baseWindow, Window popupWindow)
        {
            try
            {
                // Normal is only a placeholder. If the read fails, the && short-circuits and the
                // popup's state is not changed.
                var baseWindowState = WindowState.Normal;
                return await CallDelegateInUiThreadOfElement(baseWindow, () => baseWindowState = baseWindow.WindowState, true)
                    && await SyncWindowsState(baseWindowState, popupWindow);
            }
            catch (AggregateException ex)
            {
                OnSyncWindowsLocationException(baseWindow, ex.InnerExceptions.First());
            }
            catch (Exception ex)
            {
                OnSyncWindowsLocationException(baseWindow, ex);
            }
            return false;
        }

        public Task<bool> SyncWindowsState(WindowState baseWindowState, Window popupWindow)
            => CallDelegateInUiThreadOfElement(
                popupWindow,
                () => popupWindow.WindowState = baseWindowState == WindowState.Minimized ? WindowState.Minimized : WindowState.Normal,
                false);

        private async Task<bool> CallDelegateInUiThreadOfElement(Window window, Action action, bool isInSyncCall = false)
        {
            try
            {
                // On the owning thread the action runs inline, so its effect is in place before
                // the task completes.
                if (Thread.CurrentThread == window.Dispatcher.Thread)
                {
                    action();
                    return true;
                }
                // Once shutdown has begun the action is skipped and false is returned, so callers
                // treat it like a failure.
                if (window.Dispatcher.HasShutdownStarted)
                {
                    return false;
                }
                // Send is the highest dispatcher priority, so the action runs ahead of queued
                // work. Exceptions thrown by the action surface through the await and are caught
                // below.
                await window.Dispatcher.InvokeAsync(action, DispatcherPriority.Send);
                return true;
            }
            catch (AggregateException ex)
            {
                OnSyncWindowsLocationException(window, ex.InnerExceptions.First());
            }
            catch (Exception ex)
            {
                OnSyncWindowsLocationException(window, ex);
            }
            return false;
        }

        /// <summary>
        /// The message prefers the inner exception's text when there is one, and the full exception
        /// is still passed to the log.
        /// </summary>
        private void OnSyncWindowsLocationException(Window window, Exception ex) => (Log).Error($"{window.GetType()}: {ex.InnerException?.Message ?? ex.Message}", ex);
    }
}
