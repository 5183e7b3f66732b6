namespace ImportWizard
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using GalaSoft.MvvmLight;
    using NormeRex;
    using NormeRex.Data;
    using NormeRex.Desktop.Analysis.Helpers;
    using NormeRex.Desktop.Controls;
    using NormeRex.Desktop.Controls.Ribbon;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Notifications;
    
    
    /// <summary>
    /// Represents data of the main application window.
    /// </summary>
    internal sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, IDisposable
    {
        private System.Boolean CanCalculate
        {
            get
            {
                // An invalid MTA configuration blocks calculation in every mode, before protocol
                // mode or the data state are consulted.
                if ((this.IsMtaConfigValid == false))
                {
                    return false;
                }
                // In protocol mode calculation is allowed regardless of the data state.
                return (this.IsInProtocolMode || this.DataHub.State.CanCalculate);
            }
        }
        
        /// <summary>
        /// Determines whether calculate and plot buttons are enabled.
        /// </summary>
        public System.Boolean IsCalculateButtonEnabled
        {
            get
            {
                // Calculate is enabled when the user has the permission and the data can be
                // calculated; otherwise the CalculateAlwaysEnabled setting decides, so it can keep
                // the button enabled even without permission.
                if (((this.Permissions.CanCalculate == false) 
                            || (this.CanCalculate == false)))
                {
                    return this.CalculateAlwaysEnabled;
                }
                return true;
            }
        }
        
        /// <summary>
        /// Determines whether input is prepared as rack or plates.
        /// </summary>
        /// <remarks>
        /// True if input is rack; false if input is plate.
        /// 
        /// </remarks>
        public Boolean RackMode
        {
            get
            {
                return this.configParameters.RackMode;
            }
        }
        
        /// <summary>
        /// Determines content of Plate/Plex label in window title line.
        /// </summary>
        public String ContainerName
        {
            get
            {
                return this.reportFilePath;
            }
            private set
            {
                this.reportFilePath = value;
            }
        }
        
        /// <summary>
        /// Determines whether Plate/Plex label should be shown in the "Data File" column
        /// in window title line and raw data preview columns selection menu.
        /// </summary>
        public Boolean IsMultipleContainerModeAllowed
        {
            get
            {
                return this.isCalculationPending;
            }
            private set
            {
                this.isCalculationPending = value;
            }
        }
        
        /// <summary>
        /// Determines whether editor of active MTA should be repainted when parameters are changed.
        /// </summary>
        /// <remarks>
        /// Setting the value to False prevents caret losing at parameter editing.
        /// 
        /// </remarks>
        public Boolean SuppressMTAPropertiesEditorUpdate
        {
            get
            {
                return this.isReadyToCalculate;
            }
            set
            {
                this.isReadyToCalculate = value;
            }
        }
        
        /// <summary>
        /// Determines whether the program is either protocol or results with changes from those saved.
        /// </summary>
        public Boolean IsEdited
        {
            get
            {
                return this.isEditedOverride;
            }
            private set
            {
                if ((this.isEditedOverride == value))
                {
                    return;
                }
                // Title and calculate enablement also depend on this flag, so their notifications
                // are raised alongside it; the early return keeps repeated assignments of the same
                // value from raising notifications.
                this.isEditedOverride = value;
                this.RaisePropertyChanged(() => this.IsEdited);
                this.RaisePropertyChanged(() => this.Title);
                this.RaisePropertyChanged(() => this.IsCalculateButtonEnabled);
            }
        }
        
        /// <summary>
        /// Gets whether the UI should be read only or not.
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                // The UI is read-only whenever the license does not allow package editing.
                return !this.DataHub.CheckLicenseAllowsPackageEditing();
            }
        }
        
        /// <summary>
        /// Gets the license details.
        /// </summary>
        public NormeRex.Desktop.Controls.LicenseManagementViewModel LicenseDetails
        {
            get
            {
                return this.licenseViewModelLazy.Value;
            }
        }
        
        /// <summary>
        /// Gets the MVVM view model for represents measurement type and further measurement editing.
        /// </summary>
        public SupportedMeasurements SupportedMeasurements
        {
            get
            {
                return this.DataHub.Measurements;
            }
        }
        
        /// <summary>
        /// Determines whether the calculate operation is permitted.
        /// </summary>
        public Boolean CanPerformCalculate
        {
            get
            {
                return this.Security.CanPerformOperation(Operations.Calculate, false, false);
            }
        }
        
        public Boolean IsSecurityEnabled
        {
            get
            {
                return this.isSecurityEnabled;
            }
        }
        
        public SecurityManagerViewModel SecurityManager
        {
            get
            {
                return this.securityManager;
            }
        }
        
        /// <summary>
        /// Gets or sets the logo.
        /// </summary>
        public ImageSource LogoImage
        {
            get
            {
                return this.assayLogo;
            }
            private set
            {
                if ((this.assayLogo == value))
                {
                    return;
                }
                this.assayLogo = value;
                this.RaisePropertyChanged("LogoImage");
            }
        }
        
        /// <summary>
        /// Falls back to the shared default image when no file name is given or the file does not
        /// exist; a missing file is logged as a warning rather than raised.
        /// </summary>
        private void LoadLogoImage(String fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                this.LogoImage = ImageSourceHolder.Value;
                return;
            }
            if ((System.IO.File.Exists(fileName) == false))
            {
                this.Log.Warn((("A logo image file was expected at \"" + fileName) 
                                + "\", but was not found."), LastExceptionHolder.LastException);
                this.LogoImage = ImageSourceHolder.Value;
                return;
            }
            // The logo file is copied into memory and its file handle released before decoding, so
            // the file stays unlocked while the image is shown; the stream is rewound because
            // decoding reads from the current position.
            MemoryStream stream = new MemoryStream();
            using (FileStream fileStream = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                fileStream.CopyTo(stream);
            }
            stream.Position = 0;
            BitmapImage imageSource = new BitmapImage();
            imageSource.BeginInit();
            imageSource.StreamSource = stream;
            imageSource.EndInit();
            this.LogoImage = imageSource;
        }
        
        /// <summary>
        /// Gets whether a logo link is specified.
        /// </summary>
        public Boolean IsLogoLinkExists
        {
            get
            {
                return (System.String.IsNullOrEmpty(this.Package.Protocol.AssayLogoLink) == false);
            }
        }
        
        /// <summary>
        /// Determines whether the logo button is enabled for media from the Web (protocol or results).
        /// </summary>
        public Boolean IsDisplayLogoLink
        {
            get
            {
                if (this.IsLogoLinkExists)
                {
                    // A link starting with "/" is a relative path to bundled media; any other
                    // non-empty link is treated as a web address.
                    return (this.Package.Protocol.AssayLogoLink.StartsWith("/") == false);
                }
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether the logo button is enabled for bundled media (protocol or results).
        /// </summary>
        public Boolean IsDisplayOnlineContentButton
        {
            get
            {
                if (this.IsLogoLinkExists)
                {
                    // Exactly one of the two logo buttons is enabled when a link exists, and
                    // neither is enabled when it is empty.
                    return (this.IsDisplayLogoLink == false);
                }
                return false;
            }
        }
        
        /// <summary>
        /// Gets the full URL.
        /// </summary>
        public String FullLogoLink
        {
            get
            {
                if ((this.IsDisplayLogoLink == false))
                {
                    return ("www.vendor.example" + this.Package.Protocol.AssayLogoLink);
                }
                return this.Package.Protocol.AssayLogoLink;
            }
        }
        
        /// <summary>
        /// Determines whether import of data can be done.
        /// </summary>
        public Boolean CanImport
        {
            get
            {
                // Import requires both an editable license and permission to modify input data.
                if ((this.IsReadOnly == false))
                {
                    return this.Permissions.CanModifyInputData;
                }
                return false;
            }
        }
        
        public Boolean CanModifyQualityControlSettings
        {
            get
            {
                return this.Permissions.CanModifyQualityControlSettings;
            }
        }
        
        public Boolean IsQcEnabled
        {
            get
            {
                // QC editing needs the QC plug-in license feature as well as the protocol QC
                // permission.
                if (this.LicenseValidator.HasFeature(Features.QC))
                {
                    return this.Security.CanPerformOperation(Operations.EditProtocolQC, false, false);
                }
                return false;
            }
        }
        
        public IReadOnlyList<RibbonButtonViewModelBase> QualityControlActions
        {
            get
            {
                return this.ribbonButtons;
            }
        }
        
        /// <summary>
        /// Gets the versions of the active package.
        /// </summary>
        public IEnumerable<VersionItemViewModel> Versions
        {
            get
            {
                return this.versions;
            }
        }
        
        /// <summary>
        /// Gets or sets the selected version.
        /// </summary>
        public VersionItemViewModel SelectedVersion
        {
            get
            {
                return this.selectedVersion;
            }
            set
            {
                // All version switching goes through UpdateActiveVersion, so the index setter and
                // direct selection behave the same.
                this.UpdateActiveVersion(value);
            }
        }
        
        /// <summary>
        /// Gets or sets the selected version index.
        /// </summary>
        public Int32 SelectedVersionIndex
        {
            get
            {
                return this.versions.IndexOf(this.selectedVersion);
            }
            set
            {
                // Out-of-range indexes, including -1 from a cleared selection, are ignored and
                // leave the current version selected.
                if (((value < 0) 
                            || (value >= this.versions.Count)))
                {
                    return;
                }
                this.SelectedVersion = this.versions[value];
            }
        }
        
        /// <summary>
        /// Gets the main program window title.
        /// </summary>
        public String Title
        {
            get
            {
                // Example result: "<mode description>: file.ext *". The results file name is
                // preferred outside protocol mode when one exists, otherwise the protocol file
                // name is used; the asterisk marks unsaved edits.
                System.String modeText = EnumHelper.GetDescription(this.Mode);
                System.String suffix = ": ";
                System.String fileName = (((this.IsInProtocolMode == false) && (this.ResultsFile.FileName != null)) ? this.ResultsFile.FileName : this.ProtocolFile.FileName);
                System.String editedMark = (this.IsEdited ? " *" : String.Empty);
                return ((modeText + suffix) 
                            + (fileName + editedMark));
            }
        }
        
        /// <summary>
        /// Determines whether menu item "Export Report"/"Export Data" is enabled.
        /// </summary>
        public Boolean CanExportReport
        {
            get
            {
                if (this.IsResultsContextVisible)
                {
                    return this.CanPerformExport;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether menu item "Purge" is enabled.
        /// </summary>
        public Boolean IsPurgeEnable
        {
            get
            {
                // Purge needs at least two versions and a selection other than the active version.
                return ((this.versions.Count > 1) 
                            && (this.selectedVersion != this.activeVersion));
            }
        }
        
        /// <summary>
        /// Determines whether menu item "Roll Back" is enabled.
        /// </summary>
        public Boolean IsRollbackEnable
        {
            get
            {
                // Roll back needs at least two versions and a selection other than the last
                // version in the list.
                if ((this.versions.Count > 1))
                {
                    return (this.selectedVersion != this.versions.LastOrDefault());
                }
                return false;
            }
        }
        
        /// <summary>
        /// Gets whether export is allowed.
        /// </summary>
        public Boolean CanPerformExport
        {
            get
            {
                // Export counts as allowed if any one of the export formats is permitted.
                if (((((((((this.Security.CanPerformOperation(Operations.ExportDataPDF, false, false) 
                                || this.Security.CanPerformOperation(Operations.ExportDataPlugIn, false, false)) 
                                || this.Security.CanPerformOperation(Operations.ExportDataXLS, false, false)) 
                                || this.Security.CanPerformOperation(Operations.ExportDataXLSX, false, false)) 
                                || this.Security.CanPerformOperation(Operations.ExportDataDOC, false, false)) 
                                || this.Security.CanPerformOperation(Operations.ExportDataDOCX, false, false)) 
                                || this.Security.CanPerformOperation(Operations.ExportDataXML, false, false)) 
                                || this.Security.CanPerformOperation(Operations.ExportDataXSLT, false, false)) 
                            == false))
                {
                    return false;
                }
                return true;
            }
        }
        
        public Boolean UseElectronicSignatures
        {
            get
            {
                return this.Security.UseElectronicSignatures;
            }
        }
        
        /// <summary>
        /// Determines whether only protocol can be signed.
        /// </summary>
        public Boolean CanSignProtocolOnly
        {
            get
            {
                // The three signing options are mutually exclusive: a package opened as results
                // signs results only; one opened as a protocol signs the protocol in protocol mode
                // and both protocol and results otherwise.
                if (this.Package.IsOpenedAsProtocol)
                {
                    return this.IsInProtocolMode;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether only results can be signed.
        /// </summary>
        public Boolean CanSignResultsOnly
        {
            get
            {
                return (this.Package.IsOpenedAsProtocol == false);
            }
        }
        
        /// <summary>
        /// Determines whether along protocol and results can be signed.
        /// </summary>
        public Boolean CanSignProtocolAndResults
        {
            get
            {
                if (this.Package.IsOpenedAsProtocol)
                {
                    return (this.IsInProtocolMode == false);
                }
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether only protocol signatures can be shown.
        /// </summary>
        public Boolean CanViewProtocolSignaturesOnly
        {
            get
            {
                // The three viewing options below are derived from the two private flags, and at
                // most one of them is true.
                if (this.CanViewProtocolSignatures)
                {
                    return (this.CanViewResultsSignatures == false);
                }
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether only result signatures can be shown.
        /// </summary>
        public Boolean CanViewResultsSignaturesOnly
        {
            get
            {
                if ((this.CanViewProtocolSignatures == false))
                {
                    return this.CanViewResultsSignatures;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether protocol and result signatures can be shown.
        /// </summary>
        public Boolean CanViewProtocolAndResultsSignatures
        {
            get
            {
                if (this.CanViewProtocolSignatures)
                {
                    return this.CanViewResultsSignatures;
                }
                return false;
            }
        }
        
        private System.Boolean CanViewProtocolSignatures
        {
            get
            {
                return this.isSaveEnabled;
            }
            set
            {
                // Changing either viewing flag affects all three combined options, so each setter
                // notifies all of them.
                if ((this.isSaveEnabled == value))
                {
                    return;
                }
                this.isSaveEnabled = value;
                this.RaisePropertyChanged(() => this.CanViewProtocolSignatures);
                this.RaisePropertyChanged(() => this.CanViewProtocolSignaturesOnly);
                this.RaisePropertyChanged(() => this.CanViewResultsSignaturesOnly);
                this.RaisePropertyChanged(() => this.CanViewProtocolAndResultsSignatures);
            }
        }
        
        private System.Boolean CanViewResultsSignatures
        {
            get
            {
                return this.isExportEnabled;
            }
            set
            {
                if ((this.isExportEnabled == value))
                {
                    return;
                }
                this.isExportEnabled = value;
                this.RaisePropertyChanged(() => this.CanViewResultsSignatures);
                this.RaisePropertyChanged(() => this.CanViewProtocolSignaturesOnly);
                this.RaisePropertyChanged(() => this.CanViewResultsSignaturesOnly);
                this.RaisePropertyChanged(() => this.CanViewProtocolAndResultsSignatures);
            }
        }
        
        /// <summary>
        /// Gets or sets the name of the custom button.
        /// </summary>
        /// <value>The name of the custom button.</value>
        public String CustomButtonName
        {
            get
            {
                return this.savePath;
            }
            set
            {
                this.savePath = value;
                this.RaisePropertyChanged("CustomButtonName");
            }
        }
        
        /// <summary>
        /// Gets or sets the name of the custom group.
        /// </summary>
        /// <value>The name of the custom group.</value>
        public String CustomGroupName
        {
            get
            {
                return this.protocolPath;
            }
            set
            {
                this.protocolPath = value;
                this.RaisePropertyChanged("CustomGroupName");
            }
        }
        
        /// <summary>
        /// Gets the name of the assay.
        /// </summary>
        /// <value>The name of the assay.</value>
        public String AssayName
        {
            get
            {
                return this.DataHub.Parameters.Name;
            }
        }
        
        /// <summary>
        /// Determines plate orientation as "Microplate (WxH)" or "Rack (W)".
        /// </summary>
        public String DataFormat
        {
            get
            {
                if ((this.DataHub.Measurements.IsRack == false))
                {
                    // Example: a 12 by 8 plate gives "Microplate (12x8)"; a rack shows its width
                    // only.
                    return System.String.Format("Microplate ({0}x{1})", this.DataHub.Measurements.Width, this.DataHub.Measurements.Height);
                }
                return System.String.Format("Rack ({0})", this.DataHub.Measurements.Width);
            }
        }
        
        /// <summary>
        /// Determines "Plate" or "Plex" in parameters pane section "Sample Handling" ->
        /// "Measurement ".
        /// </summary>
        public String ContainerSampleHandlingBy
        {
            get
            {
                if ((this.DataHub.Measurements.UsePlexContainers == false))
                {
                    return "Plate";
                }
                return "Plex";
            }
        }
        
        /// <summary>
        /// Get protocol file.
        /// </summary>
        /// <returns>Returns the data file.</returns>
        /// <remarks>
        /// This function is used for bindings.
        /// 
        /// </remarks>
        public FilePathViewModel ProtocolFile
        {
            get
            {
                return this.protocolFile;
            }
        }
        
        /// <summary>
        /// Get result file.
        /// </summary>
        /// <returns>Returns the data file.</returns>
        /// <remarks>
        /// This function is used for bindings.
        /// 
        /// </remarks>
        public FilePathViewModel ResultsFile
        {
            get
            {
                return this.resultsFile;
            }
        }
        
        /// <summary>
        /// Gets or sets whether automatic printing is enabled.
        /// </summary>
        public Boolean IsAutoPrintEnabled
        {
            get
            {
                return this.DataHub.Parameters.AutoPrint;
            }
            set
            {
                // The dirty flag is raised only for the duration of the config write, and the
                // change is then marked as an edit.
                this.isDirty = true;
                this.DataHub.ModifyAndSaveConfig(new AutoPrintClosure { AutoPrint = value }.ApplyAutoPrint);
                this.isDirty = false;
                this.RaisePropertyChanged(() => this.IsAutoPrintEnabled);
                this.MarkEdited();
            }
        }
        
        public IEnumerable<global::System.Windows.Documents.Inline> SaveTipContent
        {
            get
            {
                // Reading the tip content also notifies SaveTipType, so the tip's icon refreshes
                // whenever its text is re-read.
                this.RaisePropertyChanged(() => this.SaveTipType);
                return this.NotifySaamAboutProtocol();
            }
        }
        
        /// <summary>
        /// Gets the type of the save tip.
        /// </summary>
        public NotificationType SaveTipType
        {
            get
            {
                // The save tip is a warning only when changes are being saved to a protocol that
                // is read-only.
                if (((this.SaveChangesToProtocol == false) 
                            || (this.Package.IsProtocolReadonly() == false)))
                {
                    return NormeRex.PlugIns.Notifications.NotificationType.Information;
                }
                return NormeRex.PlugIns.Notifications.NotificationType.Warning;
            }
        }
        
        /// <summary>
        /// Gets the save sample ids tip content.
        /// </summary>
        public string SaveSampleIdsTipContent
        {
            get
            {
                return ((this.SaveSampleIDsToProtocol ? "Sample IDs will be saved to the protocol." : "any Sample IDs will be removed from the protocol and will not be saved to the protocol in future runs (Sample IDs will be stored with the results only).") ?? 
                    String.Empty);
            }
        }
        
        /// <summary>
        /// Gets or sets the save description.
        /// </summary>
        public String SaveDescription
        {
            get
            {
                return this.customGroupName;
            }
            private set
            {
                this.customGroupName = value;
            }
        }
        
        /// <summary>
        /// Gets the dialog description for results naming setup.
        /// </summary>
        public String ResultsNamingDescription
        {
            get
            {
                // The note about future runs is added only outside protocol mode, where the
                // setting does not affect the current results.
                System.String activeModeDescription = (this.IsInProtocolMode ? String.Empty : "(This setting will apply to future runs of this protocol.)");
                return ("Specify how results files are automatically named when this protocol is run. " 
                            + activeModeDescription);
            }
        }
        
        /// <summary>
        /// Gets or sets the save button icon.
        /// </summary>
        public String SaveButtonIcon
        {
            get
            {
                return this.customButtonName;
            }
            private set
            {
                this.customButtonName = value;
            }
        }
        
        /// <summary>
        /// Determines whether results naming setup is available in protocol.
        /// </summary>
        public Boolean IsResultsNamingAvailable
        {
            get
            {
                // Results naming requires a package opened as a protocol, saving changes to the
                // protocol, and the results-naming permission.
                if (this.IsOpenedAsProtocol)
                {
                    if (this.SaveChangesToProtocol)
                    {
                        return this.Security.CanPerformOperation(Operations.EditResultsNaming, false, false);
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether "Sample IDs" are available in protocol of.
        /// </summary>
        public Boolean IsSaveSampleIDsInProtocolAvailable
        {
            get
            {
                if (this.IsOpenedAsProtocol)
                {
                    if (this.SaveChangesToProtocol)
                    {
                        // Saving sample IDs in the protocol is offered when either saving the
                        // protocol or saving it under a new name is permitted.
                        if ((this.CanPerformSaveProtocolOperation == false))
                        {
                            return this.CanPerformSaveProtocolAs;
                        }
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Gets or sets changes will be saved in protocol.
        /// </summary>
        public Boolean SaveChangesToProtocol
        {
            get
            {
                return this.DataHub.SaveChangesToProtocolConfig;
            }
            set
            {
                // Every save command, the naming and sample-ID options, and the save tip depend on
                // this setting, so all of them are notified before save state and package
                // persistence are updated.
                this.DataHub.SaveChangesToProtocolConfig = value;
                this.RaisePropertyChanged("SaveChangesToProtocol");
                this.RaisePropertyChanged("CanPerformSave");
                this.RaisePropertyChanged("CanPerformSaveProtocolAs");
                this.RaisePropertyChanged("CanPerformSaveResultsAs");
                this.RaisePropertyChanged("CanPerformExportProtocol");
                this.RaisePropertyChanged("IsResultsNamingAvailable");
                this.RaisePropertyChanged("IsSaveSampleIDsInProtocolAvailable");
                this.RaisePropertyChanged("SaveTipContent");
                this.UpdateSaveState();
                this.UpdatePackagePersistence();
            }
        }
        
        /// <summary>
        /// Gets or sets sample IDs will saved in protocol.
        /// </summary>
        public Boolean SaveSampleIDsToProtocol
        {
            get
            {
                return this.DataHub.SaveSampleIDsToProtocolConfig;
            }
            set
            {
                // The new value is stored before package persistence and the state change are
                // processed, and the tip text is notified last so it reflects the updated setting.
                this.DataHub.SaveSampleIDsToProtocolConfig = value;
                this.RaisePropertyChanged(() => this.SaveSampleIDsToProtocol);
                this.RaisePropertyChanged(() => this.SaveButtonIcon);
                this.UpdatePackagePersistence();
                this.DataHub.State.MarkChanged(false, true, true);
                this.RaisePropertyChanged(() => this.SaveSampleIdsTipContent);
            }
        }
        
        /// <summary>
        /// Gets "suppress notifications" page view model.
        /// </summary>
        public SaamNotificationsViewModel SuppressedNotificationsPage
        {
            get
            {
                return this.reportOptions;
            }
        }
    }
}
