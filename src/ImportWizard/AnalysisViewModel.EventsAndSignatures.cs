/*
 * Part of the analysis view model that exposes ribbon commands and public events, connects the
 * model to the data hub, and handles signatures, script edits, license checks and plug-in
 * notifications. Each public event keeps its handlers in a private delegate field that is updated
 * without locks, and a matching Raise method reads that field once before invoking it.
 * SubscribeToDataHub attaches the handlers defined here, which then refresh bound properties,
 * update the edited state or display messages through SaamProvider. The signing methods end in
 * RefreshSignatureState, which sets the CanView flags that the view methods check before opening
 * the signatures dialog.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Controls.Ribbon;
using NormeRex.PlugIns.Saam;
using NormeRex.Scripting.Ui.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

#nullable enable

namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel : GalaSoft.MvvmLight.ViewModelBase, NormeRex.PlugIns.IObserver<NormeRex.Desktop.Analysis.Helpers.ICustomNames>, global::System.IDisposable
    {
        /// <summary>
        /// Returns the command stored in calculateSelectedCommand. The getter only reads the field,
        /// so a binding receives whatever that field holds when the binding reads it.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand SignProtocolCommand
        {
            get
            {
                return calculateSelectedCommand;
            }
        }

        /// <summary>
        /// Returns the command stored in calculateAllCommand; like the other command properties, it
        /// only reads the backing field.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand SignResultsCommand
        {
            get
            {
                return calculateAllCommand;
            }
        }

        /// <summary>
        /// Returns the command stored in applyVersionCommand.
        /// </summary>
        public RelayCommand ViewProtocolSignaturesCommand
        {
            get
            {
                return applyVersionCommand;
            }
        }

        /// <summary>
        /// Returns the command stored in saveToLibraryCommand.
        /// </summary>
        public RelayCommand ViewResultsSignaturesCommand
        {
            get
            {
                return saveToLibraryCommand;
            }
        }

        /// <summary>
        /// Returns the command stored in revertCommand.
        /// </summary>
        public RelayCommand OpenImportWizardCommand
        {
            get
            {
                return revertCommand;
            }
        }

        /// <summary>
        /// Returns the command stored in openReportCommand.
        /// </summary>
        public RelayCommand OpenExportWizardCommand
        {
            get
            {
                return openReportCommand;
            }
        }

        /// <summary>
        /// Custom accessors keep the handler list in calculationRequested and change it with a
        /// compare-and-swap loop instead of a lock, so subscriptions made at the same time from
        /// different threads are not lost.
        /// </summary>
        public event EventHandler? CalculationRequested
        {
            add
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = calculationRequested;
                global::System.EventHandler? d1;
                // The loop builds the new combined delegate from the snapshot d1 and stores it
                // only if the field still equals d1. If another thread changed the field first,
                // CompareExchange returns that newer value in d0, the check fails and the combine
                // is retried on it.
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Combine(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref calculationRequested, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }

            remove
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = calculationRequested;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    // Delegate.Remove returns null once the last handler is removed, which leaves
                    // the field null and makes the Raise method return early. Removing a handler
                    // that was never added leaves the list unchanged.
                    d2 = global::System.Delegate.Remove(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref calculationRequested, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }
        }

        private void RaiseCalculationRequested()
        {
            // The field is copied to a local once, so a handler removed by another thread between
            // the null check and the call cannot cause a null dereference.
            global::System.EventHandler? handler = calculationRequested;
            if (handler == default(global::System.EventHandler))
            {
                return;
            }

            handler(this, global::System.EventArgs.Empty);
        }

        /// <summary>
        /// Same lock-free add and remove pattern as CalculationRequested, with its handlers kept in
        /// the resultsSaved field.
        /// </summary>
        public event EventHandler? ResultsSignaturesChanged
        {
            add
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = resultsSaved;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Combine(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref resultsSaved, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }

            remove
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = resultsSaved;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Remove(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref resultsSaved, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }
        }

        /// <summary>
        /// Invokes the handlers stored in resultsSaved with empty arguments, or does nothing when
        /// none are attached.
        /// </summary>
        private void RaiseResultsSignaturesChanged()
        {
            global::System.EventHandler? handler = resultsSaved;
            if (handler == default(global::System.EventHandler))
            {
                return;
            }

            handler(this, global::System.EventArgs.Empty);
        }

        /// <summary>
        /// Same lock-free pattern, with its handlers kept in the protocolChanged field.
        /// </summary>
        public event EventHandler? PlateLayoutChanged
        {
            add
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = protocolChanged;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Combine(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref protocolChanged, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }

            remove
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = protocolChanged;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Remove(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref protocolChanged, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }
        }

        /// <summary>
        /// Invokes the handlers stored in protocolChanged, or does nothing when none are attached.
        /// </summary>
        private void RaisePlateLayoutChanged()
        {
            global::System.EventHandler? handler = protocolChanged;
            if (handler == default(global::System.EventHandler))
            {
                return;
            }

            handler(this, global::System.EventArgs.Empty);
        }

        /// <summary>
        /// Same lock-free pattern for the generic handler type, with its handlers kept in the
        /// versionSelected field.
        /// </summary>
        public event EventHandler<ModeChangedEventArgs>? ModeChanged
        {
            add
            {
                global::System.EventHandler<ModeChangedEventArgs>? d2;
                global::System.EventHandler<ModeChangedEventArgs>? d0 = versionSelected;
                global::System.EventHandler<ModeChangedEventArgs>? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Combine(d1, value) as global::System.EventHandler<ModeChangedEventArgs>;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref versionSelected, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }

            remove
            {
                global::System.EventHandler<ModeChangedEventArgs>? d2;
                global::System.EventHandler<ModeChangedEventArgs>? d0 = versionSelected;
                global::System.EventHandler<ModeChangedEventArgs>? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Remove(d1, value) as global::System.EventHandler<ModeChangedEventArgs>;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref versionSelected, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }
        }

        private void RaiseModeChanged()
        {
            global::System.EventHandler<ModeChangedEventArgs>? handler = versionSelected;
            if (handler == default(global::System.EventHandler<ModeChangedEventArgs>))
            {
                return;
            }

            // The arguments carry the value of Mode read at the moment of raising, so handlers see
            // the mode as it is after the change.
            handler(this, new ModeChangedEventArgs(Mode));
        }

        /// <summary>
        /// Same lock-free pattern, with its handlers kept in the modeChanged field.
        /// </summary>
        public event EventHandler? SaveRequested
        {
            add
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = modeChanged;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Combine(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref modeChanged, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }

            remove
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = modeChanged;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Remove(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref modeChanged, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }
        }

        /// <summary>
        /// Invokes the handlers stored in modeChanged with empty arguments, or does nothing when
        /// none are attached.
        /// </summary>
        private void RaiseSaveRequested()
        {
            global::System.EventHandler? handler = modeChanged;
            if (handler == default(global::System.EventHandler))
            {
                return;
            }

            handler(this, global::System.EventArgs.Empty);
        }

        /// <summary>
        /// Same lock-free pattern, with its handlers kept in the closed field.
        /// </summary>
        public event EventHandler? ClosingRequested
        {
            add
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = closed;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Combine(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref closed, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }

            remove
            {
                global::System.EventHandler? d2;
                global::System.EventHandler? d0 = closed;
                global::System.EventHandler? d1;
                do
                {
                    d1 = d0;
                    d2 = global::System.Delegate.Remove(d1, value) as global::System.EventHandler;
                    d0 = global::System.Threading.Interlocked.CompareExchange(ref closed, d2, d1);
                }
                while ((global::System.Object?)d0 != (global::System.Object?)d1);
            }
        }

        /// <summary>
        /// Each += adds one more subscription, so calling this method twice makes every handler
        /// below run twice per hub event.
        /// </summary>
        private void SubscribeToDataHub()
        {
            DataHub.Analysis.Initialized += new global::System.Action<NormeRex.Desktop.Analysis.Core.AnalysisRoutineWrapper>(OnRoutineChanged);
            DataHub.VersionUpdateRequired += new global::System.EventHandler(OnVersionsChanged);
            DataHub.AnalysisReportUpdated += new global::System.EventHandler<NormeRex.Desktop.Analysis.Core.AnalysisReportUpdatedEventArgs>(OnReportUpdated);
            DataHub.XmlSourceUpdateRequired += new global::System.EventHandler<NormeRex.Desktop.Analysis.Core.UpdateReason>(OnDataHubUpdated);
            DataHub.ReportTemplateUpdated += new global::System.EventHandler(OnProtocolChanged);
            DataHub.MatrixTransformAnalysisUpdated += new global::System.EventHandler<string>(OnMatrixTransformUpdated);
            DataHub.PackageEdited += new global::System.Action<bool>(OnPackageEdited);
            DataHub.PackageRequiresCalculation += new global::System.EventHandler(OnPackageRequiresCalculation);
            DataHub.Layout.PlateDataContainerChanged += new global::System.EventHandler<NormeRex.Desktop.Analysis.Core.PlateAllChangeEventArgs>(OnPlateAllChanged);
            DataHub.ResultsVersionChanged += new global::System.Action(RaiseReportFilePathChanged);
            DataHub.PackageSigned += new global::System.EventHandler(OnPackageSigned);
        }

        /// <summary>
        /// Re-evaluates the calculate button's enabled state before showing the recalculation
        /// notice, so the button and the notice agree.
        /// </summary>
        private void OnPackageRequiresCalculation(object? sender, global::System.EventArgs e)
        {
            this.RaisePropertyChanged(() => IsCalculateButtonEnabled);

            ShowRecalculationNotice();
        }

        private void OnPackageEdited(bool isEdited)
        {
            NotifyEditedState(isEdited, true);
        }

        /// <summary>
        /// Stores the new transform XML, reports the edit through NotifyEditedState, then raises
        /// XmlSource so bindings read the stored value.
        /// </summary>
        private void OnMatrixTransformUpdated(object? sender, string xml)
        {
            SetMatrixTransformXml(xml);
            NotifyEditedState(false, true);
            this.RaisePropertyChanged("XmlSource");
        }

        /// <summary>
        /// Has an event-handler signature so it can be attached to any EventHandler source. It
        /// raises change notifications for eight derived permission properties so that bound
        /// controls re-read all of them together.
        /// </summary>
        private void RaiseDerivedPropertiesChanged(object? sender, global::System.EventArgs e)
        {
            this.RaisePropertyChanged("CanModifyMatrixTransformConfiguration");
            this.RaisePropertyChanged("IsNotesReadOnly");
            this.RaisePropertyChanged("CanImport");
            this.RaisePropertyChanged("IsCalculateButtonEnabled");
            this.RaisePropertyChanged("CanPerformPurge");
            this.RaisePropertyChanged("CanPerformRollback");
            this.RaisePropertyChanged("CanChangeResultsVersion");
            this.RaisePropertyChanged("CanModifyQualityControlSettings");
        }

        /// <summary>
        /// Returns without doing anything when CanViewProtocolSignatures is false.
        /// RefreshSignatureState sets that flag from the validity of the protocol signatures file.
        /// </summary>
        private void ViewProtocolSignatures()
        {
            if (!CanViewProtocolSignatures)
            {
                return;
            }

            ShowSignaturesDialog(true);
        }

        /// <summary>
        /// Same guard for results, using CanViewResultsSignatures.
        /// </summary>
        private void ViewResultsSignatures()
        {
            if (!CanViewResultsSignatures)
            {
                return;
            }

            ShowSignaturesDialog(false);
        }

        /// <summary>
        /// The flag chooses both the signatures file and the dialog mode passed on, so protocol and
        /// results views never mix files.
        /// </summary>
        private void ShowSignaturesDialog(bool isProtocol)
        {
            string signaturesPath = isProtocol ? Package.GetProtocolSignaturesPath() : Package.GetResultsSignaturesPath();

            // Any exception from reading or showing the signatures is logged and reported in a
            // message box instead of being propagated, so the command handler does not fail.
            try
            {
                ElectronicSignatures.DisplayViewSignaturesDialog(signaturesPath, isProtocol);
            }
            catch (Exception ex)
            {
                Log.Error("Error occurred while trying to display View Signatures dialog.", ex);

                MessageBoxResult result = MessageBoxManager.Show("Failed to read the package electronic signatures. See logs for more information.", "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Hand, null, ActionArrayHolder.Value);
            }
        }

        private bool IsElectronicSignaturesEnabled()
        {
            return UseElectronicSignatures;
        }

        /// <summary>
        /// Does nothing when electronic signatures are off. Otherwise it switches PackageSignatures
        /// to results mode and then recomputes which signature sets can be viewed.
        /// </summary>
        private void SignResults()
        {
            if (!IsElectronicSignaturesEnabled())
            {
                return;
            }

            PackageSignatures.SetResultsMode();

            RefreshSignatureState();
        }

        /// <summary>
        /// Same as SignResults, but passes the current protocol-mode flag to SetProtocolMode before
        /// refreshing.
        /// </summary>
        private void SignProtocol()
        {
            if (!IsElectronicSignaturesEnabled())
            {
                return;
            }

            PackageSignatures.SetProtocolMode(IsInProtocolMode);
            RefreshSignatureState();
        }

        private void RefreshSignatureState()
        {
            // Permissions are refreshed even when electronic signatures are disabled; only the
            // signature checks below depend on UseElectronicSignatures.
            Permissions.Refresh();

            if (!UseElectronicSignatures)
            {
                return;
            }

            // The two checks are independent. A package opened as a protocol while not in protocol
            // mode validates and notifies both the protocol and the results signatures.
            if (IsOpenedAsProtocol)
            {
                CanViewProtocolSignatures = AreSignaturesValid(Package.GetProtocolSignaturesPath());
                NotifySignatureState(true);
            }

            if (!IsInProtocolMode)
            {
                CanViewResultsSignatures = AreSignaturesValid(Package.GetResultsSignaturesPath());
                NotifySignatureState(false);
            }
        }

        /// <summary>
        /// Signing can change what is persisted, so the signature flags are recomputed first and
        /// the edited state and file paths are updated afterwards.
        /// </summary>
        private void OnPackageSigned(object? sender, global::System.EventArgs e)
        {
            RefreshSignatureState();
            UpdatePackagePersistence();
        }

        /// <summary>
        /// Only changes to the Custom event type affect CustomEventEnabled; every other type is
        /// ignored.
        /// </summary>
        private void OnEventTypeChanged(object? sender, global::NormeRex.Data.Roslyn.EventType eventType)
        {
            if (eventType == global::NormeRex.Data.Roslyn.EventType.Custom)
            {
                this.RaisePropertyChanged("CustomEventEnabled");
            }
        }

        /// <summary>
        /// Only the scripts a calculation runs (PreCalculate, Calculated, CalculationStarted) count as affecting calculation.
        /// </summary>
        private void OnEventEdited(object? sender, NormeRex.Scripting.Ui.ViewModels.EventEditedEventArgs args)
        {
            bool affectsCalculation = args.EventType switch
            {
                global::NormeRex.Data.Roslyn.EventType.PreCalculate => true,
                global::NormeRex.Data.Roslyn.EventType.Calculated => true,
                global::NormeRex.Data.Roslyn.EventType.CalculationStarted => true,
                _ => false
            };

            // For a local script, the change is recorded on the hub state with the calculation
            // flag. For example, a local PreCalculate edit calls MarkChanged(false, true, true)
            // and NotifyEditedState(false, true), while a local Custom edit passes false and true
            // instead.
            if (args.EventDestinationType == global::NormeRex.Data.Roslyn.EventDestinationType.Local)
            {
                DataHub.State.MarkChanged(false, true, affectsCalculation);
                NotifyEditedState(!affectsCalculation, true);
            }
            else
            {
                // A non-local script edit changes no package state here. Only edits to calculation
                // scripts display a warning, and other non-local edits are silent.
                if (affectsCalculation)
                {
                    string impactText = string.Format("Changes to the All Assays {0} script will impact future calculations.", args.EventType);
                    string separator = " ";
                    // The developer-tools hint is added only when CalculateAlwaysEnabled is off;
                    // otherwise StringHolder.Value is used as the second part of the message.
                    string hintText = !CalculateAlwaysEnabled ? "To test changes during script development, it is recommended to enable the Calculate Always Enabled feature under File | Developer | Developer Tools." : StringHolder.Value;
                    string message = string.Concat(impactText, separator, hintText);
                    SaamProvider.Display(NormeRex.PlugIns.Saam.KnownNotifications.GlobalEventScriptChanged, NormeRex.PlugIns.Saam.SaamMessageType.Warning, true, false, message);
                }
            }

            // Checked after the local/global branch, so CustomEventEnabled is refreshed for both
            // destinations.
            if (args.EventType == global::NormeRex.Data.Roslyn.EventType.Custom)
            {
                this.RaisePropertyChanged("CustomEventEnabled");
            }
        }

        /// <summary>
        /// Resolves the three quality-control ribbon items from the container and returns them in a
        /// fixed order: drop-down, edit action, remove action.
        /// </summary>
        private IReadOnlyList<RibbonButtonViewModelBase> CreateQualityControlButtons()
        {
            return new RibbonButtonViewModelBase[]
            {
                Container.Resolve<QualityControlDropDownButtonViewModel>(),
                Container.Resolve<QualityControlEditActionViewModel>(),
                Container.Resolve<QualityControlRemoveActionViewModel>()
            };
        }

        /// <summary>
        /// A null or empty report path is skipped, so the clipboard keeps its previous contents.
        /// </summary>
        private void CopyReportPath()
        {
            if (string.IsNullOrEmpty(ReportFilePath) == false)
            {
                System.Windows.Clipboard.SetText(ReportFilePath);
            }
        }

        /// <summary>
        /// Starts a process with the report path as its target only when a path is set; the
        /// returned process is not tracked.
        /// </summary>
        private void OpenReport()
        {
            if (string.IsNullOrEmpty(ReportFilePath) == false)
            {
                Process? process = Process.Start(ReportFilePath);
            }
        }

        /// <summary>
        /// Runs three independent checks in order: it restates the unsaved-changes state, warns
        /// with an upgrade link when the model is read-only, and validates the protocol version.
        /// Only for plug-in MTA analyses does it then create a notifier from the hub's parameter
        /// version and MTA configuration and call Notify.
        /// </summary>
        internal void CheckLicenseAndNotify()
        {
            if (DataHub.State.HasUnsavedChanges)
            {
                NotifyEditedState(false, true);
            }

            if (IsReadOnly)
            {
                // The LinkAction array supplies the action for the link in the message, here
                // UpgradeLicense.
                SaamProvider.Display(NormeRex.PlugIns.Saam.KnownNotifications.LicensedFeatureUnavailable, NormeRex.PlugIns.Saam.SaamMessageType.Warning, true, false, "Your software license does not include this data analysis feature. <a>Upgrade the license</a> " + "to enable this feature. For now, the feature can be used in demo mode " + "(only example data can be calculated).", new NormeRex.LinkAction[1] { new NormeRex.LinkAction(UpgradeLicense) });
            }

            global::System.Boolean isProtocolVersionValid = DataHub.ValidateProtocolVersion(true);

            if (DataHub.GetIsPluginMTA())
            {
                var updatesNotifier = new NormeRex.Desktop.Analysis.AnalysisVersionUpdatesNotifier(SaamProvider, DataHub.Parameters.Version, DataHub.GetMTAConfig());
                updatesNotifier.Notify();
            }
        }

        internal void UpdatePackagePersistence()
        {
            // Protocol persistence matters only when the package was opened as a protocol and
            // changes are saved to it; in every other case the protocol side counts as persisted.
            bool isProtocolPersisted = IsOpenedAsProtocol && SaveChangesToProtocol ? Package.IsProtocolPackagePersisted : true;
            // With no results, or no result versions, the results side counts as persisted. The !=
            // true comparison also treats a null Results or a null Versions as having none.
            bool isResultsPersisted = Package.Results?.Versions?.Any() != true || Package.IsResultsPackagePersisted;
            // This line can only clear IsEdited, never set it. For example, with IsEdited true,
            // the protocol persisted and the results not persisted, IsEdited stays true; once both
            // sides are persisted, it becomes false.
            IsEdited = IsEdited && !(isProtocolPersisted && isResultsPersisted);

            // Each file path is reset to its original path only for a side that is persisted, so
            // an unsaved side keeps its current path.
            if (isProtocolPersisted)
            {
                ProtocolFile.FullPath = Package.OriginalProtocolPath;
            }

            if (isResultsPersisted)
            {
                ResultsFile.FullPath = Package.OriginalResultsPath;
            }
        }

        private void Update3DPlateView()
        {
            // Only the first active section that is a TransformEditorBase is updated.
            var editor = activeSections.OfType<TransformEditorBase>().FirstOrDefault();

            // The 3D view is used only when it is enabled and the plate's well count is at most
            // the integer value of Selected3DView. A plate with more wells than that value gets
            // the flat view.
            bool show3DView = Enable3DPlateView ? NormeRex.Data.SupportedMeasurementsExtensions.GetNumWells(DataHub.Measurements) <= (int)Selected3DView : false;

            // The value is worked out before the editor check, but nothing changes when no
            // transform editor section is active.
            if (editor == null)
            {
                return;
            }

            // A null Previewer skips the update. The rack size is passed as the integer value of
            // SelectedRack3DViewSize.
            editor.Previewer?.UpdatePlateControlViewMode(show3DView, (int)SelectedRack3DViewSize);
        }

        /// <summary>
        /// Turns a plug-in message into one notification. The closure objects keep the message, so
        /// a link action can use it when the user clicks the link later.
        /// </summary>
        private void ShowSaamNotification(PluginSaamMessageInfo pluginMessage)
        {
            var messageClosure = new SaamMessageClosure();
            messageClosure.Owner = this;
            messageClosure.PluginMessage = pluginMessage;

            SaamMessageType messageType;

            // Information and Error keep their type, and every other type is shown as a Warning.
            switch (messageClosure.PluginMessage.Type)
            {
                case SaamMessageType.Information:
                    messageType = SaamMessageType.Information;
                    break;
                case SaamMessageType.Error:
                    messageType = SaamMessageType.Error;
                    break;
                default:
                    messageType = SaamMessageType.Warning;
                    break;
            }

            // The three display paths exclude each other: a help topic wins, then a transform
            // property target, then the default log link.
            if (!string.IsNullOrWhiteSpace(messageClosure.PluginMessage.HelpTopicId))
            {
                var helpClosure = new ContextHelpClosure();
                helpClosure.Parent = messageClosure;
                helpClosure.HelpTopic = helpClosure.Parent.PluginMessage.HelpTopicId;

                SaamProvider.Display(helpClosure.Parent.PluginMessage.MessageInfo, messageType, true, helpClosure.Parent.PluginMessage.CanSuppress, helpClosure.Parent.PluginMessage.Message, new NormeRex.LinkAction[1] { new NormeRex.LinkAction(helpClosure.ShowHelpAndRemove) });

                return;
            }

            // A transform index without a non-blank property name falls through to the default
            // path.
            if (messageClosure.PluginMessage.UTransformIndex.HasValue)
            {
                if (!string.IsNullOrWhiteSpace(messageClosure.PluginMessage.PropertyName))
                {
                    var settingClosure = new SettingUpdateClosure();
                    settingClosure.Parent = messageClosure;
                    // The plug-in index is reduced by one before it is stored. For example,
                    // UTransformIndex 3 gives ParameterValue 2.
                    settingClosure.ParameterValue = settingClosure.Parent.PluginMessage.UTransformIndex.Value - 1;
                    settingClosure.ParameterName = settingClosure.Parent.PluginMessage.PropertyName;

                    SaamProvider.Display(settingClosure.Parent.PluginMessage.MessageInfo, messageType, true, settingClosure.Parent.PluginMessage.CanSuppress, settingClosure.Parent.PluginMessage.Message, new NormeRex.LinkAction[1] { new NormeRex.LinkAction(settingClosure.ApplySetting) });

                    return;
                }
            }

            // Error messages point to the Error log and all other types point to the Calculation
            // log.
            string logName = messageType == SaamMessageType.Error ? "Error" : "Calculation";
            string logViewText = messageClosure.PluginMessage.ShouldRaiseLogView ? string.Concat("View the <a>", logName, " Log</a> for more details.") : "";
            // The space separator is always added, so when ShouldRaiseLogView is false the message
            // text ends with a trailing space. The link action is OnSaamError on the message
            // closure.
            SaamProvider.Display(messageClosure.PluginMessage.MessageInfo, messageType, true, messageClosure.PluginMessage.CanSuppress, string.Concat(messageClosure.PluginMessage.Message, " ", logViewText), new NormeRex.LinkAction[1] { new NormeRex.LinkAction(messageClosure.OnSaamError) });
        }

        private void ShowTransformProperty(int transformIndex, string propertyName)
        {
            // Layout is forced right after the panel is made visible and before the editor is
            // asked to activate the property, so activation runs against the updated layout. When
            // the panel is already visible, no layout pass is forced.
            if (PropertiesPanelVisible == false)
            {
                PropertiesPanelVisible = true;
                Owner.UpdateLayout();
            }

            Owner.matrixTransformEditor.ActivateTransformProperty(transformIndex, propertyName);
        }
    }
}
