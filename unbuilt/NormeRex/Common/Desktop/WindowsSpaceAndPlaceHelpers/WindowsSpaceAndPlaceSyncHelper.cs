/*
 * Keeps a popup window aligned with a base window by copying the base window's position, size and
 * minimized state onto the popup. Each Window-taking public overload first reads a
 * WindowSpaceAndPlaceModel or WindowState on the base window's dispatcher, then passes it to the
 * matching overload that applies it on the popup's dispatcher. SynchThreadCode performs all
 * cross-thread work and turns any exception into a logged error, a user notification and a false
 * result.
 */
using log4net;
using NormeRex.Desktop.Notifications;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace NormeRex.Common.Desktop.WindowsSpaceAndPlaceHelpers
{
	public class WindowsSpaceAndPlaceSyncHelper
	{
		private readonly INotificationService _popupNotificationService;

		public WindowsSpaceAndPlaceSyncHelper(INotificationService popupNotificationService)
		{
			_popupNotificationService = popupNotificationService;
		}

		/// <summary>
		/// Hands this helper to the new handle together with both windows, the initial model and
		/// the offsets.
		/// </summary>
		public WindowWithPopupHandle CreateHandle(
			Window baseWindow,
			WindowSpaceAndPlaceModel windowInitialSpaceAndPlace,
			Window popupWindow,
			PopupWindowOffset popupWindowOffset)
		{
			return new WindowWithPopupHandle(baseWindow, windowInitialSpaceAndPlace, popupWindow, popupWindowOffset, this);
		}

		public async Task<bool> SyncWindowsLocation(Window baseWindow, Window popupWindow, PopupWindowOffset popupWindowOffset)
		{
			// Stays null if the dispatcher call fails, so the check below returns false instead of
			// applying stale data.
			WindowSpaceAndPlaceModel? latestBaseWindowSpaceAndPlace = null;

			var success = await SynchThreadCode(
				baseWindow,
				() => latestBaseWindowSpaceAndPlace = WindowSpaceAndPlaceModel.FromWindow(baseWindow),
				useDispatcher: true);

			if (!success || latestBaseWindowSpaceAndPlace == null)
				return false;

			return SyncWindowsLocation(latestBaseWindowSpaceAndPlace.Value, popupWindow, popupWindowOffset);
		}

		/// <summary>
		/// The action runs synchronously because useDispatcher is false, so the task is already
		/// complete when Result is read.
		/// </summary>
		public bool SyncWindowsLocation(WindowSpaceAndPlaceModel windowSpaceAndPlace, Window popupWindow, PopupWindowOffset popupWindowOffset)
		{
			var success = SynchThreadCode(popupWindow, () =>
			{
				// A maximized base window places the popup at its monitor's working-area corner,
				// then shifts it vertically by MaximizedHeight: down when Top is at or above 0, up
				// otherwise (Top 0 with MaximizedHeight 30 gives 30).
				if (windowSpaceAndPlace.State == WindowState.Maximized)
				{
					var monitorBounds = CurrentMonitorWorkingArea.CalculateWorkingArea(windowSpaceAndPlace.IntPtr);

					var result = NativeMethods.SetWindowPos(
						new System.Windows.Interop.WindowInteropHelper(popupWindow).EnsureHandle(),
						IntPtr.Zero,
						monitorBounds.Left,	monitorBounds.Top,
						0, 0, NativeMethods.SetWindowPosFlags.SWP_NOSIZE | NativeMethods.SetWindowPosFlags.SWP_SHOWWINDOW);

					popupWindow.Top = popupWindow.Top <= 0
						? popupWindow.Top + popupWindowOffset.MaximizedHeight
						: popupWindow.Top - popupWindowOffset.MaximizedHeight;
				}
				else
				{
					// Normal state: the popup follows the base window's top-left corner plus the
					// fixed offsets, e.g. X 100 with Left 8 gives 108.
					popupWindow.Left	= windowSpaceAndPlace.WindowRect.X + popupWindowOffset.Left;
					popupWindow.Top		= windowSpaceAndPlace.WindowRect.Y + popupWindowOffset.Top;
				}
			});

			return success.Result;
		}

		public async Task<bool> SyncWindowsSize(Window baseWindow, Window popupWindow, PopupWindowOffset popupWindowOffset)
		{
			WindowSpaceAndPlaceModel? latestBaseWindowSpaceAndPlace = null;

			var success = await SynchThreadCode(
				baseWindow,
				() => latestBaseWindowSpaceAndPlace = WindowSpaceAndPlaceModel.FromWindow(baseWindow),
				useDispatcher: true);

			if (!success || latestBaseWindowSpaceAndPlace == null)
				return false;

			return SyncWindowsSize(latestBaseWindowSpaceAndPlace.Value, popupWindow, popupWindowOffset);
		}

		public bool SyncWindowsSize(WindowSpaceAndPlaceModel windowSpaceAndPlace, Window popupWindow, PopupWindowOffset popupWindowOffset)
		{
			var success = SynchThreadCode(popupWindow, () =>
			{
				// The popup is resized to the full working area, then moved and shortened by
				// MaximizedHeight, so a 1040-high area with MaximizedHeight 30 leaves Height 1010.
				if (windowSpaceAndPlace.State == WindowState.Maximized)
				{
					var monitorBounds = CurrentMonitorWorkingArea.CalculateWorkingArea(windowSpaceAndPlace.IntPtr);

					var result = NativeMethods.SetWindowPos(
						new System.Windows.Interop.WindowInteropHelper(popupWindow).EnsureHandle(),
						IntPtr.Zero,
						monitorBounds.Left, monitorBounds.Top,
						monitorBounds.Right - monitorBounds.Left, monitorBounds.Bottom - monitorBounds.Top,
						NativeMethods.SetWindowPosFlags.SWP_SHOWWINDOW);

					popupWindow.Top = popupWindow.Top <= 0
						? popupWindow.Top + popupWindowOffset.MaximizedHeight
						: popupWindow.Top - popupWindowOffset.MaximizedHeight;
					popupWindow.Height -= popupWindowOffset.MaximizedHeight;
				}
				else
				{
					// The popup is narrower and shorter than the base window by fixed margins,
					// e.g. width 800 with NormalWidth 16 gives 784.
					popupWindow.Width	= windowSpaceAndPlace.WindowRect.Width	- popupWindowOffset.NormalWidth;
					popupWindow.Height	= windowSpaceAndPlace.WindowRect.Height - popupWindowOffset.NormalHeight;
				}
			});

			return success.Result;
		}

		public async Task<bool> SyncWindowsState(Window baseWindow, Window popupWindow)
		{
			WindowState baseWindowState = WindowState.Normal;

			var success = await SynchThreadCode(baseWindow, () => baseWindowState = baseWindow.WindowState, useDispatcher: true);

			return success && SyncWindowsState(baseWindowState, popupWindow);
		}

		public bool SyncWindowsState(WindowState baseWindowState, Window popupWindow)
		{
			// Only a minimized base minimizes the popup; both Normal and Maximized map to Normal,
			// since size and location syncing handle the maximized layout.
			return SynchThreadCode(popupWindow, () => popupWindow.WindowState = baseWindowState == WindowState.Minimized ? WindowState.Minimized : WindowState.Normal).Result;
		}

		/// <summary>
		/// Runs the action inline when already on the window's UI thread; otherwise uses the
		/// dispatcher at Send priority, awaited asynchronously or invoked blocking according to
		/// useDispatcher. Returns true only if the action finished without throwing.
		/// </summary>
		private async Task<bool> SynchThreadCode(Window basedOnWindow, Action action, bool useDispatcher = false)
		{
			try
			{
				if (Thread.CurrentThread == basedOnWindow.Dispatcher.Thread)
					action();
				else
				{
					if (useDispatcher)
						await basedOnWindow.Dispatcher.InvokeAsync(action, System.Windows.Threading.DispatcherPriority.Send);
					else
						basedOnWindow.Dispatcher.Invoke(action, System.Windows.Threading.DispatcherPriority.Send);
				}

				return true;
			}
			catch (AggregateException exception)
			{
				// Only the first inner exception of an AggregateException is logged.
				LogFatalException(basedOnWindow, exception.InnerExceptions.First());
			}
			catch (Exception exception)
			{
				LogFatalException(basedOnWindow, exception);
			}

			return false;
		}

		private void LogFatalException(Window baseWindow, Exception exception)
		{
			// Prefers the inner exception's message when there is one, while still logging the
			// full exception.
			Logger.Write.Error($"{baseWindow.GetType()}: {exception.InnerException?.Message ?? exception.Message}", exception);

			_popupNotificationService?.Show("Unable to display a popup window. Please see details in a log file.");
		}
	}
}
