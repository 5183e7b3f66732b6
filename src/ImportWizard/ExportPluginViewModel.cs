using System.IO;
using System.Windows;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Reporting;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Export wizard step for a plug-in export: the plug-in file the user chooses, or else the plug-in stored with the
    /// protocol for this configuration. Next goes on to the summary.
    /// </summary>
    internal class ExportPluginViewModel : ExportStepBase
    {
        public ExportPluginViewModel(IDependencyContainer container)
            : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            IsCancelButtonAvailable = false;
            IsFinishButtonAvailable = false;

            // The format step clears only a custom path, so options kept from a saved configuration stay.
            if (exportContext.Configuration.ExportPluginOptions == null)
                exportContext.Configuration.ExportPluginOptions = new ResultsExportExportPluginOptions();
        }

        /// <summary>The plug-in file chosen (the view sets it only to an existing file).</summary>
        public string ExportPluginCustomPath
        {
            get { return exportContext.Configuration.ExportPluginOptions.ExportPluginCustomLocation; }
            set
            {
                exportContext.Configuration.ExportPluginOptions.ExportPluginCustomLocation = value;
                RaisePropertyChanged(() => ExportPluginCustomPath);
            }
        }

        protected override void DoMoveNext()
        {
            var options = exportContext.Configuration.ExportPluginOptions;
            if (File.Exists(ExportPluginCustomPath))
            {
                options.ExportPluginLocation = ResultsExportExportPluginOptionsExportPluginLocation.Custom;
            }
            else if (!string.IsNullOrEmpty(Package.Protocol.GetInProtocolExportPluginPath(exportContext.ConfigName)))
            {
                options.ExportPluginLocation = ResultsExportExportPluginOptionsExportPluginLocation.ExportPluginInProtocol;
            }
            else
            {
                MessageBoxManager.Show("Please specify export plugin file.", "Export Wizard", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            RaiseNavigatingTo(StepFactory.Create<ExportSummaryStep>());
        }
    }
}
