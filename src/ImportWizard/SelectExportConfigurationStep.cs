/*
 * Backs a wizard step that lists the current export configurations under numbered display names
 * and lets the user run them all, delete them all, or go on to a format step for a new or existing
 * configuration. Each option flag setter calls UpdateCanCompleteState, which enables Finish only
 * for "perform all" or "remove all" and enables Next only when Finish is off. Finish runs the
 * chosen bulk operation, which reports failure through an out message: a non-empty message
 * navigates to a failure step, otherwise the wizard closes. The name helpers turn each
 * configuration's target type, XSLT options or plug-in location into a readable label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;

using NormeRex;
using NormeRex.Common.Desktop;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Reporting;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Packages;
using NormeRex.ReportXmlConversion;
using NormeRex.Types;

namespace ImportWizard
{
    class ExportWizardStepViewModel : ExportStepBase
    {
        /// <summary>
        /// Built once in the constructor with ToArray, so display names and positions reflect the
        /// configurations present at that moment.
        /// </summary>
        private readonly IReadOnlyList<NamedExportConfiguration> _NamedExportConfigurations;

        /// <summary>
        /// Used as a position in exportContext.Configurations by DoMoveNext; an out-of-range value
        /// yields null there through ElementAtOrDefault. The setter raises no change notification.
        /// </summary>
        private int _selectedNamedExportConfigurationIndex;

        private bool _isNewExportConfigurationSelected;
        private bool _isExistingExportConfigurationSelected;
        private bool _isRemoveAllDefinedExportConfigurationsSelected;
        /// <summary>
        /// Starts true so that a fresh step matches CanComplete = true set in the constructor.
        /// </summary>
        private bool _isPerformAllDefinedExportsConfigurationSelected = true;

        public ExportWizardStepViewModel(IDependencyContainer container) : base(container)
        {
            IsBackButtonAvailable = false;
            IsNextButtonAvailable = true;
            IsCancelButtonAvailable = false;
            IsFinishButtonAvailable = true;
            CanComplete = true;

            // Runs after the base constructor, which must already have made exportContext
            // available; an unknown target type throws here and aborts construction.
            _NamedExportConfigurations = GetNamedExportConfigurations().ToArray();

            FinishCommand = new RelayCommand(OnFinishCommandExecuted);
        }

        public IReadOnlyList<NamedExportConfiguration> NamedExportConfigurations { get { return _NamedExportConfigurations; } }

        public int SelectedNamedExportConfigurationIndex
        {
            get { return _selectedNamedExportConfigurationIndex; }
            set { _selectedNamedExportConfigurationIndex = value; }
        }

        public bool IsPerformAllDefinedExportsConfigurationSelected
        {
            get { return _isPerformAllDefinedExportsConfigurationSelected; }
            set
            {
                _isPerformAllDefinedExportsConfigurationSelected = value;
                UpdateCanCompleteState();
                RaisePropertyChanged(nameof(IsPerformAllDefinedExportsConfigurationSelected));
            }
        }

        public bool IsCreateNewExportConfigurationSelected
        {
            get { return _isNewExportConfigurationSelected; }
            set
            {
                _isNewExportConfigurationSelected = value;
                UpdateCanCompleteState();
                RaisePropertyChanged(nameof(IsCreateNewExportConfigurationSelected));
            }
        }

        public bool IsEditExistingExportConfigurationSelected
        {
            get { return _isExistingExportConfigurationSelected; }
            set
            {
                _isExistingExportConfigurationSelected = value;
                UpdateCanCompleteState();
                RaisePropertyChanged(nameof(IsEditExistingExportConfigurationSelected));
            }
        }

        public bool IsRemoveAllDefinedExportConfigurationsSelected
        {
            get { return _isRemoveAllDefinedExportConfigurationsSelected; }
            set
            {
                _isRemoveAllDefinedExportConfigurationsSelected = value;
                UpdateCanCompleteState();
                RaisePropertyChanged(nameof(IsRemoveAllDefinedExportConfigurationsSelected));
                // The count text is raised as changed together with the flag so the view refreshes
                // it whenever the remove option is toggled.
                RaisePropertyChanged(nameof(RemoveAllExportsNotificationMessage));
            }
        }

        public string RemoveAllExportsNotificationMessage
        {
            // Pluralizes on the count: 1 gives "1 export configuration", 0 or 3 give "0 export
            // configurations" and "3 export configurations".
            get { return string.Format("{0} export configuration{1}", NamedExportConfigurations.Count(), (NamedExportConfigurations.Count() == 1) ? "" : "s"); }
        }

        /// <summary>
        /// Only the perform-all and remove-all flags enter this formula; the create-new and
        /// edit-existing flags matter only later in DoMoveNext. CanMoveNext returns the negation of
        /// CanComplete, so Finish and Next are never enabled together.
        /// </summary>
        void UpdateCanCompleteState()
        {
            var canComplete = IsPerformAllDefinedExportsConfigurationSelected || IsRemoveAllDefinedExportConfigurationsSelected;
            CanComplete = canComplete;
            UpdateCanMoveNext();
        }

        IEnumerable<NamedExportConfiguration> GetNamedExportConfigurations()
        {
            // Numbering is 1-based from the sequence position: a first configuration targeting PDF
            // becomes "1. PDF".
            return exportContext.Configurations.Select((ec, i) => new NamedExportConfiguration(string.Format("{0}. {1}", i + 1, GetExportConfigurationName(ec)), ec));
        }

        string GetExportConfigurationName(ExportConfiguration ec)
        {
            // Fixed target types map to constant labels; XSLT and plug-in targets need
            // per-configuration details, and any other value throws.
            switch (ec.ExportSettings.TargetType)
            {
                case ResultsExportTargetType.PDF:
                    return "PDF";
                case ResultsExportTargetType.XlsWorkbook:
                    return "Excel XLS (for Excel 97-2003)";
                case ResultsExportTargetType.XlsxWorkbook:
                    return "Excel XLSX (for Excel 2007 and later)";
                case ResultsExportTargetType.DOC:
                    return "Word DOC (for Word 97-2003)";
                case ResultsExportTargetType.DOCX:
                    return "Word DOCX (for Word 2007 and later)";
                case ResultsExportTargetType.XML:
                    return "XML";
                case ResultsExportTargetType.XSLT:
                    return GetXmlTransformTypeName(ec);
                case ResultsExportTargetType.PlugIn:
                    return GetPluginName(ec);
                default:
                    throw new ArgumentOutOfRangeException("TargetType");
            }
        }

        string GetXmlTransformTypeName(ExportConfiguration ec)
            {
                // Fallback order: the description of a matching preconfigured export, then a name
                // built from the custom XSLT location, then the generic XSLT label.
                var name = GetPrecofiguredXmLTransformName(ec);
                return name ?? GetCustomXMLTransformName(ec) ?? "XML Transform (via XSLT 1.0)";
            }

            string GetPrecofiguredXmLTransformName(ExportConfiguration ec)
            {
                var exportListData = exportContext.Settings.CustomExports;
                var exportConfigXsltFileName = ec.ExportSettings?.XsltOptions?.PreconfiguredOptionXSLTFileName;
                if (!string.IsNullOrEmpty(exportConfigXsltFileName))
                {
                    // A preconfigured entry matches only when both its XSLT file name and its file
                    // extension equal the configuration's; no match gives a null description and
                    // the caller falls through to the custom name.
                    var selectedExportData = exportListData
                                            .FirstOrDefault(ed => ed.XSLTFileName == ec.ExportSettings?.XsltOptions?.PreconfiguredOptionXSLTFileName
                                                            && ed.FileExtension == ec.ExportSettings?.XsltOptions?.XsltExtention);
                    return selectedExportData?.Description;
                }
                else
                    return null;
            }

            string GetCustomXMLTransformName(ExportConfiguration ec)
            {
                var customLocation = ec.ExportSettings?.XsltOptions?.XsltCustomLocation;
                if (!string.IsNullOrEmpty(customLocation))
                {
                    var exportTypeName = "XML Transform (via XSLT 1.0)";
                    // For a custom location "transforms/report.xsl" the label becomes "XML
                    // Transform (via XSLT 1.0) - report.xsl".
                    return GetLocationAndFileExtensionBasedName(exportTypeName, ec.ExportSettings?.XsltOptions?.XsltCustomLocation);
                }

                return null;
            }

            string GetPluginName(ExportConfiguration ec)
            {
                string location = ec.ExportSettings?.ExportPluginOptions?.ExportPluginCustomLocation;

                // Without a custom plug-in location the plain "Export Plug-In" label is returned;
                // otherwise the plug-in file name is appended in the same "type - file" form.
                if(!string.IsNullOrEmpty(location))
                {
                    var exportTypeName = "Export Plug-In";
                    return GetLocationAndFileExtensionBasedName(exportTypeName, ec.ExportSettings.ExportPluginOptions.ExportPluginCustomLocation);
                }

                return "Export Plug-In";
            }

            string GetLocationAndFileExtensionBasedName(string exportTypeName, string customLocation)
            {
                // Only the last path segment is kept, so the directory part of the location never
                // appears in the label.
                var fileName = Path.GetFileName(customLocation);
                return string.Format("{0} - {1}", exportTypeName, fileName);
            }

        protected override bool CanMoveNext()
        {
            return !CanComplete;
        }

        protected override void DoMoveNext()
        {
            // The chosen configuration is applied only when editing an existing one; creating a
            // new one applies null. The format step is then entered.
            exportContext.Apply(
                IsEditExistingExportConfigurationSelected
                ? exportContext.Configurations.
                    ElementAtOrDefault(SelectedNamedExportConfigurationIndex)
                : null);

            RaiseNavigatingTo(new FormatStep(Container, true));
        }

        void OnFinishCommandExecuted()
        {
            // If neither bulk flag is set, the message stays empty and the wizard simply closes.
            string finalMessage = string.Empty;

            if (IsPerformAllDefinedExportsConfigurationSelected)
                PerformAllDefinedExports(out finalMessage);

            else if (IsRemoveAllDefinedExportConfigurationsSelected)
                RemoveAllDefinedExportConfigurations(out finalMessage);

            if(!string.IsNullOrEmpty(finalMessage))
            {
                // The message is escaped before being wrapped as rich text, and the failure step
                // is shown without its online button.
                var errorDetails = new ErrorDetails(RichTextMessage.CreateEscaped(finalMessage)) { HideOnlineButton = true };
                RaiseNavigatingTo(StepFactory.CreateFailure(errorDetails));
            }
            else
                RaiseClosing(true);

        }

        void PerformAllDefinedExports(out string finalMessage)
        {
            finalMessage = null;

            // Prefers the current results version and falls back to the package's latest results;
            // if neither exists the report path passed to each export is null.
            var currentResultsVersion = DataHub.CurrentResultsVersion ??
                                        Package.Results?.Latest;

            var reportPath = currentResultsVersion?.ReportFilePath;

            foreach (var ec in exportContext.Configurations)
            {
                try
                {
                    // An audit trail entry for the export operation is recorded before the export
                    // is attempted.
                    EnhancedSecurity.AddAuditTrailEntryOperation(ec.ExportSettings.GetOperation());

                    var options = new ExportRequest(ec.ExportSettings, ec.ConfigPath, reportPath, true, true, TargetType.Export, false);
                    var exportMessage = Reporting.ExportReport(options);
                    finalMessage = RichTextMessageToTextConverter.ToText(exportMessage.ErrorMessage);

                    // The loop stops at the first export that reports an error (HasError is true
                    // when the message is empty), so later configurations are not run then.
                    if (!exportMessage.HasError)
                        break;
                }
                catch (Exception exc)
                {
                    // The display name is found by reference equality against the constructor
                    // snapshot; a configuration not in that snapshot leaves the name null, giving
                    // empty quotes in the message.
                    var configName = NamedExportConfigurations.FirstOrDefault(nc => nc.Config == ec)?.Name;
                    Log.Debug("Failed to perform \"" + configName + " export\".", exc);
                    finalMessage = "Failed to perform \"" + configName + " export\".";
                    break;
                }
            }
        }

        /// <summary>
        /// Deletes, for each configuration path, its protocol content, the XSL transform and the
        /// export plug-in whose names ReportingHelper derives from that path.
        /// </summary>
        void RemoveAllDefinedExportConfigurations(out string finalMessage)
        {
            finalMessage = null;

            foreach (var ec in exportContext.Configurations)
            {
                try
                {
                    Log.Debug("Trying to delete \"" + ec.ConfigPath + "\" export config.", null);
                    Package.DeleteProtocolContent(ec.ConfigPath);
                    Log.Debug("File \"" + ec.ConfigPath + "\" deleted.", null);

                    Package.DeleteXslTransform(ReportingHelper.GetXsltName(ec.ConfigPath));
                    Package.DeleteExportPlugin(ReportingHelper.GetExportPluginName(ec.ConfigPath));
                }
                catch (Exception exc)
                {
                    Log.Error("Failed to remove \"" + ec.ConfigPath + "\" export configuration.", exc);
                    finalMessage = "Failed to remove \"" + ec.ConfigPath + "\" export configuration. Please proceed to the application log for further information.";
                    // The first failing deletion ends the method, so later configurations are left
                    // in place and the package is not saved.
                    return;
                }
            }

            // Reached only after every deletion succeeded; the package is flagged as edited and
            // saved, and a failure here is reported through the same out message.
            try
            {
                DataHub.RaisePackageEdited(false, false, false);
                DataHub.Save(false);
            }
            catch (Exception exc)
            {
                Log.Error("Failed to save the export configurations.", exc);
                finalMessage = "Failed to save the export configurations. Please proceed to the application log for further information.";
            }
        }
    }

    /// <summary>
    /// Pairs a display label with its configuration; Config is compared by reference when an export
    /// failure needs the label.
    /// </summary>
    class NamedExportConfiguration
    {
        readonly string _name;
        readonly ExportConfiguration _config;

        public NamedExportConfiguration(string name, ExportConfiguration config)
        {
            _name = name;
            _config = config;
        }

        public string Name { get { return _name; } }
        public ExportConfiguration Config { get { return _config; } }
    }
}
