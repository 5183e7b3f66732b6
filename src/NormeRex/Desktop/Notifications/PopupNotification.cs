using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Notifications
{
	/// <summary>
	/// Shows notices as small topmost windows in a screen corner. A plain notice closes after the
	/// fade-out delay; a puppet stays open until its controller completes it.
	/// </summary>
	public class PopupNotification : INotificationService
	{
		public NotificationOptions DefaultOptions { get; } = new NotificationOptions();

		public IDisposable Show(string content, string header = "NormeRex", NotificationType type = NotificationType.Information, NotificationOptions overrideOptions = null)
		{
			NotificationController controller = Open(content, header, type, overrideOptions);
			controller.Complete(content, header, type);
			return controller;
		}

		public INotificationController ShowPuppet(string content, string header = "NormeRex", NotificationType type = NotificationType.Information, NotificationOptions overrideOptions = null)
		{
			return Open(content, header, type, overrideOptions);
		}

		private NotificationController Open(string content, string header, NotificationType type, NotificationOptions overrideOptions)
		{
			NotificationOptions options = overrideOptions ?? DefaultOptions;
			NotificationPopup popup = OnUi(() => new NotificationPopup(options));
			var controller = new NotificationController(popup, options.FadeOutDelay);
			controller.UpdateMessage(content, header);
			controller.ChangeType(type);
			OnUi(() => { popup.Show(); return popup; });
			return controller;
		}

		internal static T OnUi<T>(Func<T> func)
		{
			Dispatcher dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
			return dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
		}

		public void Dispose()
		{
		}
	}

	internal class NotificationController : INotificationController
	{
		private readonly NotificationPopup popup;
		private readonly TimeSpan fadeOutDelay;

		public NotificationController(NotificationPopup popup, TimeSpan fadeOutDelay)
		{
			this.popup = popup;
			this.fadeOutDelay = fadeOutDelay;
		}

		public IPopup Popup => popup;

		public void UpdateMessage(string content, string header = null)
		{
			PopupNotification.OnUi(() => { popup.SetMessage(content, header); return popup; });
		}

		public void ChangeType(NotificationType type)
		{
			PopupNotification.OnUi(() => { popup.SetType(type); return popup; });
		}

		public void Complete(string content = "", string header = null, NotificationType? type = null, bool skipDelay = false)
		{
			if (!string.IsNullOrEmpty(content) || header != null) UpdateMessage(content, header);
			if (type.HasValue) ChangeType(type.Value);

			PopupNotification.OnUi(() =>
			{
				if (skipDelay)
				{
					popup.RequestClose();
					return popup;
				}

				var timer = new DispatcherTimer { Interval = fadeOutDelay };
				timer.Tick += (s, e) =>
				{
					timer.Stop();
					popup.RequestClose();
				};
				timer.Start();
				return popup;
			});
		}

		public void Dispose()
		{
			PopupNotification.OnUi(() => { popup.RequestClose(); return popup; });
		}
	}

	/// <summary>
	/// A borderless topmost window with a header, the message and an optional close button.
	/// </summary>
	internal class NotificationPopup : Window, IPopup
	{
		private readonly TextBlock headerText = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) };
		private readonly TextBlock contentText = new TextBlock { TextWrapping = TextWrapping.Wrap };
		private readonly Border border = new Border { BorderThickness = new Thickness(0, 0, 0, 4), Padding = new Thickness(10), Background = Brushes.White };
		private readonly NotificationAlignment alignment;
		private bool closed;

		public NotificationPopup(NotificationOptions options)
		{
			alignment = options.Alignment;
			WindowStyle = WindowStyle.None;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			ShowActivated = false;
			Topmost = true;
			Width = 320;
			SizeToContent = SizeToContent.Height;

			var panel = new DockPanel();
			if (options.HasCloseButton)
			{
				var close = new Button { Content = "\u2715", VerticalAlignment = VerticalAlignment.Top, Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
				close.Click += (s, e) => RequestClose();
				DockPanel.SetDock(close, Dock.Right);
				panel.Children.Add(close);
			}

			var text = new StackPanel();
			text.Children.Add(headerText);
			text.Children.Add(contentText);
			panel.Children.Add(text);
			border.Child = panel;
			Content = border;

			Loaded += (s, e) => Place();
			ContentRendered += (s, e) => Shown?.Invoke(this);
			base.Closed += (s, e) =>
			{
				closed = true;
				Closed?.Invoke(this);
			};
		}

		public new event PopupEventHandler Shown;

		public new event PopupEventHandler Closed;

		public void SetMessage(string content, string header)
		{
			contentText.Text = content ?? string.Empty;
			if (header != null) headerText.Text = header;
		}

		public void SetType(NotificationType type)
		{
			switch (type)
			{
				case NotificationType.Warning: border.BorderBrush = Brushes.Orange; break;
				case NotificationType.Error: border.BorderBrush = Brushes.Red; break;
				case NotificationType.Success: border.BorderBrush = Brushes.Green; break;
				default: border.BorderBrush = Brushes.SteelBlue; break;
			}
		}

		public void RequestClose()
		{
			if (!closed) Close();
		}

		public Task RequestCloseAsync()
		{
			return Dispatcher.InvokeAsync(RequestClose).Task;
		}

		private void Place()
		{
			Rect area = SystemParameters.WorkArea;
			bool left = alignment == NotificationAlignment.TopLeft || alignment == NotificationAlignment.BottomLeft;
			bool top = alignment == NotificationAlignment.TopLeft || alignment == NotificationAlignment.TopRight;
			Left = left ? area.Left + 10 : area.Right - ActualWidth - 10;
			Top = top ? area.Top + 10 : area.Bottom - ActualHeight - 10;
		}
	}
}
