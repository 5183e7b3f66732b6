using System;
using System.Linq.Expressions;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Reporting;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Represents a View Model for an <see cref="AnalysisCommandLineParameterEditorView"/> used to calculate.
    /// </summary>
    public class CalculateParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="CalculateParameterEditor"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">One of the arguments to this method is a <see langword="null"/> value.</exception>
        public CalculateParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters)
            : base(container, parameters)
        {
            this.IsEnabled = true;
            // The field is written directly so that reading the initial value does not trigger
            // OnIsIncludedChanged or an update notification.
            this._isIncluded = parameters.Calculate;
        }

        protected override void OnIsIncludedChanged() => this.Parameters.Calculate = this.IsIncluded;
    }
}
