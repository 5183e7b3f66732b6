/*
 * Serves as the base for the quality control wizard's step view models. The constructor resolves
 * the shared QualityControlWizardContext once and keeps it in _context, while each service
 * property calls Container.Resolve again on every read.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.ReportXmlConversion;

namespace NormeRex.Desktop.QualityControl.Wizard.ViewModels
{
	public abstract class QualityControlWizardStepViewModelBase : WizardStepViewModelBase
	{
		protected QualityControlWizardStepViewModelBase(IDependencyContainer container) : base(container)
		{
			_context = Container.Resolve<QualityControlWizardContext>();
		}

		/// <summary>
		/// Nothing is cached here, so what each read returns depends on how the container registers
		/// that service.
		/// </summary>
		protected ISecurityManagerClient EnhancedSecurity => Container.Resolve<ISecurityManagerClient>();

		protected IProtectedFileOperations FileOperations => Container.Resolve<IProtectedFileOperations>();

		protected IAssayData AssayData => Container.Resolve<IAssayData>();

		protected IFileDialog FileDialog => Container.Resolve<IFileDialog>();

		protected ISandbox Sandbox => Container.Resolve<ISandbox>();

		protected IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();

		protected IXmlReportConverter ReportConverter => Container.Resolve<IXmlReportConverter>();

		protected readonly QualityControlWizardContext _context;
	}
}
