/*
 * Backs the auto-login option of the command-line parameter editor and mirrors its included state
 * into Parameters.AutoLogin. The option is offered only when the security client reports explicit
 * authentication with anonymous access allowed; Update clears it otherwise, and an optional rule
 * requires auto-login to come with another operation.
 */
using System;
using System.Linq.Expressions;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Reporting;
using NormeRex.PlugIns.Validation;
using NormeRex.Desktop.Security;
using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Represents a View Model for an <see cref="AnalysisCommandLineParameterEditorView"/> used to auto-login.
    /// </summary>
    public class AutoLogInParameterEditor : ParameterEditorBase
    {
        private readonly ISecurityManagerClient _securityClient;

        /// <summary>
        /// Initialises a new instance of the <see cref="AutoLogInParameterEditor"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">One of the arguments to this method is a <see langword="null"/> value.</exception>
        public AutoLogInParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters, bool ruleValidationAvailable)
            : base(container, parameters)
        {
            this._securityClient = this.Container.Resolve<ISecurityManagerClient>();
            // The same as requiring both flags. It is read once here, so Update does not pick up
            // later changes to the security settings.
            this.IsAvailable = this.EnhancedSecurity.ExplicitAuthentication
                ? this.EnhancedSecurity.IsAnonymousAllowed
                : false;

            this.IsEnabled = true;
            // Set on the field so that construction neither writes Parameters nor raises
            // ParametersUpdated.
            this._isIncluded = parameters.AutoLogin;

            if (!ruleValidationAvailable)
            {
                return;
            }

            // Example: AutoLogin ticked with no import, no report format and Calculate off fails
            // with the message; turning Calculate on satisfies it.
            Expression<Func<bool>> expression = () => this.IsIncluded;
            var rules = new IValidationRule[]
            {
                new ValidationRule(
                    condition: () =>
                        !this.IsIncluded
                        || this.Parameters.IsContainerIDsImportSet
                        || this.Parameters.IsTweaksImportSet
                        || this.Parameters.IsRawDataImportSet
                        || this.Parameters.IsSampleIDsImportSet
                        || this.Parameters.ReportFormat != ReportFormat.None
                        || this.Parameters.Calculate,
                    errorMessageCallback: () => "* Please specify operation such as import, analyse and export."),
            };
            this.AddRule(expression, rules);
        }

        private ISecurityManagerClient EnhancedSecurity => this._securityClient;

        public override void Update()
        {
            this.RaisePropertyChanged(nameof(this.IsIncluded));

            if (this.IsAvailable)
            {
                return;
            }

            // Goes through the setter, so Parameters.AutoLogin becomes false and subscribers are
            // notified; ExitParameterEditor reads that flag to decide whether exit can be edited.
            this.IsIncluded = false;
        }

        protected override void OnIsIncludedChanged() => this.Parameters.AutoLogin = this.IsIncluded;
    }
}
