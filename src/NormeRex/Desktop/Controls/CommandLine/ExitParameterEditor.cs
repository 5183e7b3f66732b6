using System;

using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Represents a View Model for an <see cref="AnalysisCommandLineParameterEditorView"/> used to exit.
    /// </summary>
    public class ExitParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="ExitParameterEditor"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">One of the arguments to this method is a <see langword="null"/> value.</exception>
        public ExitParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters)
            : base(container, parameters)
        {
            this.IsEnabled = this.UpdateEnabled();
            // Exit is forced on when disabled, since with no app window or with auto-login the
            // program must exit afterwards.
            this._isIncluded = this.IsEnabled ? parameters.Exit : true;
        }

        protected override void OnIsIncludedChanged() => this.Parameters.Exit = this.IsIncluded;

        public override void Update()
        {
            this.IsEnabled = this.UpdateEnabled();

            if (this.IsEnabled)
            {
                return;
            }

            // Setting this through the property writes Exit true and raises ParametersUpdated,
            // unlike the constructor's direct field write.
            this.IsIncluded = true;
        }

        private bool UpdateEnabled() => !this.Parameters.NoAppWin && !this.Parameters.AutoLogin;
    }
}
