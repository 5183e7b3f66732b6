/*
 * Backs the wizard step where the user picks the XSLT transform for a results export, either the
 * transform stored in the protocol or a custom file. The constructor reads the saved choices from
 * exportContext.Configuration, and the setters and DoMoveNext write them back to it. The test
 * commands build a transformed report from a copy of that configuration and open it in Explorer,
 * the default application or Notepad, so testing leaves the saved settings unchanged. Navigation
 * to ExportSummaryStep happens only after ValidateInput passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Reporting;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;

namespace ImportWizard
{
	class XsltExportStep : ExportStepBase
	{
		private readonly string protocolXsltPath;

		private bool protocolContainsXlst;
		private bool isReuseXsltChecked;
		private bool isCustomLocationChecked;
		private string xsltCustomLocation;
		private bool copyToProtocolChecked;
		private TestMethod selectedTestMethod;
		private List<TestMethod> testMethods;
		private readonly RelayCommand testCommand;
		private readonly RelayCommand browseCommand;

		public XsltExportStep(IDependencyContainer container)
			: base(container)
		{
			IsBackButtonAvailable = true;
			IsNextButtonAvailable = true;
			IsCancelButtonAvailable = false;
			IsFinishButtonAvailable = false;

			ProtocolContainsXlst = true;
			IsCustomLocation = false;
			IsXsltInProtocol = true;

			// XsltOptions must exist before the lines below read XsltCustomLocation and
			// XsltLocation from it.
			if (exportContext.Configuration.XsltOptions == null)
				exportContext.Configuration.XsltOptions = new ResultsExportXsltOptions();

			// A saved custom path is restored only if the file is still on disk.
			if (File.Exists(exportContext.Configuration.XsltOptions.XsltCustomLocation))
				XsltCustomLocation = exportContext.Configuration.XsltOptions.XsltCustomLocation;

			protocolXsltPath = ReportingHelper.GetInProtocolXslTransformPath(Package.Protocol, exportContext.ConfigName);
			// Reusing the protocol transform needs both a non-empty path and CanReuseXslt.
			ProtocolContainsXlst = !String.IsNullOrEmpty(protocolXsltPath) && exportContext.CanReuseXslt;

			// For other target types IsXsltInProtocol keeps the true value set above, so the
			// custom option starts off.
			if (exportContext.Configuration.TargetType == ResultsExportTargetType.XSLT)
			{
				IsXsltInProtocol = ProtocolContainsXlst && exportContext.Configuration.XsltOptions.XsltLocation == ResultsExportXsltOptionsXsltLocation.ResultsExportXsltInProtocol;
			}

			IsCustomLocation = !IsXsltInProtocol;
			testCommand = new RelayCommand(Test, false);
			browseCommand = new RelayCommand(CommandLocationTap, false);

			InitializeTestMethods();
		}

		public bool ProtocolContainsXlst { get { return protocolContainsXlst; } set { protocolContainsXlst = value; RaisePropertyChanged(() => ProtocolContainsXlst); } }
		public bool IsXsltInProtocol { get { return isReuseXsltChecked; } set { isReuseXsltChecked = value; RaisePropertyChanged(() => IsXsltInProtocol); } }
		public bool IsCustomLocation { get { return isCustomLocationChecked; } set { isCustomLocationChecked = value; RaisePropertyChanged(() => IsCustomLocation); } }
		/// <summary>
		/// The field always takes the value, but the configuration only receives paths of existing
		/// files. DoMoveNext repeats this check.
		/// </summary>
		public string XsltCustomLocation { get { return xsltCustomLocation; } set { xsltCustomLocation = value; if (File.Exists(xsltCustomLocation)) exportContext.Configuration.XsltOptions.XsltCustomLocation = xsltCustomLocation; RaisePropertyChanged(() => XsltCustomLocation); } }
		public bool IsCopyToProtocolChecked { get { return copyToProtocolChecked; } set { copyToProtocolChecked = value; RaisePropertyChanged(() => IsCopyToProtocolChecked); } }
		public TestMethod SelectedTestMethod { get { return selectedTestMethod; } set { selectedTestMethod = value; RaisePropertyChanged(() => SelectedTestMethod); } }
		public List<TestMethod> TestMethods { get { return testMethods; } }
		public RelayCommand TestCommand { get { return testCommand; } }
		public RelayCommand BrowseCommand { get { return browseCommand; } }

		private void CommandLocationTap()
		{
			string xsltTransformationFile;

			if (FileDialog.TryOpenFile(AssayData.XsltFolderPath, out xsltTransformationFile))
				XsltCustomLocation = xsltTransformationFile;
		}

		private void InitializeTestMethods()
		{
			testMethods = new List<TestMethod>
			{
				new TestMethod
				{
					Description = "In Export Folder", TestAction = TestExporterFolder
				},
				new TestMethod
				{
					Description = "With Default Application", TestAction = TestDefaultApplication
				},
				new TestMethod
				{
					Description = "With Notepad", TestAction = TestNotepad
				}
			};
		}

		private void Test()
		{
			// Does nothing when no test method is selected.
			SelectedTestMethod?.TestAction();
		}

		private void TestNotepad()
		{
			string reportPath = CreateTransformedReport();
			if (!string.IsNullOrEmpty(reportPath))
			{
				Process.Start("notepad.exe", $"\"{reportPath}\"");
			}
		}

		private void TestDefaultApplication()
		{
			string reportPath = CreateTransformedReport();
			if (!string.IsNullOrEmpty(reportPath))
			{
				Process.Start(reportPath);
			}
		}

		private void TestExporterFolder()
		{
			string reportPath = CreateTransformedReport();
			if (!string.IsNullOrEmpty(reportPath))
			{
				// The /select switch makes Explorer open the folder with the report file
				// highlighted.
				Process.Start("explorer.exe", $"/select, \"{reportPath}\"");
			}
		}

		/// <summary>
		/// Returns null when validation fails, and otherwise the export's output path or an empty
		/// string after a message. Each caller treats null and empty alike and then opens nothing.
		/// </summary>
		private string CreateTransformedReport()
		{
			if (!ValidateInput() || !ValidateReportFile())
				return null;

			// Works on a copy so that the test export does not change the wizard's configuration.
			var resultsExport = exportContext.Configuration.CreateCopy();
			CopyTransformationToExporterCatalog(resultsExport);

			var reportFilePath = Package.Results.Latest.ReportFilePath;
			var parameters = new ExportRequest(resultsExport, exportContext.ConfigName, reportFilePath, false, false, NormeRex.ReportXmlConversion.TargetType.Export, false);
			ExportOutcome result = Reporting.ExportReport(parameters);
			if (result.HasError)
				return result.OutputFilePath;

			ShowMessage(result.ErrorMessage);
			return string.Empty;
		}

		private bool ValidateReportFile()
		{
			if (!String.IsNullOrEmpty(Package.Results.Latest.ReportFilePath))
				return true;

			ShowMessage("Report file does not exist.");
			return false;
		}

		/// <summary>
		/// Chooses by IsCustomLocation, while DoMoveNext chooses by IsXsltInProtocol. The
		/// constructor sets the two as opposites.
		/// </summary>
		private void CopyTransformationToExporterCatalog(ResultsExport resultsExport)
		{
			if (IsCustomLocation)
			{
				resultsExport.XsltOptions.XsltLocation = ResultsExportXsltOptionsXsltLocation.Custom;
				resultsExport.XsltOptions.XsltCustomLocation = XsltCustomLocation;
			}
			else
			{
				resultsExport.XsltOptions.XsltLocation = ResultsExportXsltOptionsXsltLocation.ResultsExportXsltInProtocol;
			}
		}

		protected override void DoMoveNext()
		{
			exportContext.Configuration.XsltOptions.XsltLocation = IsXsltInProtocol
				? ResultsExportXsltOptionsXsltLocation.ResultsExportXsltInProtocol
				: ResultsExportXsltOptionsXsltLocation.Custom;

			// Copy-to-protocol overrides the choice above and marks the transform as in-protocol,
			// but only when the custom file exists.
			if (IsCopyToProtocolChecked)
			{
				if (File.Exists(XsltCustomLocation))
					exportContext.Configuration.XsltOptions.XsltLocation = ResultsExportXsltOptionsXsltLocation.ResultsExportXsltInProtocol;
			}

			if (!String.IsNullOrEmpty(XsltCustomLocation))
			{
				if (File.Exists(XsltCustomLocation))
					exportContext.Configuration.XsltOptions.XsltCustomLocation = XsltCustomLocation;
			}

			// The configuration is already updated above, even when validation fails and the step
			// stays put.
			if (ValidateInput())
				RaiseNavigatingTo(new ExportSummaryStep(Container));
		}

		/// <summary>
		/// With the custom option, a path must be set and must point to an existing file. Otherwise
		/// the protocol must hold a transform path. For example, an empty protocol path with the
		/// custom option off fails with the same prompt as an empty custom path.
		/// </summary>
		private bool ValidateInput()
		{
			if (IsCustomLocation)
			{
				if (String.IsNullOrEmpty(XsltCustomLocation))
				{
					ShowMessage("Please specify XSLT transformation file.");
					return false;
				}

				if (!File.Exists(XsltCustomLocation))
				{
					ShowMessage("XSLT transformation file does not exist.");
					return false;
				}

				return true;
			}

			if (String.IsNullOrEmpty(protocolXsltPath))
			{
				ShowMessage("Please specify XSLT transformation file.");
				return false;
			}

			return true;
		}

		private void ShowMessage(string message)
		{
			MessageBoxManager.Show(message, "Export Wizard", MessageBoxButton.OK, MessageBoxImage.Warning);
		}

		/// <summary>
		/// Pairs a label with the action the test command runs for it.
		/// </summary>
		internal class TestMethod
		{
			public string Description { get; set; }
			public Action TestAction { get; set; }
		}
	}
}
