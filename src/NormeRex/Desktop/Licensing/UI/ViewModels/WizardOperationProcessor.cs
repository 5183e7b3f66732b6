namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    using NormeRex.Desktop.Licensing.Common;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents a the delegate type for the operation processors.
    /// </summary>
    /// <param name="error">
    /// The error that is produced by the method.
    /// </param>
    /// <returns>
    /// The next view model.
    /// </returns>
    internal delegate WizardStepViewModelBase WizardOperationProcessor(out string error);
}
