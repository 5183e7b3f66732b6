using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Adds an editor experience for printing the currently selected assay data.
    /// </summary>
    public class PrintParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">The dependency injection container (cannot be null).</param>
        /// <param name="parameters">The parameters object to modify (cannot be null).</param>
        public PrintParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) :
            base(container, parameters)
        {
            // print to software client is enabled when files will be calculated by the application
            IsEnabled = Parameters.Calculate;

            // initialize current selection
            _isIncluded = Parameters.Calculate && parameters.Print;
        }
          
        /// <summary>
        /// Invoked when the IsIncluded value has changed (false to true or true to false). This method
        /// is intended to be overridden for special UI scenarios (such as rule dependency reset etc). If
        /// this method is overridden then the base class functionality should be called FIRST. If this
        /// method is not called then UI will not respond to the change (if ever applicable at all).
        /// </summary>
        protected override void OnIsIncludedChanged() =>
            // convey editor account for printing
            Parameters.Print = IsIncluded;

        /// <summary>
        /// Updates internal state with regards to the enablement of editor controls
        /// (ex., UI that is shown based off of certain initialization framework properties).
        /// </summary>
        public override void Update()
        {
            // print to software client is enabled when files will be calculated by the application
            IsEnabled = Parameters.Calculate;

            // only print if calculating, if no calculation has been requested
            // then we uncheck any print commands that would otherwise be input.
            if (Parameters.Calculate == false)
                IsIncluded = false;
        }
    }
}
