/*
 * Derives edit and calculation permissions from the lock state of two signature paths that the
 * package content supplies. All eight flags stay false until Refresh is called. Each Refresh
 * queries both lock states, recomputes every flag, then raises PermissionsChanged so listeners can
 * read the new values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Signatures;

namespace NormeRex.Desktop.Analysis.Core
{
	[SuppressMessage("ReSharper", "JoinDeclarationAndInitializer")]
	public class ProtocolOperationsPermissions : IProtocolOperationsPermissions
	{
		private readonly IElectronicSignatures _signatures;
		private readonly IAssayPackageContent _content;

		public ProtocolOperationsPermissions(IElectronicSignatures signatures, IAssayPackageContent content)
		{
			_signatures = signatures ?? throw new ArgumentNullException(nameof(signatures));
			_content = content ?? throw new ArgumentNullException(nameof(content));
		}

		private IElectronicSignatures ElectronicSignatures => _signatures;
		private IAssayPackageContent Content => _content;

		public bool CanModifyInputData { get; private set; }
		public bool CanModifyNotes { get; private set; }
		public bool CanModifyQualityControlSettings { get; private set; }
		public bool CanModifyMatrixTransformConfiguration { get; private set; }
		public bool CanModifyScripts { get; private set; }
		public bool CanModifyTemplates { get; private set; }
		public bool CanModifyResultsVersions { get; private set; }
		public bool CanCalculate { get; private set; }

		public event EventHandler PermissionsChanged;

		private void OnPermissionsChanged()
		{
			// Copying the handler to a local means an unsubscribe between the null check and the
			// call cannot cause a null invocation.
			var handler = PermissionsChanged;
			handler?.Invoke(this, EventArgs.Empty);
		}

		public void Refresh()
		{
			// Input data, notes, versions and calculation require unlocked results;
			//	QC settings, matrix transform config, scripts and templates also require an unlocked protocol.

			bool isProtocolLocked = !ElectronicSignatures.GetIsLocked(Content.GetProtocolSignaturesPath());
			// Each local is the negation of GetIsLocked for its path, so it is true when that
			// signatures path is not locked.
			bool isResultsLocked = !ElectronicSignatures.GetIsLocked(Content.GetResultsSignaturesPath());

			CanModifyInputData = isResultsLocked;
			CanModifyNotes = isResultsLocked;
			// These four need both locals true; for example, a locked protocol path with an
			// unlocked results path leaves them false while input data, notes, versions and
			// calculation stay true.
			CanModifyMatrixTransformConfiguration = isProtocolLocked && isResultsLocked;
			CanModifyScripts = isProtocolLocked && isResultsLocked;
			CanModifyQualityControlSettings = isProtocolLocked && isResultsLocked;
			CanModifyTemplates = isProtocolLocked && isResultsLocked;
			CanModifyResultsVersions = isResultsLocked;
			CanCalculate = isResultsLocked;

			// Raised on every Refresh, even when no flag changed value.
			OnPermissionsChanged();
		}
	}
}
