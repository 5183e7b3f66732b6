/*
 * Records the assay XML as a baseline, then on each later check compares the matrix-transform part
 * of that baseline with the same part of the current file and writes any difference to the
 * security audit trail. TakeSnapshot sets the baseline and has to run before CompareAndAudit. Each
 * comparison that gets past the extraction step makes the current text the new baseline, so the
 * next check reports only changes made since then. The comparison is skipped while security is off
 * or nobody is logged in, and its errors are logged rather than thrown.
 */
using System;
using System.IO;
using NormeRex;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;

namespace ImportWizard
{
    internal class ConfigurationAuditor
    {
        #region Fields

        private readonly ISecurityManagerClient _security;
        private readonly IAssayPackageContent _content;
        private readonly ILog _log;
        private readonly XmlDifferenceHelper _diff;
        /// <summary>
        /// Assay XML text that the next comparison treats as the earlier state; it stays null until
        /// TakeSnapshot runs.
        /// </summary>
        private string _snapshot;

        #endregion
        #region Constructor

        public ConfigurationAuditor(IDependencyContainer container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            _security = container.Resolve<ISecurityManagerClient>();
            _content = container.Resolve<IAssayPackageContent>();
            _log = container.Resolve<ILog>();

            _diff = new XmlDifferenceHelper();
        }

        #endregion
        #region Properties
        private ISecurityManagerClient Security => _security;

        private IAssayPackageContent Content => _content;

        private ILog Log => _log;

        private string AssayXmlFilePath => Content.Protocol.AssayXmlFilePath;

        private XmlDifferenceHelper Diff => _diff;

        private string Snapshot
        {
            get => _snapshot;
            set => _snapshot = value;
        }

        #endregion
        #region Methods

        public void TakeSnapshot() => Snapshot = ReadAssayXml();

        public void CompareAndAudit()
        {
            try
            {
                CompareWithSnapshot();
            }
            catch (Exception e)
            {
                Log.Error("Error occurred while comparing two xml files.", e);
            }
        }

        private void CompareWithSnapshot()
        {
            // Returning here leaves the snapshot untouched, so changes made while security is off
            // or no one is logged in show up in the next audited comparison.
            if (!Security.IsEnabled || !Security.IsLoggedIn)
                return;

            string current = ReadAssayXml();
            // If either text yields no matrix-transform section, the method returns before the
            // snapshot is advanced, so the old baseline stays in use.
            if (!TryGetMatrixTransformXml(Snapshot, out string previousXml) ||
                !TryGetMatrixTransformXml(current, out string currentXml))
            {
                return;
            }

            string diff = Diff.GetXmlDiff(previousXml, currentXml).ToString();
            AddAuditTrailEntry(diff);
            Snapshot = current;
        }

        private void AddAuditTrailEntry(string diff)
        {
            if (string.IsNullOrEmpty(diff))
                return;

            Security.AddAuditTrailEntryOperation("Analysis Configuration Modifications", diff);
        }

        private bool TryGetMatrixTransformXml(string assayXml, out string matrixTransformXml)
        {
            return MatrixTransformXmlHelper.TryGetMatrixTransformXmlFromAssay(assayXml, out matrixTransformXml);
        }

        private string ReadAssayXml()
        {
            string content = string.Empty;
            // The read goes through RepeatForSuccess with a count of 3; if no attempt assigns
            // content, the method returns an empty string.
            ActionExtensions.RepeatForSuccess(() => { content = File.ReadAllText(AssayXmlFilePath); }, 3);

            return content;
        }

        #endregion
    }
}
