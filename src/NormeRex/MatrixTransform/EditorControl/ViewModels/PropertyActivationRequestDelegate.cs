/*
 * Signature for requesting activation of a named property on a configuration.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal delegate void PropertyActivationRequestDelegate(ConfigurationViewModelBase sender, string propertyName);
}
