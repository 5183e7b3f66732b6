/*
 * Declares the contract for a notification screen that is shown asynchronously, updated with
 * message text, closed and disposed, and the factory that builds one from an image stream.
 */
namespace NormeRex.Desktop.Controls {
using global::System;
using global::System.Windows;
using global::System.Threading.Tasks;

public interface INotificationScreen : global::System.IDisposable {
global::System.Windows.Window Window { get; }
global::System.Threading.Tasks.Task Show();
void UpdateMessage(string content);
void Close();
}

} // global::NormeRex.Desktop.Controls

namespace NormeRex.Desktop.Controls {
using global::System;
using global::System.IO;
using global::System.Windows;

public interface INotificationScreenFactory {
INotificationScreen Create(System.IO.Stream imageStream);
}

} // global::NormeRex.Desktop.Controls
