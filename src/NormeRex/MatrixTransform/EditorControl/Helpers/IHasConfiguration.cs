/*
 * Lets internal types expose the configuration view model they hold.
 */
using NormeRex.MatrixTransform.EditorControl.ViewModels;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    internal interface IHasConfiguration
    {
        ConfigurationViewModelBase Configuration { get; }
    }
}
