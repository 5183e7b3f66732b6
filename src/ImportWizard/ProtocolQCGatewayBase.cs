/*
 * Wraps a QC gateway for protocol quality control settings, passing existence checks and reads
 * straight through and adding an audit trail entry after each write or removal. The constructor
 * resolves the QC gateway, the package content and the security client once from the container.
 * Subclasses reach these through protected properties and decide where the "include to report"
 * choice is kept. A removal when no settings exist does nothing and writes no audit entry.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;
using System;

namespace ImportWizard
{
    internal abstract class ProtocolQCGatewayBase : IProtocolQCGateway
    {
        #region Private Fields

        private readonly IDependencyContainer _container;

        private readonly IQCGateway _qcGateway;

        private readonly IAssayPackageContent _packageContent;

        private readonly ISecurityManagerClient _securityManager;

        #endregion

        #region Constructors

        protected ProtocolQCGatewayBase(IDependencyContainer container)
        {
            // Fails at once, before any Resolve call, so that a missing container is reported by
            // name.
            if (container == null) throw new ArgumentNullException("container");

            _container = container;
            _qcGateway = container.Resolve<IQCGateway>();
            _packageContent = container.Resolve<IAssayPackageContent>();
            _securityManager = container.Resolve<ISecurityManagerClient>();
        }

        #endregion // Constructors

        #region Properties

        protected IDependencyContainer Container
        {
            get { return _container; }
        }

        protected IQCGateway QCGateway
        {
            get { return _qcGateway; }
        }

        protected IAssayPackageContent PackageContent
        {
            get { return _packageContent; }
        }

        protected ISecurityManagerClient Security
        {
            get { return _securityManager; }
        }

        #endregion

        #region ProtocolQC Members

        public bool Exists()
        {
            return QCGateway.Exists();
        }

        public QualityControl Get()
        {
            return QCGateway.Get();
        }

        /// <summary>
        /// The base version ignores includeToReport; each subclass decides how to store it.
        /// </summary>
        public virtual void Set(QualityControl qualityControl, bool includeToReport = false)
        {
            // Existence must be read before the write, because afterwards it would always be true
            // and every entry would say "edited".
            var exists = Exists();
            QCGateway.Set(qualityControl);
            Security.AddAuditTrailEntryOperation(Operations.EditProtocolQC, "Protocol QC Settings " + (!exists ? "created" : "edited") + ": " + SettingsPath);
        }

        public abstract bool IsIncludedToReport();

        /// <summary>
        /// Read from the package protocol on each use, so audit entries show the path current at
        /// that moment.
        /// </summary>
        protected string SettingsPath
        {
            get { return PackageContent.Protocol.QualityControlSettingsPath; }
        }

        public virtual void Remove()
        {
            // The early return skips both the removal and the audit entry.
            if (!Exists())
                return;

            QCGateway.Remove();
            Security.AddAuditTrailEntryOperation(Operations.EditProtocolQC, "Protocol QC Settings removed: " + SettingsPath);
        }
        #endregion
    }
}
