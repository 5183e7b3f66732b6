using System;
using System.Threading.Tasks;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Notifications
{
	/// <summary>
	/// Creates controllers that each own one popup: the popup is made by its factory when the
	/// controller first shows it, and closed when the controller is closed or disposed.
	/// </summary>
	public class PopupControllerFactory : IPopupControllerFactory
	{
		public IPopupController<T> Create<T>(Func<T> popupFactory)
			where T : IPopup
		{
			if (popupFactory == null)
				throw new ArgumentNullException(nameof(popupFactory));

			return new PopupController<T>(popupFactory);
		}
	}

	internal class PopupController<T> : IPopupController<T>
		where T : IPopup
	{
		private readonly Func<T> popupFactory;
		private TaskCompletionSource<bool> shown;
		private bool open;

		public PopupController(Func<T> popupFactory)
		{
			this.popupFactory = popupFactory;
		}

		public T Popup { get; private set; }

		/// <summary>
		/// Makes the popup on the first call and shows it; the task ends once the popup tells it is
		/// shown. A popup that is already open is not shown again.
		/// </summary>
		public Task Show()
		{
			if (shown != null)
				return shown.Task;

			shown = new TaskCompletionSource<bool>();
			if (Popup == null)
			{
				Popup = popupFactory();
				Popup.Shown += OnShown;
				Popup.Closed += OnClosed;
			}
			open = true;
			Popup.Show();
			return shown.Task;
		}

		public void Close()
		{
			if (!open)
				return;

			open = false;
			Popup.RequestClose();
		}

		public void Dispose()
		{
			Close();
			if (Popup != null)
			{
				Popup.Shown -= OnShown;
				Popup.Closed -= OnClosed;
			}
		}

		private void OnShown(IPopup sender)
		{
			shown?.TrySetResult(true);
		}

		private void OnClosed(IPopup sender)
		{
			// A popup closed by its user may be shown again through the same controller.
			open = false;
			shown?.TrySetResult(true);
			shown = null;
		}
	}
}
