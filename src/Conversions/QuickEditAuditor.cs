using NormeRex.Data.Xml;
using NormeRex.Desktop.QuickProtocolEditor.Models;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Conversions
{
    /// <summary>
    /// Collects pending macro and standard-curve edits keyed by name and writes them to the audit
    /// trail as one entry per kind when flushed.
    /// </summary>
    internal class QuickEditAuditor
    {
        private const string MacroValuePathFormat = "/MatrixTransformAnalysis/Macros/Macro[{0}]/@Value";
        private const string ConcentrationsPathFormat = "/MatrixTransformAnalysis/Transforms/Transform[{0}]/Settings/StandardCurveFit/@Concentrations";
		private List<MatrixTransformAnalysisMacro> macros;
        private List<ScfModel> scfModels;
        /// <summary>
		/// Enhanced security manager.
		/// </summary>
		private readonly ISecurityManagerClient securityManager;
        /// <summary>
		/// Changed macros.
		/// </summary>
        private readonly Dictionary<string, string> changedMacros = new Dictionary<string, string>();
        /// <summary>
		/// Changed STD curves.
		/// </summary>
        private readonly Dictionary<string, string> changedScfs = new Dictionary<string, string>();

        /// <summary>
        /// Creates <see cref="QuickEditAuditor"/>
        /// </summary>
        /// <param name="container">Dependency container.</param>
        public QuickEditAuditor(IDependencyContainer container)
        {
            // A null container and a container that resolves no security manager both end in
            // ArgumentNullException.
            this.securityManager = container?.Resolve<NormeRex.Desktop.Security.ISecurityManagerClient>() ?? throw new ArgumentNullException(nameof(this.EnhancedSecurity));
        }

        /// <summary>
		/// Gets enhanced security instance.
		/// </summary>
		public ISecurityManagerClient EnhancedSecurity => this.securityManager;

        /// <summary>
        /// Initiates macros.
        /// </summary>
        /// <param name="mtaMacros">Macros to change.</param>
        public void SetMacros(List<MatrixTransformAnalysisMacro> mtaMacros) => this.macros = mtaMacros;

        /// <summary>
        /// Initiates STD curves from model.
        /// </summary>
        /// <param name="scfModels">STD curves model to change.</param>
        public void SetScfModels(List<ScfModel> scfModels) => this.scfModels = scfModels;

        /// <summary>
        /// Initializes changed macro value.
        /// </summary>
        /// <param name="key">Macro name.</param>
        /// <param name="value">New macro value.</param>
        public void RecordMacroChange(string key, string value) => this.changedMacros[key] = value;

        /// <summary>
        /// Initializes changed STD curve value.
        /// </summary>
        /// <param name="key">STD curve name.</param>
        /// <param name="value">New STD curve value.</param>
        public void RecordScfChange(string key, string value) => this.changedScfs[key] = value;

        /// <summary>
        /// Update audit trail.
        /// </summary>
        public void FlushChanges()
        {
            // Macros are flushed before standard curves, so their audit entries are added in that
            // order. The change dictionaries are not cleared here, so a second flush records the
            // same changes again.
            this.AddMacroAuditEntry();
            this.AddScfAuditEntry();
        }

        /// <summary>
        /// Adds an entry to the audit trail when macros were changes.
        /// </summary>
        private void AddMacroAuditEntry()
        {
            // With no changed macros, no audit entry is written at all.
            if (!this.changedMacros.Any())
            {
                return;
            }

            StringBuilder builder = new StringBuilder();
            foreach (var change in this.changedMacros)
            {
                // If the macro list was never set or holds no macro of that name, the entry is
                // still written, with an empty Before value.
                MatrixTransformAnalysisMacro mainMacro = this.macros?.FirstOrDefault(macro => macro.Name.Equals(change.Key));
                // IndexOf of a missing macro gives -1, and a null list gives -1 through the
                // fallback below; either way the path is written as Macro[0].
                int? index = this.macros?.IndexOf(mainMacro);
                AppendAttributeChange(builder, MacroValuePathFormat, nameof(MatrixTransformAnalysisMacro.Value), index ?? -1, mainMacro?.Value, change.Value);
            }

			this.EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditXml, builder.ToString().TrimEnd());
        }

        /// <summary>
        /// Adds an entry to the audit trail when STD curves were changes.
        /// </summary>
        private void AddScfAuditEntry()
        {
            if (!this.changedScfs.Any())
            {
                return;
            }

            StringBuilder builder = new StringBuilder();
            foreach (var change in this.changedScfs)
            {
                // Curves are matched by name only, so with duplicate names the first one wins.
                ScfModel scfModel = this.scfModels?.FirstOrDefault(model => model.Name.Equals(change.Key));
                int? index = this.scfModels?.IndexOf(scfModel);
                // The old value is read only when the transform settings are standard-curve fit
                // settings; otherwise Before is empty.
                string oldValue = (scfModel?.Transform?.Settings?.Item as StandardCurveFitSettings)?.Concentrations;
                AppendAttributeChange(builder, ConcentrationsPathFormat, nameof(StandardCurveFitSettings.Concentrations), index ?? -1, oldValue, change.Value);
            }

            this.EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditTransforms, builder.ToString().TrimEnd());
        }

        /// <summary>
        /// Writes one change block of four lines. The zero-based index is turned into a one-based
        /// XPath position, so index 2 gives Macro[3].
        /// </summary>
        private void AppendAttributeChange(StringBuilder builder, string pathFormat, string attributeName, int index, string oldValue, string newValue)
        {
            _ = builder.AppendLine(("Attribute Changed: " + string.Format(pathFormat, index + 1)));
            _ = builder.AppendLine(("Before: " + attributeName + "=\"" + oldValue + "\""));
            _ = builder.AppendLine(("After: " + attributeName + "=\"" + newValue + "\""));
            // The blank line separates blocks; the caller's TrimEnd removes the one after the last
            // block.
            _ = builder.AppendLine();
        }
    }
}
