/*
 * Builds the export wizard step where the user picks an output format: raw XML, an export plug-in,
 * plain XSLT, or one of the configured custom XSLT transforms. The constructor fills a sorted list
 * of choices from the lazy GetExportFormats iterator and preselects the entry that matches the
 * previous export configuration. On Next, GetNextStep reads the selected entry and writes the
 * chosen target type and options into the shared exportContext.Configuration. It then hands off to
 * a DestinationStep; with no selection, a message box is shown instead.
 */
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;
using NormeRex.QualityControl;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NormeRex.Common;
using System.Windows;

namespace ImportWizard
{
    /// <summary>
    /// ExportFormatStep
    /// </summary>
    internal class ExportFormatStep : ExportStepBase
    {
        /// <summary>
        /// Holds one entry per format the current user may use, sorted once in the constructor; the
        /// XAML presumably binds to it through ExportFormats.
        /// </summary>
        readonly ObservableList<ResultsExport> _exportFormats;
        readonly bool _isCustomExportAvailable;
        readonly RelayCommand _upgradeLicenseCommand;

        public ExportFormatStep(IDependencyContainer dependencyContainer)
            : base(dependencyContainer)
        {
            // Read once per step instance, so a licence change during the wizard is not seen until
            // the step is rebuilt.
            _isCustomExportAvailable = LicenseValidator.HasFeature(Features.CustomExport);

            _upgradeLicenseCommand = new RelayCommand(ExecuteUpgradeLicense);

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            IsCancelButtonAvailable = false;
            IsFinishButtonAvailable = false;

            // Ordinal sorting compares character codes, so "Export Plug-In" comes before "XML",
            // which comes before "XML Transform (via XSLT 1.0)" because it is a prefix of it.
            // Custom transform descriptions are interleaved by the same rule rather than kept
            // after the built-in entries.
            var orderedExportFormats = GetExportFormats().OrderBy(efvm => efvm.Description,
                StringComparer.Ordinal);
            _exportFormats = new ObservableList<ResultsExport>(orderedExportFormats);
            // Must run after _exportFormats is assigned, since it searches ExportFormats to pick
            // the preselected item.
            FillDefaultsForReuseOrDefaultSelectionItem();
        }

        /// <summary>
        /// Gets the export formats.
        /// </summary>
        public ObservableList<ResultsExport> ExportFormats
        {
            get
            {
                return _exportFormats;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is custom export available.
        /// </summary>
        public bool IsCustomExportAvailable
        {
            get
            {
                return _isCustomExportAvailable;
            }
        }

        /// <summary>
        /// Gets the upgrade license command.
        /// </summary>
        public RelayCommand UpgradeLicenseCommand { get { return _upgradeLicenseCommand; } }

        /// <summary>
        /// Restores the previous selection from exportContext.Configuration by matching its
        /// TargetType. If nothing matches, or there is no configuration, it falls back to the first
        /// entry in sorted order. If the list is empty, nothing is selected.
        /// </summary>
        private void FillDefaultsForReuseOrDefaultSelectionItem()
        {
            Box<ResultsExport> item = null;
            if (exportContext.Configuration != null)
            {
                switch (exportContext.Configuration.TargetType)
                {
                    case ResultsExportTargetType.XML:
                        item = ExportFormats.FirstOrDefault(exportOption => exportOption.TargetObject.TargetType == ResultsExportTargetType.XML);
                        break;

                    // Three cases follow. A stored preconfigured name means a custom transform was
                    // used, so the entry with the same XsltCustomLocation and extension is chosen.
                    // Stored options without that name mean plain XSLT, so the entry with no
                    // custom location is chosen. With no options at all, the first XSLT entry in
                    // sorted order is taken.
                    case ResultsExportTargetType.XSLT:
                        // select preconfigured xslt option
                        if (!string.IsNullOrEmpty(exportContext.Configuration.XsltOptions?.PreconfiguredOptionXSLTFileName))
                            item = ExportFormats.FirstOrDefault(exportOption =>
                                exportOption.TargetObject.XsltOptions?.XsltCustomLocation == exportContext.Configuration.XsltOptions.PreconfiguredOptionXSLTFileName
                                && exportOption.TargetObject.XsltOptions?.XsltExtention == exportContext.Configuration.XsltOptions.XsltExtention);
                        else if (exportContext.Configuration?.XsltOptions != null)
                            item = ExportFormats.FirstOrDefault(exportOption =>
                                exportOption.TargetObject.TargetType == ResultsExportTargetType.XSLT
                                && string.IsNullOrEmpty(exportOption.TargetObject.XsltOptions?.XsltCustomLocation));
                        else
                            item = ExportFormats.FirstOrDefault(exportOption => exportOption.TargetObject.TargetType == ResultsExportTargetType.XSLT);
                        break;

                    case ResultsExportTargetType.PlugIn:
                        item = ExportFormats.FirstOrDefault(exportOption => exportOption.TargetObject.TargetType == ResultsExportTargetType.PlugIn);
                        break;

                }
            }

            // Also reached when a previously used custom transform was dropped because its file is
            // gone, so the selection falls back rather than staying empty.
            if (item == null)
            {
                item = ExportFormats.FirstOrDefault();
            }

            if (item != null)
                item.IsSelected = true;
        }


        /// <summary>
        /// Executes the upgrade license
        /// </summary>
        private void ExecuteUpgradeLicense()
        {
            // Only opens the licence page; IsCustomExportAvailable is not refreshed afterwards.
            LicenseValidator.DisplayUpdateLicensePage();
        }

        /// <summary>
        /// Gets the export formats.
        /// </summary>
        /// <returns></returns>
        IEnumerable<Box<ResultsExport>> GetExportFormats()
        {
            // if user has permissions - XML
            if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataXML, false, false))
            {
                // Each entry carries a fresh ResultsExport with ExportOnCalculation and OpenReport
                // off; only TargetType, and for custom transforms XsltOptions, distinguish them.
                yield return new Box<ResultsExport>()
                {
                    TargetObject = new ResultsExport()
                    {
                        ExportOnCalculation = false,
                        OpenReport = false,
                        TargetType = ResultsExportTargetType.XML
                    },
                    Description = "XML"
                };
            }

            // if user has permissions - Export Plugin
            if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataPlugIn, false, false))
            {
                yield return new Box<ResultsExport>()
                {
                    TargetObject = new ResultsExport()
                    {
                        ExportOnCalculation = false,
                        OpenReport = false,
                        TargetType = ResultsExportTargetType.PlugIn
                    },
                    Description = "Export Plug-In"
                };
            }

