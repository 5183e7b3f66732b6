/*
 * Builds and runs the splash window. NotificationScreenFactory.Create only wraps a
 * popup-controller factory in a NotificationScreen, and the window and its bitmap are built when
 * that screen is first shown. SplashScreen displays the image and a message, raises Shown on load
 * and Closed on close, and moves message updates and close requests onto its dispatcher.
 */
namespace NormeRex.Desktop.Controls {
using global::System.IO;
using global::System.Windows.Media.Imaging;
using global::NormeRex.PlugIns.Notifications;

public class NotificationScreenFactory : global::NormeRex.Desktop.Controls.INotificationScreenFactory {
private readonly global::NormeRex.PlugIns.Notifications.IPopupControllerFactory popupControllerFactory;

public NotificationScreenFactory(global::NormeRex.PlugIns.Notifications.IPopupControllerFactory popupControllerFactory) {
   if (popupControllerFactory == null)
   {
      throw new global::System.ArgumentNullException("popupControllerFactory");
   }
   this.popupControllerFactory = popupControllerFactory;
} // NotificationScreenFactory(IPopupControllerFactory)

private global::NormeRex.PlugIns.Notifications.IPopupControllerFactory PopupControllerFactory { get {
return this.popupControllerFactory;
} }

/// <summary>
/// The stream is captured and not disposed here, so it must stay readable until the screen is
/// shown.
/// </summary>
public global::NormeRex.Desktop.Controls.INotificationScreen Create(System.IO.Stream imageStream) {
return new global::SplashScreenSupport.NotificationScreen(new global::System.Func<global::NormeRex.PlugIns.Notifications.IPopupController<SplashScreen>>(delegate() {
   return this.PopupControllerFactory.Create<SplashScreen>(new global::System.Func<SplashScreen>(delegate() {
      SplashScreen splashScreen = new SplashScreen();
      // Each window reads the same stream, so it is rewound before each read when it can seek.
      if (imageStream.CanSeek)
      {
         imageStream.Position = 0;
      }
      BitmapImage image = NotificationScreenFactory.LoadImage(imageStream);
      splashScreen.SetImage(image);
      return splashScreen;
   }));
}));
}

/// <summary>
/// BeginInit and EndInit bracket StreamSource, so decoding starts from the stream's current
/// position.
/// </summary>
private static BitmapImage LoadImage(System.IO.Stream imageStream) {
   BitmapImage image = new BitmapImage();
   image.BeginInit();
   image.StreamSource = imageStream;
   image.EndInit();
   return image;
}

} // NormeRex.Desktop.Controls.NotificationScreenFactory
} // global::NormeRex.Desktop.Controls
namespace NormeRex.Desktop.Controls {
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Media;
using global::System.Windows.Media.Imaging;
using global::System.Windows.Navigation;
using global::System.Windows.Shapes;
using global::System.Windows.Input;
using global::System.Threading;
using global::System.Threading.Tasks;
using global::System.Windows.Threading;
using global::NormeRex.PlugIns.Notifications;

/// <summary>
/// SplashScreen.xaml の相互作用ロジック
/// </summary>
public partial class SplashScreen : global::System.Windows.Window, global::NormeRex.PlugIns.Notifications.IPopup {
public event global::NormeRex.PlugIns.Notifications.PopupEventHandler Shown;

public new event global::NormeRex.PlugIns.Notifications.PopupEventHandler Closed;

public SplashScreen() {
   this.InitializeComponent();
   this.Topmost = false;
}

private bool isClosed;

private bool IsClosed { get {
return this.isClosed;
} set {
   this.isClosed = value;
}

}

private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
this.DragMove();
}

public void SetImage(System.Windows.Media.ImageSource image) {
this.logoImage.Source = image;
}

/// <summary>
/// On the window's own thread the update runs at once. From any other thread it is queued with
/// BeginInvoke, and this returns before the text changes.
/// </summary>
public void UpdateMessage(string content) {
   System.Action action = delegate() {
      // Topmost is set only for the update and cleared again, which restores the constructor's
      // non-topmost state.
      this.Topmost = true;
      this.messageText.Text = content;
      this.messageText.UpdateLayout();
      this.Topmost = false;
      // Lets the new text render even if the UI thread stays busy afterwards.
      this.DoEvents();
   };
   if (object.ReferenceEquals(this.Dispatcher.Thread, Thread.CurrentThread))
   {
      action();
      return;
   }
   this.Dispatcher.BeginInvoke(action, new object[0]);
}

/// <summary>
/// Runs a nested dispatcher frame that ends when a Render-priority item executes, so queued layout
/// and drawing at that priority or higher runs first.
/// </summary>
private void DoEvents() {
   DispatcherFrame frame = new DispatcherFrame();
   Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action(delegate() {
      frame.Continue = false;
   }));
   Dispatcher.PushFrame(frame);
} // DoEvents()

/// <summary>
/// Queues Close without waiting, and does nothing once OnClosed has run.
/// </summary>
public void RequestClose() {
   if (this.IsClosed)
   {
      return;
   }
   this.Dispatcher.BeginInvoke(new System.Action(this.Close), new object[0]);
} // RequestClose()

/// <summary>
/// The task completes after Close has run on the dispatcher, or at once if the window is already
/// closed.
/// </summary>
public global::System.Threading.Tasks.Task RequestCloseAsync() {
   if (!this.IsClosed)
   {
      return this.Dispatcher.InvokeAsync(new System.Action(this.Close)).Task;
   }
   return global::System.Threading.Tasks.Task.CompletedTask;
}

private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
   global::NormeRex.PlugIns.Notifications.PopupEventHandler shown = this.Shown;
   if (shown == null)
   {
      return;
   }
   shown.Invoke(this);
} // OnLoaded

/// <summary>
/// IsClosed is set first, so a Closed handler that calls RequestClose gets a no-op. This Closed
/// hides Window.Closed, which base.OnClosed still raises.
/// </summary>
protected override void OnClosed(System.EventArgs e) {
   this.IsClosed = true;
   base.OnClosed(e);
   global::NormeRex.PlugIns.Notifications.PopupEventHandler handler = this.Closed;
   if (handler == null)
   {
      return;
   }
   handler.Invoke(this);
} // OnClosed(EventArgs)

void NormeRex.PlugIns.Notifications.IPopup.Show() {
   this.Show();
} // global::NormeRex.PlugIns.Notifications.IPopup.Show()

} // NormeRex.Desktop.Controls.SplashScreen
} // global::NormeRex.Desktop.Controls
