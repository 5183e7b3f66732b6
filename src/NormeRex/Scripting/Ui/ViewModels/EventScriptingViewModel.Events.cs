namespace NormeRex.Scripting.Ui.ViewModels;

public partial class EventScriptingViewModel
{
    /// <summary>
    /// Whether the selected event has a script file in the selected scope.
    /// </summary>
    public bool EventExists => SelectedEventPath != null;

    /// <summary>
    /// The notice under the selectors shows when the selected file cannot be parsed, or when the
    /// selected event has a script in both scopes (both run, in the order <see cref="MessageText"/> tells).
    /// </summary>
    private bool GetIsOrderNotificationVisible()
    {
        if (!CanProcessEvent)
            return true;

        return SelectedEventType != null && TypeExist(SelectedEventType.Name) && TypeExist(SelectedEventType.Name, true);
    }
}
