/*
 * Wraps a popup controller so the splash window is created lazily and its message is kept while no
 * window exists. The controller delegate runs on the first Show. UpdateMessage always stores the
 * text and forwards it only when a window exists. Show replays the stored text once the controller
 * has shown, so a message set before showing is not lost. Close closes the controller and swaps in
 * the shared ControllerHolder value.
 */
namespace SplashScreenSupport {
using global::System;
using global::System.Collections.Generic;
using global::System.Windows;
using global::NormeRex.Desktop.Controls;
using global::NormeRex.PlugIns.Notifications;
using global::System.Threading.Tasks;
internal class NotificationScreen : global::NormeRex.Desktop.Controls.INotificationScreen {
private readonly global::System.Func<global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen>> controllerFactory;

public NotificationScreen(global::System.Func<global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen>> controllerFactory) {
   if (controllerFactory == null)
   {
      throw new global::System.ArgumentNullException("controllerFactory");
   }
   this.controllerFactory = controllerFactory;
} // NotificationScreen(Func<IPopupController<SplashScreen>>)

private global::System.Func<global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen>> ControllerFactory { get {
return this.controllerFactory;
} }

private global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen> controller;

private global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen> Controller { get {
return this.controller;
} set {
   this.controller = value;
}

}

public global::System.Windows.Window Window { get {
   global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen> controller = this.Controller;
   if (controller == null)
   {
      return null;
   }
   return controller.Popup;
} }

private string currentMessage;

private string CurrentMessage { get {
return this.currentMessage;
} set {
   this.currentMessage = value;
}

}

/// <summary>
/// Returns early once a controller exists, so repeated calls create no second window.
/// </summary>
public async global::System.Threading.Tasks.Task Show() {
   if (this.Controller != null)
   {
      return;
   }
   this.Controller = this.ControllerFactory.Invoke();
   await this.Controller.Show();
   // Replays the message stored while no window existed.
   this.UpdateMessage(this.CurrentMessage);
}

public void UpdateMessage(string content) {
this.CurrentMessage = content;
   global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen> controller = this.Controller;
   if (controller == null)
   {
      return;
   }
   // Popup may be null, and then only the stored message changes.
   controller.Popup?.UpdateMessage(content);
}

public void Close() {
   if (this.Controller == null)
   {
      return;
   }
   this.Controller.Close();
   this.Controller = global::SplashScreenSupport.ControllerHolder.NullController;
}

public void Dispose() {
   // After Close, this disposes the ControllerHolder value rather than the closed controller.
   global::System.IDisposable disposable = this.Controller;
   if (disposable == null)
   {
      return;
   }
   disposable.Dispose();
}

} // NotificationScreen
} // global::SplashScreenSupport
