namespace NormeRex.PlugIns.Notifications
{
    /// <summary>
    /// Provides a method that handles state change events sent by a popup.
    /// </summary>
    /// <param name="sender">The popup that sent the event.</param>
    public delegate void PopupEventHandler(IPopup sender);
}
