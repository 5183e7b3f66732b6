/*
 * Keeps a popup window following a base window so they move, resize and change state together. The
 * constructor hooks the base window's size, state, location and close events, and, if the popup
 * implements ICanRequireSync, registers a callback that syncs all three aspects at once. Each
 * handler passes both windows, plus the stored offset for size and location, to the shared sync
 * helper, which does the actual work. Dispose detaches the four base-window handlers.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace NormeRex.Desktop
{
	/// <summary>
	///     Handles internal synchronisation of windows with popups so that they move and resize together
	/// </summary>
	public class WindowWithPopupHandle : IDisposable
	{
		internal WindowWithPopupHandle(Window baseWindow, WindowSpaceAndPlaceModel windowSpaceAndPlaceModel, Window popupWindow,
			PopupWindowOffset popupWindowOffset, WindowsSpaceAndPlaceSyncHelper windowsSpaceAndPlaceSyncHelper)
		{
			this.baseWindow = baseWindow ?? throw new ArgumentNullException("baseWindow");
			this.windowSpaceAndPlaceModel = windowSpaceAndPlaceModel;
			this.popupWindow = popupWindow ?? throw new ArgumentNullException("popupWindow");
			this.popupWindowOffset = popupWindowOffset ?? throw new ArgumentNullException("popupWindowOffset");
			this.windowsSpaceAndPlaceSyncHelper = windowsSpaceAndPlaceSyncHelper ?? throw new ArgumentException("windowsSpaceAndPlaceSyncHelper");

			var notificationWindow = popupWindow as ICanRequireSync;
			// Lets the popup request a full resync itself, not only when the base window raises an
			// event.
			notificationWindow?.SubscribeToLocationSync(() => SyncSizeStateAndLocation());
			baseWindow.SizeChanged += SizeChanged;
			baseWindow.StateChanged += StateChanged;
			baseWindow.LocationChanged += LocationChanged;
			baseWindow.Closed += BaseWindowClosed;
		}

		/// <summary>
		/// All three helper calls are started before any is awaited, so they run concurrently
		/// rather than in sequence.
		/// </summary>
		private async Task<bool> SyncSizeStateAndLocation()
		{
			var results             = new Task<bool>[3];
			results[0] = windowsSpaceAndPlaceSyncHelper.SyncWindowsState(baseWindow, popupWindow);
			results[1] = SyncSize();
			results[2] = SyncWindowLocation();

			// Returns true only if every sync reports true; for example, results true, false, true
			// give false.
			return (await Task.WhenAll(results)).All(remainSynced => remainSynced);
		}

		/// <summary>
		/// Event handlers must return void, so the sync's boolean result is discarded here.
		/// </summary>
		private async void SizeChanged(object sender, SizeChangedEventArgs e)
		{
			await SyncSize();
		}

		private Task<bool> SyncSize()
		{
			return windowsSpaceAndPlaceSyncHelper.SyncWindowsSize(baseWindow, popupWindow, popupWindowOffset);
		}

		private async void LocationChanged(object sender, EventArgs e)
		{
			await SyncWindowLocation();
		}

		private Task<bool> SyncWindowLocation()
		{
			return windowsSpaceAndPlaceSyncHelper.SyncWindowsLocation(baseWindow, popupWindow, popupWindowOffset);
		}

		private async void StateChanged(object sender, EventArgs e)
		{
			await SyncState();
		}

		private async Task<bool> SyncState()
		{
			// The && short-circuits: size is synced only after the state sync returns true;
			// otherwise SyncSize is never called and the result is false.
			return await windowsSpaceAndPlaceSyncHelper.SyncWindowsState(baseWindow, popupWindow) && await SyncSize();
		}

		private void BaseWindowClosed(object sender, EventArgs e)
		{
			// The close is queued on the popup's own dispatcher, so it runs on the thread that
			// owns the popup.
			popupWindow.Dispatcher.InvokeAsync(() => popupWindow.Close());
		}

		/// <summary>
		/// Only the base-window handlers are removed; the callback registered with the popup stays.
		/// </summary>
		public void Dispose()
		{
			baseWindow.SizeChanged -= SizeChanged;
			baseWindow.StateChanged -= StateChanged;
			baseWindow.LocationChanged -= LocationChanged;
			baseWindow.Closed -= BaseWindowClosed;
		}

		private readonly Window baseWindow;
		private readonly WindowSpaceAndPlaceModel windowSpaceAndPlaceModel;
		private readonly Window popupWindow;
		private readonly PopupWindowOffset popupWindowOffset;
		private readonly WindowsSpaceAndPlaceSyncHelper windowsSpaceAndPlaceSyncHelper;
	}
}
