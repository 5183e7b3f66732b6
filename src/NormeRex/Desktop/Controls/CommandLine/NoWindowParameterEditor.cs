using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Adds an editor experience supporting the use of no application window.
    /// </summary>
    public class NoWindowParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">The dependency injection container (cannot be null).</param>
        /// <param name="parameters">The parameters object to modify (cannot be null).</param>
        public NoWindowParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) :
            base(container, parameters)
        {
            // enable the command line option to use no application window
            IsEnabled = true;

            // initialize current selection
            IsIncluded = parameters.NoAppWin;
        }

        /// <summary>
        /// Invoked when the IsIncluded value has changed (false to true or true to false). This method
        /// is intended to be overridden for special UI scenarios (such as rule dependency reset etc). If
        /// this method is overridden then the base class functionality should be called FIRST. If this
        /// method is not called then UI will not respond to the change (if ever applicable at all).
        /// </summary>
        protected override void OnIsIncludedChanged() =>
            // assign flag for the selected option
            Parameters.NoAppWin = IsIncluded;
    }
}