            // if user has permissions - XSLT
            if (!EnhancedSecurity.CanPerformOperation(Operations.ExportDataXSLT, false, false))
                yield break;

            // If the XSLT permission check fails, the yield break above ends enumeration, so
            // neither this entry nor any custom transform is listed.
            yield return new Box<ResultsExport>()
            {
                TargetObject = new ResultsExport()
                {
                    ExportOnCalculation = false,
                    OpenReport = false,
                    TargetType = ResultsExportTargetType.XSLT
                },
                Description = "XML Transform (via XSLT 1.0)"
            };

            //add all configured custom XML transformations
            var customExports = exportContext.Settings.CustomExports;
            if (customExports != null)
            {
                // The counter is incremented before the file check, so a skipped transform still
                // uses up a number. With three settings where the second file is missing, the
                // listed ones get ids 1 and 3.
                int customExportId = 0;
                foreach (var customExportSettings in customExports)
                {
                    ResultsExport export = CreateCustomExportSettings(customExportSettings, ++customExportId);
                    if (export == null) //case where custom XML transform was selected in Reuse/Default But is no longer in the XML Transform folder
                        continue;

                    yield return new Box<ResultsExport>()
                    {
                        TargetObject = export,
                        Description = customExportSettings.Description,
                        IsSelected = false
                    };
                }
            }
        }

        /// <summary>
        /// Returns null when the file cannot be found in AssayData.XsltFolderPath; the caller skips
        /// such entries. Path.Combine returns XSLTFileName unchanged if it is already a rooted
        /// path.
        /// </summary>
        ResultsExport CreateCustomExportSettings(ExportWizardSettingsExport customExportSettings, int customExportId)
        {
            //If XSLT file no longer exists in the specified custom XML transform folder, remove the transform from the list
            string fileName = System.IO.Path.Combine(AssayData.XsltFolderPath, customExportSettings.XSLTFileName);
            if (!System.IO.File.Exists(fileName))
                return null;

            // PreconfiguredOptionXSLTFileName holds only the numeric id here, used as a non-empty
            // marker for a custom entry. The file name goes in XsltCustomLocation, and
            // SetCustomXsltExportWizardSettings copies it into the saved configuration.
            return new ResultsExport()
            {
                ExportOnCalculation = false,
                OpenReport = false,
                TargetType = ResultsExportTargetType.XSLT,
                XsltOptions = new ResultsExportXsltOptions()
                {
                    PreconfiguredOptionXSLTFileName = customExportId.ToString(),
                    XsltExtention = customExportSettings.FileExtension,
                    XsltCustomLocation = customExportSettings.XSLTFileName
                }
            };
        }

        /// <summary>
        /// Determines whether the specified can move next.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified can move next; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CanMoveNext()
        {
            // Next is enabled only when the custom-export licence feature is present, whatever
            // entry is selected.
            return IsCustomExportAvailable;
        }

        /// <summary>
        /// Does the move next.
        /// </summary>
        protected override void DoMoveNext()
        {
            // A null step means no entry was selected, since every known target type leads to a
            // DestinationStep.
            IWizardStep step = GetNextStep();
            if (step != null)
            {
                RaiseNavigatingTo(step);
            }
            else
            {
                MessageBoxManager.Show("Please select export format.", "Export Wizard", MessageBoxButton.OK, MessageBoxImage.Information, null, null);
            }
        }

        /// <summary>
        /// Gets the next step.
        /// </summary>
        /// <returns></returns>
        IWizardStep GetNextStep()
        {
            ResultsExport selectedExport = ExportFormats.GetSelected();
            // With nothing selected the nullable type is null, so the switch falls to default and
            // returns null.
            ResultsExportTargetType? type = selectedExport?.TargetType;
            switch (type)
            {
                case ResultsExportTargetType.XML:
                    {
                        return SetRawXmlExportWizardSettings();
                    }
                case ResultsExportTargetType.PlugIn:
                    {
                        return SetExportPluginExportWizardSettings();
                    }
                case ResultsExportTargetType.XSLT:
                    {
                        return SetCustomXsltExportWizardSettings(selectedExport);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Expects exportContext.Configuration to be non-null; it is dereferenced without a check.
        /// </summary>
        private IWizardStep SetCustomXsltExportWizardSettings(ResultsExport selectedExport)
        {
            // Computed before the configuration is overwritten below; afterwards it would read the
            // new values. Reuse is allowed only when the previous export was plain XSLT, not a
            // custom transform.
            bool canReuseXslt = exportContext.Configuration.TargetType == ResultsExportTargetType.XSLT &&
                                string.IsNullOrEmpty(exportContext.Configuration.XsltOptions?.PreconfiguredOptionXSLTFileName);

            // populate export location directly
            exportContext.Configuration.TargetType = ResultsExportTargetType.XSLT;
            exportContext.Configuration.ExportPluginOptions = null;
            // Both option blocks are cleared first, so choosing the plain XSLT entry leaves
            // XsltOptions null and only a custom entry rebuilds it.
            exportContext.Configuration.XsltOptions = null;
            if (!string.IsNullOrEmpty(selectedExport.XsltOptions?.PreconfiguredOptionXSLTFileName)) //default option selected?
            {
                // The stored PreconfiguredOptionXSLTFileName is the transform's file name, not the
                // list id. FillDefaultsForReuseOrDefaultSelectionItem matches this value against
                // XsltCustomLocation on the next run.
                exportContext.Configuration.XsltOptions = new ResultsExportXsltOptions()
                {
                    XsltExtention = selectedExport.XsltOptions.XsltExtention,
                    PreconfiguredOptionXSLTFileName = selectedExport.XsltOptions.XsltCustomLocation,
                    XsltLocation = ResultsExportXsltOptionsXsltLocation.XsltFolder
                };
            }
            exportContext.CanReuseXslt = canReuseXslt;
            return CreateDestinationStep();
        }

        /// <summary>
        /// Keeps existing plug-in options so a previously chosen plug-in can be offered again, but
        /// drops any custom plug-in path.
        /// </summary>
        private IWizardStep SetExportPluginExportWizardSettings()
        {
            exportContext.Configuration.TargetType = ResultsExportTargetType.PlugIn;
            exportContext.Configuration.XsltOptions = null;
            if (exportContext.Configuration.ExportPluginOptions?.ExportPluginLocation == ResultsExportExportPluginOptionsExportPluginLocation.Custom)
            {
                exportContext.Configuration.ExportPluginOptions.ExportPluginCustomLocation = null;
            }
            return CreateDestinationStep();
        }

        /// <summary>
        /// Raw XML needs no extra options, so both option blocks are removed.
        /// </summary>
        private IWizardStep SetRawXmlExportWizardSettings()
        {
            exportContext.Configuration.TargetType = ResultsExportTargetType.XML;
            exportContext.Configuration.XsltOptions = null;
            exportContext.Configuration.ExportPluginOptions = null;
            return CreateDestinationStep();
        }

        /// <summary>
        /// Every format branch ends here, so all formats share the same destination step and differ
        /// only in the configuration written before it.
        /// </summary>
        IWizardStep CreateDestinationStep()
        {
            return StepFactory.Create<DestinationStep>();
        }
    }
}
