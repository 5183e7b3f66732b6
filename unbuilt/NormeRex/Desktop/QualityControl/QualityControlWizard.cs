/*
 * Entry points that start the quality control wizard from a list of files, from a folder and
 * search pattern, or from an existing QC file. Each one builds a QualityControlWizardContext and
 * passes it to the private overload. That overload shows WizardMainWindow modally and turns the
 * outcome into a QualityControlWizardResult. The two "new" entry points check permission first.
 * The operation they check depends on IsOpenedFromMaa.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.Desktop.QualityControl.ViewModels;


namespace NormeRex.Desktop.QualityControl
{

	public static class QualityControlWizard
	{

		public static QualityControlWizardResult NewQualityControlWizard ( string[] fileNames, QualityControlWizardSettings settings )
		{
			// MVVM Light's DispatcherHelper records the dispatcher of the calling thread so that
			// later work can be marshalled back to it, which is why each entry point calls it
			// first.
			DispatcherHelper.Initialize();
			// A denied permission returns null rather than a failed result, so callers have to
			// handle both outcomes.
			if ( !EnhancedSecurity.CanPerformOperation ( settings.IsOpenedFromMaa ? Operations.EditProtocolQC : Operations.EditQCFile, true, true ) )
				return null;

			// An empty fileNames array gives a null context, which the private overload turns into
			// a failed result.
			QualityControlWizardContext context = QualityControlWizardContext.CreateContext(fileNames, settings.IsOpenedFromMaa,settings.IsMtaPlugin);
			return NewQualityControlWizard( context, settings.Owner);
		}

		public static QualityControlWizardResult NewQualityControlWizard ( string folderPath, string searchPattern, QualityControlWizardSettings settings, List<assayMatrix> currentPackageMatrices = null )
		{
			DispatcherHelper.Initialize();
			if ( !EnhancedSecurity.CanPerformOperation ( settings.IsOpenedFromMaa ? Operations.EditProtocolQC : Operations.EditQCFile, true, true ) )
				return null;

			QualityControlWizardContext context = QualityControlWizardContext.CreateContext(folderPath, searchPattern, settings.IsOpenedFromMaa, settings.IsMtaPlugin, currentPackageMatrices );
			return NewQualityControlWizard( context, settings.Owner);
		}

		public static QualityControlWizardResult OpenExistingQualityControlWizard ( 
			string qcFilePath, bool isTempPath, string folderPath, string searchPattern, QualityControlWizardSettings settings, List<assayMatrix> currentPackageMatrices = null 
		)
		{
			DispatcherHelper.Initialize();
			QualityControlWizardContext context = QualityControlWizardContext.CreateContext(qcFilePath, isTempPath, settings.IsOpenedFromMaa, settings.IsMtaPlugin, currentPackageMatrices );
			// The caller's folder and pattern are used only when the loaded file has neither set.
			// For example, if Folder is empty but Search holds a pattern, both stay as loaded.
			if ( context != null && string.IsNullOrEmpty ( context.Settings.Files.Folder ) ) {

				if ( string.IsNullOrEmpty ( context.Settings.Files.Search ) ) {

					context.Settings.Files.Folder = folderPath;
					context.Settings.Files.Search = searchPattern;
				}
			}

			return NewQualityControlWizard ( context, settings.Owner );
		}

		private static QualityControlWizardResult NewQualityControlWizard ( QualityControlWizardContext context, Window owner = null )
		{
			// The factories return a null context for empty input or an unreadable QC file.
			if ( context == null )
				return QualityControlWizardResult.CreateFailed ();

			// The step view model and the window share this same context object, so changes made
			// during the wizard can be read from it after the dialog closes.
			var mainWindow = new WizardMainWindow(new QualityControlWizardViewModel(new DataSpecificationStepViewModel(context)))
			                 	{
			                 		Owner = owner
			                 	};
			
			// ShowDialog returns a bool?, and only an explicit true counts as success; the window
			// sets it when its view model raises Closing.
			if (mainWindow.ShowDialog () == true)
				return QualityControlWizardResult.CreateSuccess(context.QCFilePath, context.Settings.AddQCContentToReport, context.Settings, context.IsSaved);
			
			return QualityControlWizardResult.CreateFailed ();
		}
	}
}
