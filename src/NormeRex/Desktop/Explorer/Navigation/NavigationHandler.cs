/*
 * Callback type for moving between steps, receiving the parameters of the step left and the step
 * entered.
 */
using System.Linq;

namespace NormeRex.Desktop.Explorer.Navigation
{
    public delegate void NavigationHandler( StepParameters from, StepParameters to);
}
