/*
 * Declares the delegate type for handlers that receive a PreviewToggleRoutedEventArgs alongside
 * the sender.
 */
namespace NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs
{
    using NormeRex.Desktop.RackLayoutEditor.Control;
    using System.Windows;

    public delegate void PreviewToggledRoutedEventHandler(object sender, PreviewToggleRoutedEventArgs e);
}
