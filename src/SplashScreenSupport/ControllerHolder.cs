/*
 * Holds the shared controller that NotificationScreen.Close assigns after closing its own.
 */
namespace SplashScreenSupport {
internal sealed class ControllerHolder {
internal static global::NormeRex.PlugIns.Notifications.IPopupController<global::NormeRex.Desktop.Controls.SplashScreen> NullController;
} // ControllerHolder
} // global::SplashScreenSupport
