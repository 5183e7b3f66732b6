namespace NormeRex.Desktop.Dialogs
{
    /// <summary>
    /// Marks a wizard step that is not kept for backward navigation: the wizard does not return to it with Back
    /// (progress, warning and failure steps).
    /// </summary>
    public interface IForwardOnlyWizardStep
    {
    }
}
