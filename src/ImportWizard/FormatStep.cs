/*
 * Lets the user pick the export format for a results export, offering only the formats
 * EnhancedSecurity permits. The constructor fills ExportFormats, then either selects the entry
 * matching an existing export configuration or applies a new configuration with the default
 * reports path. Next maps the selected entry to a ResultsExportTargetType and goes to
 * DestinationStep. For the custom entry it goes to ExportFormatStep and leaves the configuration
 * untouched. The remove option clears every format selection, blocks Next and allows completion,
 * and FinishCommand then deletes the existing export from the package and saves it.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Reporting;
using NormeRex.Desktop.Wizard.Steps;
using System.Linq;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

 namespace ImportWizard
{
        internal class FormatStep : ExportStepBase
        {
            /// <summary>
            /// Entries appear in the order LoadExportFormats adds them, and that order decides
            /// which entry is first.
            /// </summary>
            private ObservableList<Stage2> exportFormats =
                new ObservableList<Stage2>();
            private bool isRemoveAvailable;
            private bool isRemoveSelected;
            private bool exportCertifyNotificationAvailable;

            public FormatStep(IDependencyContainer container, bool isBackButtonAvailable = false)
                : base(container)
            {
                IsBackButtonAvailable = isBackButtonAvailable;
                IsNextButtonAvailable = true;
                IsCancelButtonAvailable = false;
                // The certification notice is offered only when enhanced security is enabled and
                // the user may certify exports.
                ExportCertifyNotificationAvailable = EnhancedSecurity.IsEnabled &&
                                                     EnhancedSecurity.CanPerformOperation(Operations
                                                         .CertifyExports);

                // The handler is attached before the list is filled, so each Add resets
                // IsRemoveSelected, which also sets CanComplete to false.
                ExportFormats.CollectionChanged += OnExportFormatsChanged;
                
                // The formats must be loaded first, because LoadFromConfiguration selects among
                // the entries already in the list.
                LoadExportFormats();

                if (exportContext.Configuration != null)
                {
                    // An existing configuration means an export is being edited, so Finish (used
                    // for removal) is offered. A new export has nothing to remove.
                    IsFinishButtonAvailable = true;
                    LoadFromConfiguration();
                }
                else
                {
                    IsFinishButtonAvailable = false;
                    // The new configuration starts with the default reports path macro as its
                    // destination. It is applied to the context before the shared assignment below
                    // reads exportContext.Configuration.
                    var exportConfig = new ResultsExport
                    {
                        Destination = TargetPathManager.GetDefaultReportsFilePathMacro()
                    };

                    exportContext.Apply(new ExportConfiguration(exportConfig));
                }

                // Both branches take AppendNumberToFileName from the context settings, overriding
                // the value the loaded configuration held (the custom exports are read from the
                // settings by the later steps).
                exportContext.Configuration.AppendNumberToFileName = exportContext.Settings.AppendNumberToFileName;

                FinishCommand = new RelayCommand(FinishExport, false);
            }

            public ObservableList<Stage2> ExportFormats
            {
                get => exportFormats;
                set
                {
                    exportFormats = value;
                    RaisePropertyChanged(() => ExportFormats);
                }
            }

            public bool IsRemoveAvailable
            {
                get => isRemoveAvailable;
                private set => isRemoveAvailable = value;
            }

            /// <summary>
            /// Setting this to true clears the selection of every format, so no format and the
            /// remove choice are selected together. Next is then blocked through CanMoveNext and
            /// completion is enabled. Setting it to false disables completion again.
            /// </summary>
            public bool IsRemoveSelected
            {
                get => isRemoveSelected;
                set
                {
                    isRemoveSelected = value;
                    if (value)
                    {
                        foreach (var exportType in ExportFormats)
                        {
                            exportType.IsSelected = false;
                        }
                    }

                    UpdateCanMoveNext();
                    CanComplete = value;
                    RaisePropertyChanged(() => IsRemoveSelected);
                }
            }

            public bool ExportCertifyNotificationAvailable
            {
                get => exportCertifyNotificationAvailable;
                private set => exportCertifyNotificationAvailable = value;
            }

            /// <summary>
            /// Each built-in format is added only if its own operation is permitted. PDF is added
            /// already selected.
            /// </summary>
            private void LoadExportFormats()
            {
                if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataPDF))
                {
                    ExportFormats.Add(new Box<Stage2>
                    {
                        TargetObject = Stage2.Step0, Description = "PDF", IsSelected = true
                    });
                }

                if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataXLS))
                {
                    ExportFormats.Add(new Box<Stage2>
                    {
                        TargetObject = Stage2.Step1, Description = "Excel XLS (for Excel 97-2003)"
                    });
                }

                if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataXLSX))
                {
                    ExportFormats.Add(new Box<Stage2>
                    {
                        TargetObject = Stage2.Step2, Description = "Excel XLSX (for Excel 2007 and later)"
                    });
                }

                if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataDOC))
                {
                    ExportFormats.Add(new Box<Stage2>
                    {
                        TargetObject = Stage2.Step3, Description = "Word DOC (for Word 97-2003)"
                    });
                }

                if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataDOCX))
                {
                    ExportFormats.Add(new Box<Stage2>
                    {
                        TargetObject = Stage2.Step4, Description = "Word DOCX (for Word 2007 and later)"
                    });
                }

                // The custom entry appears if any one of XML, XSLT or plug-in export is permitted.
                if (EnhancedSecurity.CanPerformOperation(Operations.ExportDataXML) ||
                    EnhancedSecurity.CanPerformOperation(Operations.ExportDataXSLT) ||
                    EnhancedSecurity.CanPerformOperation(Operations.ExportDataPlugIn))
                {
                    ExportFormats.Add(new Box<Stage2>
                    {
                        TargetObject = Stage2.Step5, Description = "Custom (including text/XML/CSV/LIMS compatible, etc.)"
                    });
                }

                // The first entry in the list is selected, so when PDF is not permitted the first
                // permitted format is chosen instead. An empty list leaves nothing selected.
                var firstExportFormat = ExportFormats.FirstOrDefault();
                if (firstExportFormat != null)
                {
                    firstExportFormat.IsSelected = true;
                }
            }

            /// <summary>
            /// Called only for an existing configuration, so removal becomes available here.
            /// </summary>
            private void LoadFromConfiguration()
            {
                IsRemoveAvailable = true;

                Box<Stage2> format;
                switch (exportContext.Configuration.TargetType)
                {
                    case ResultsExportTargetType.PDF:
                        format = ExportFormats.FirstOrDefault(x =>
                            x.TargetObject == Stage2.Step0);
                        break;
                    case ResultsExportTargetType.XlsWorkbook:
                        format =
                            ExportFormats.FirstOrDefault(x => x.TargetObject == Stage2.Step1);
                        break;
                    case ResultsExportTargetType.XlsxWorkbook:
                        format =
                            ExportFormats.FirstOrDefault(x => x.TargetObject == Stage2.Step2);
                        break;
                    case ResultsExportTargetType.DOC:
                        format =
                            ExportFormats.FirstOrDefault(x => x.TargetObject == Stage2.Step3);
                        break;
                    case ResultsExportTargetType.DOCX:
                        format =
                            ExportFormats.FirstOrDefault(x => x.TargetObject == Stage2.Step4);
                        break;
                    // Any target type without a built-in entry, for example XSLT or PlugIn, maps
                    // to the custom entry.
                    default:
                        format = ExportFormats.FirstOrDefault(x =>
                            x.TargetObject == Stage2.Step5);
                        break;
                }

                // If the matching format is not permitted for this user, FirstOrDefault returns
                // null. The selection made by LoadExportFormats then stays as it was.
                if (format != null)
                {
                    format.IsSelected = true;
                }
            }

            protected override bool CanMoveNext()
            {
                return !IsRemoveSelected;
            }

            protected override void DoMoveNext()
            {
                // The custom choice hands control to ExportFormatStep before the configuration is
                // touched, so its target type and options are left as they were.
                if (ExportFormats.GetSelected() == Stage2.Step5)
                {
                    RaiseNavigatingTo(StepFactory.Create<ExportFormatStep>());

                    return;
                }

                var configuration = exportContext.Configuration;
                ResultsExportTargetType targetType;
                switch (ExportFormats.GetSelected())
                {
                    case Stage2.Step0:
                        targetType = ResultsExportTargetType.PDF;
                        break;
                    case Stage2.Step1:
                        targetType = ResultsExportTargetType.XlsWorkbook;
                        break;
                    case Stage2.Step2:
                        targetType = ResultsExportTargetType.XlsxWorkbook;
                        break;
                    case Stage2.Step3:
                        targetType = ResultsExportTargetType.DOC;
                        break;
                    case Stage2.Step4:
                        targetType = ResultsExportTargetType.DOCX;
                        break;
                    // An unmapped selection keeps the configuration's current target type.
                    default:
                        targetType = exportContext.Configuration.TargetType;
                        break;
                }

                configuration.TargetType = targetType;
                // Plug-in and XSLT options are dropped, so a configuration set to a built-in
                // format no longer carries them.
                exportContext.Configuration.ExportPluginOptions = null;
                exportContext.Configuration.XsltOptions = null;

                RaiseNavigatingTo(StepFactory.Create<DestinationStep>());
            }

            /// <summary>
            /// Removes the export's protocol content at ConfigPath, then the XSLT transform and
            /// export plug-in whose names are derived from ConfigName. It then raises a package
            /// edit and saves the data hub.
            /// </summary>
            private void FinishExport()
            {
                try
                {
                    Log.Debug("Trying to delete \"" + exportContext.ConfigPath + "\" export config.");
                    Package.DeleteProtocolContent(exportContext.ConfigPath);
                    Log.Debug($"File \"{exportContext.ConfigPath}\" deleted.");
                    Package.DeleteXslTransform(ReportingHelper.GetXsltName(exportContext.ConfigName));
                    Package.DeleteExportPlugin(ReportingHelper.GetExportPluginName(exportContext.ConfigName));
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

                // The wizard closes only after every deletion and the save have completed.
                RaiseClosing(true);
            }

            /// <summary>
            /// Any change to the format list cancels a pending remove choice.
            /// </summary>
            private void OnExportFormatsChanged(object sender, CollectionChangedArgs<Stage2> e)
            {
                IsRemoveSelected = false;
            }
        }
}
