/*
 * Shows the destination page of the export wizard and sends the user to the page that fits the
 * chosen export target. The constructor sets up a TemplatedDestinationViewModel from the shared
 * export configuration. On Next, the validated destination and the append-number flag are written
 * back to the configuration. GetNextStep then picks the plug-in page, the XSLT extension page or
 * the summary, based on TargetType and any preconfigured XSLT file.
 */
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Reporting;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

namespace ImportWizard
{
    internal class DestinationStep : ExportStepBase
    {
        public DestinationStep(IDependencyContainer container) : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            IsCancelButtonAvailable = false;
            IsFinishButtonAvailable = false;

            var isExportToAnyAllowed = !EnhancedSecurity.CanPerformOperation(Operations.ExportDataAnyFolder);
            Destination = container.Resolve<TemplatedDestinationViewModel>();
            Destination.InitForExport(exportContext.Configuration, isExportToAnyAllowed);
            Destination.IsAppendNumberToFileName = exportContext.Configuration.AppendNumberToFileName;
        }

        public TemplatedDestinationViewModel Destination { get; }

        protected override void DoMoveNext()
        {
            // A null result means validation failed, so the wizard stays on this page and the
            // configuration is left unchanged.
            var d = Destination.ValidateOnSubmit();
            if (d == null)
            {
                return;
            }

            // The chained assignment stores the flag in both the configuration and the context
            // settings, so later pages and the saved settings agree.
            exportContext.Configuration.AppendNumberToFileName = exportContext.Settings.AppendNumberToFileName = Destination.IsAppendNumberToFileName;
            exportContext.Configuration.Destination = d;

            RaiseNavigatingTo(GetNextStep());
        }

        private IWizardStep GetNextStep()
        {
            // PlugIn always goes to the plug-in page. XSLT goes to extension selection only when
            // no preconfigured XSLT file is named. Every other target, and XSLT with a
            // preconfigured file, falls through to the summary.
            switch (exportContext.Configuration.TargetType)
            {
                case ResultsExportTargetType.PlugIn:
                    return StepFactory.Create<ExportPluginViewModel>();
                case ResultsExportTargetType.XSLT:
                    if (!IsPreconfiguredXsltSelected())
                    {
                        return StepFactory.Create<ExtensionSelectionStep>();
                    }

                    break;
            }

            return StepFactory.Create<ExportSummaryStep>();
        }

        private bool IsPreconfiguredXsltSelected()
        {
            // A null configuration, null XsltOptions or an empty file name all count as not
            // preconfigured.
            return !string.IsNullOrEmpty(exportContext.Configuration?.XsltOptions?.PreconfiguredOptionXSLTFileName);
        }
    }
}
