using System;
using System.IO;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Reporting;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Last export wizard step: Finish stores the export configuration in the protocol under its name (with the XSLT
    /// it takes from the XSLT folder or from a file copied into the protocol) and saves the package.
    /// </summary>
    internal class ExportSummaryStep : ExportStepBase
    {
        public ExportSummaryStep(IDependencyContainer container)
            : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = false;
            IsCancelButtonAvailable = false;
            IsFinishButtonAvailable = true;
            CanComplete = true;

            FinishCommand = new RelayCommand(FinishExport);
        }

        private void FinishExport()
        {
            try
            {
                Log.Debug("Saving \"" + exportContext.ConfigName + "\" export config.");
                Package.AddOrUpdateProtocolContent(exportContext.ConfigName, ModelSerializer.SerializeToString(exportContext.Configuration));

                var xsltPath = GetXsltToStore(exportContext.Configuration);
                if (xsltPath != null)
                    Package.UpdateXsltTransformFile(xsltPath, ReportingHelper.GetXsltName(exportContext.ConfigName));

                DataHub.RaisePackageEdited(false, false, false);
                DataHub.Save();
            }
            catch (Exception ex)
            {
                Log.Error("Failed to save the export settings. Details:\r\n", ex);
                RaiseNavigatingTo(StepFactory.CreateFailure(new ErrorDetails("Failed to save the export settings. Please proceed to the application log for further information.")
                {
                    HideOnlineButton = true
                }));

                return;
            }

            RaiseClosing(true);
        }

        /// <summary>
        /// The XSLT the protocol is to hold for an XSLT export, which reads it from the protocol: a preconfigured one
        /// from the XSLT folder, or the custom file copied in; null when the protocol's own is kept or none is used.
        /// </summary>
        private string GetXsltToStore(ResultsExport configuration)
        {
            var options = configuration.XsltOptions;
            if (configuration.TargetType != ResultsExportTargetType.XSLT || options == null)
                return null;

            if (options.XsltLocation == ResultsExportXsltOptionsXsltLocation.XsltFolder && !string.IsNullOrEmpty(options.PreconfiguredOptionXSLTFileName))
                return Path.Combine(AssayData.XsltFolderPath, options.PreconfiguredOptionXSLTFileName);

            if (options.XsltLocation == ResultsExportXsltOptionsXsltLocation.ResultsExportXsltInProtocol && File.Exists(options.XsltCustomLocation))
                return options.XsltCustomLocation;

            return null;
        }
    }
}
