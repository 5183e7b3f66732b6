/*
 * Lets the user map spreadsheet cells to metadata after the cell-selection step. A configuration
 * view model is seeded with the raw files and any earlier cell metadata from the import
 * configuration. Next hands the actual import to a progress step as a callback. That callback
 * either returns the following wizard step or returns null with an error message for the progress
 * step to show.
 */
using System.Linq;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Dialogs.Helpers;
using NormeRex.Desktop.Wizard.Steps;
using System;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class ExcelMetaImportStepViewModel : ProtocolWizardStepViewModelBase
    {
        private readonly MetaDataConfigurationViewModel _metaDataConfigurationViewModel;

        public ExcelMetaImportStepViewModel(ProtocolWizardContext context)
            : base(context)
        {
            _metaDataConfigurationViewModel = new MetaDataConfigurationViewModel(
                context.RawFilesSelection, context.ImportConfig != null ? context.ImportConfig.CellsMeta : null);
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            NextCommand = new RelayCommand(NextCommandExecute);
        }

        public MetaDataConfigurationViewModel MetaDataConfiguration
        {
            get { return _metaDataConfigurationViewModel; }
        }


        private void NextCommandExecute()
        {
            RaiseNavigatingTo(new ProgressStepViewModel(_context, OnMetaDataImported));
        }

        /// <summary>
        /// Runs under the progress step. It stores the metadata configuration, stops with its
        /// validation message if there is one, then reads the metadata into the context. It picks
        /// the protocol browser variant the same way ExcelImportStepViewModel does. Any exception
        /// is logged and returned as a message with no next step.
        /// </summary>
        private WizardStepViewModelBase OnMetaDataImported(out string errorMessage)
        {
            try
            {
                _context.CellsMeta = MetaDataConfiguration.GetMetaConfiguration(out errorMessage);
                if (string.IsNullOrEmpty(errorMessage) == false)
                {
                    // CellsMeta has already been overwritten here even though the configuration
                    // was rejected.
                    return null;
                }

                var metaData = MetaDataConfiguration.GetMetaData(_context.CellsMeta, _context.ParseSettings);
                _context.CustomMetaData = metaData.ToArray();

                return _context.IsDimensionsSet
                           ? ThreadingHelper.CreateWizardStepInUIThread<ProtocolBrowserStepViewModel2>(_context, true)
                           : ThreadingHelper.CreateWizardStepInUIThread<ProtocolBrowserStepViewModel>(_context, true);
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Error when importing metadata.", ex);
                errorMessage = string.Format("Error when importing metadata.\n{0}", ex.Message);
                return null;
            }
        }
    }
}
