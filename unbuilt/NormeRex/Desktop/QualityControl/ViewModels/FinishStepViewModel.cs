/*
 * Final step of the quality control wizard: it lets the user choose whether to add the QC content
 * to the report and whether to save the settings to a ".qc.xml" file. The constructor seeds both
 * choices from the shared wizard context. Validation rules on the path apply only while saving is
 * on. Finish writes the choices back into the context, serializes the settings when requested,
 * sets IsSaved and closes the wizard.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Windows;

namespace NormeRex.Desktop.QualityControl.ViewModels
{
	public class FinishStepViewModel : QualityControlWizardStepViewModelBase
	{
		private bool addQCToReport;

		private bool saveToFile;

		private string qcFilePath;

		public bool AddQCToReport
		{
			get
			{
				return addQCToReport;
			}
			set
			{
				addQCToReport = value;
				RaisePropertyChanged(() => AddQCToReport);
			}
		}

		public bool SaveToFile
		{
			get
			{
				return saveToFile;
			}
			set
			{
				saveToFile = value;
				RaisePropertyChanged(() => SaveToFile);
				// QCFilePath is re-raised because all of its rules depend on SaveToFile, so
				// turning saving off or on changes whether the path is in error.
				RaisePropertyChanged(() => QCFilePath);
			}
		}

		public string QCFilePath
		{
			get
			{
				return qcFilePath;
			}
			set
			{
				qcFilePath = value;
				RaisePropertyChanged(() => QCFilePath);
			}
		}

		public bool IsAddToReportAvailable => _context.IsOpenedFromMAA;

		public FinishStepViewModel(QualityControlWizardContext context)
			: base(context)
		{
			base.IsFinishButtonAvailable = true;
			base.IsBackButtonAvailable = true;
			base.FinishCommand = new RelayCommand(FinishCommandExecute);
			AddRules();
			bool addQCContentToReport;
			// A stored preference is restored only for a temporary QC path whose setting was
			// explicitly specified; in every other case the checkbox starts unchecked.
			if (_context.IsQCTempPath && _context.Settings.AddQCContentToReportSpecified)
			{
				addQCContentToReport = _context.Settings.AddQCContentToReport;
			}
			else
			{
				addQCContentToReport = false;
			}
			AddQCToReport = addQCContentToReport;
			if (string.IsNullOrEmpty(_context.QCFilePath))
			{
				// With no path in the context, SaveToFile stays false and QCFilePath stays null.
				return;
			}
			SaveToFile = !_context.IsQCTempPath;
			// A temporary path is never shown, so the user must enter a path before saving.
			QCFilePath = (_context.IsQCTempPath ? string.Empty : _context.QCFilePath);
		}

		private void AddRules()
		{
			RuleWithErrorCache qCFilePathRule = new RuleWithErrorCache(() => !SaveToFile, delegate
			{
				return FilePathHelper.TryValidateFilePath(QCFilePath, false, false, out string message) ? null : message;
			});
			List<KeyValuePair<Func<bool>, Func<string>>> rules = new List<KeyValuePair<Func<bool>, Func<string>>>();
			// Each rule passes whenever saving is off. The extension check is case-sensitive, so
			// "a.QC.XML" fails.
			rules.Add(new KeyValuePair<Func<bool>, Func<string>>(() => !SaveToFile || !string.IsNullOrEmpty(QCFilePath), () => "* Please provide a valid path to a file."));
			rules.Add(new KeyValuePair<Func<bool>, Func<string>>(() => !SaveToFile || (QCFilePath?.EndsWith(".qc.xml") ?? false), () => string.Format("* Please specify a file with '{0}' extension.", ".qc.xml")));
			rules.Add(qCFilePathRule.GetRuleEntry());
			AddRule(() => QCFilePath, rules);
		}

		private void FinishCommandExecute()
		{
			if (HasErrors)
			{
				MessageBox.Show(Error, "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			_context.Settings.AddQCContentToReport = AddQCToReport;
			// The Specified flag mirrors the value, so an unchecked box is stored as unspecified.
			_context.Settings.AddQCContentToReportSpecified = AddQCToReport;
			if (SaveToFile)
			{
				try
				{
					EnhancedSecurity.ImpersonateSerialize(QCFilePath, _context.Settings.FromCurrentToInvariant());
					_context.QCFilePath = QCFilePath;
					_context.IsSaved = true;
				}
				catch (Exception ex)
				{
					Logger.Write.Error(string.Format("Failed to save quality control settings to file: {0}.", QCFilePath), ex);
					MessageBox.Show(string.Format("Failed to create file {0}.\n{1}", Path.GetFileName(QCFilePath), ex.Message), "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Hand);
					_context.IsSaved = false;
					// The method returns before RaiseClosing, so the wizard stays open after a
					// failed save.
					return;
				}
			}
			else
			{
				_context.IsSaved = false;
			}
			RaiseClosing();
		}

		protected override void BackCommandExecute()
		{
			QCFilePath = string.Empty;
			base.BackCommandExecute();
		}
	}
}
