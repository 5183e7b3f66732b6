using System.Windows;

namespace NormeRex.Desktop.RackLayoutEditor.Control
{
    /// <summary>
    /// The routed event data of the editor's preview toggle (see PreviewToggledRoutedEventHandler).
    /// </summary>
    public class PreviewToggleRoutedEventArgs : RoutedEventArgs
    {
    }
}
