/*
 * Builds a preview for an assay results package. The constructor validates the package's
 * signatures, picks a results version and loads display data from the protocol package that
 * version references. The PDF report preview is produced lazily: the first read of
 * PdfReportFilePath queues a thread-pool job that converts the latest report XML to PDF. That job
 * posts its loading-state changes back to the SynchronizationContext captured in the constructor.
 * The generated PDF is deleted on dispose. Opening is gated by the OpenResults permission only.
 */
using System;
using System.IO;
using System.Threading;
using App.PackageSignatures;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data.Persistence;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Signatures;
using Operations = NormeRex.Desktop.Security.Operations;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class LocalResultsPreviewViewModel : AssayPreviewViewModelBase, ICanBeElectronicallySigned
    {
        private readonly string _assayResultsFilePath;
        private readonly PackageSignatureChecker _electronicSignatures;
        private string _pdfReportFilePath;
        /// <summary>
        /// Ensures the background conversion is queued at most once per instance.
        /// </summary>
        private bool _attemptedToDisplayPdfReportFilePath;
        /// <summary>
        /// Captured in the constructor, so the view model must be created on a thread that has a
        /// context; if Current is null, the later Post calls throw NullReferenceException on the
        /// worker thread.
        /// </summary>
        private readonly SynchronizationContext _syncRoot;
        private bool _hasReportPreview;
        private bool _isLoadingPdfPreview;
        private bool _isPackageSigned;
        private string _approvalStatus;

        private readonly RelayCommand _signCommand;
        private readonly RelayCommand _openCommand;

        public LocalResultsPreviewViewModel(IDependencyContainer container, string assayResultsFilePath) : base(container)
        {
            _signCommand = new RelayCommand(SignPackage, CanSignPackage);
            _openCommand = new RelayCommand(OpenPackage);
            // Captured before any background work can be queued, since LoadPreviewPdf depends on
            // it.
            _syncRoot = SynchronizationContext.Current;
            IsLaunchable = true;
            _assayResultsFilePath = assayResultsFilePath;
            _electronicSignatures = new PackageSignatureChecker(container, assayResultsFilePath);

            // Runs the whole package read synchronously during construction.
            LoadAssayResults();
        }

        public bool HasReportPreview
        {
            get => _hasReportPreview;
            // Raises no change notification; it is assigned only inside LoadAssayResults, during
            // construction, before any binding reads it.
            private set => _hasReportPreview = value;
        }

        public string PdfReportFilePath
        {
            get
            {
                // The first read returns the current value, normally null. The view receives the
                // generated path when LoadPreviewPdf raises PropertyChanged and the getter is read
                // again, and the flag prevents a second job.
                if (!_attemptedToDisplayPdfReportFilePath)
                {
                    ThreadPool.QueueUserWorkItem(LoadPreviewPdf);
                    _attemptedToDisplayPdfReportFilePath = true;
                }

                return _pdfReportFilePath;
            }
        }

        public bool IsLoadingPdfPreview
        {
            get => _isLoadingPdfPreview;
            private set
            {
                if (_isLoadingPdfPreview == value)
                {
                    return;
                }
                _isLoadingPdfPreview = value;
                RaisePropertyChanged(() => IsLoadingPdfPreview);
            }
        }

        public bool UseElectronicSignatures => Security.UseElectronicSignatures;

        public bool IsPackageSigned
        {
            get => _isPackageSigned;
            private set
            {
                if (_isPackageSigned == value)
                {
                    return;
                }
                _isPackageSigned = value;
                RaisePropertyChanged(() => IsPackageSigned);
            }
        }

        public string ApprovalStatus
        {
            get => _approvalStatus;
            private set
            {
                if (_approvalStatus == value)
                {
                    return;
                }
                _approvalStatus = value;
                RaisePropertyChanged(() => ApprovalStatus);
            }
        }

        public RelayCommand SignCommand => _signCommand;

        public RelayCommand OpenCommand => _openCommand;

        private void LoadAssayResults()
        {
            using (var sandbox = PackageFactory.Create(_assayResultsFilePath))
            {
                var results = sandbox.Package as IAssayPackageResults;
                // A package that is not a results package leaves IsValid false and no signature
                // status.
                if (results == null)
                {
                    return;
                }

                // Signatures are validated before any version checks, so the signed state is
                // recorded even when no protocol path is found later.
                UpdateApprovalStatus(_electronicSignatures.ValidatePackage(sandbox));


                // Version choice: Latest is taken if it exists, and only Latest decides
                // HasReportPreview. NUV then overrides the choice if it exists. With both present,
                // the protocol comes from NUV while the report preview still follows Latest.
                IAssayPackageResultsVersion latestVersion = null;

                if (results.Latest != null)
                {
                    if (results.Latest.Exists)
                    {
                        latestVersion = results.Latest;
                        HasReportPreview = File.Exists(latestVersion.ReportFilePath);
                    }
                }

                if (results.NUV.Exists)
                {
                    latestVersion = results.NUV;
                }

                var assayProtocolFilePath = latestVersion?.AssayProtocolFilePath;

                // Both null and empty paths stop here, leaving IsValid false.
                if (assayProtocolFilePath == null || string.IsNullOrEmpty(assayProtocolFilePath))
                {
                    return;
                }

                // The unpacked protocol is disposed after its display data has been copied out.
                using (var assayProtocolPackage = AssayPackageManager.UnPack(assayProtocolFilePath))
                {
                    var protocol = assayProtocolPackage as IAssayPackageProtocol;

                    if (protocol == null)
                    {
                        return;
                    }

                    // ReSharper disable once VirtualMemberCallInContructor
                    DisplayName = GetAssayProtocolName(protocol);
                    InitLogo(GetAssayLogoImage(protocol));
                    _description = GetAssayProtocolOverview(protocol);
                    _pdfLink = GetPdfLink(protocol);
                    ProtocolReferences = GetAssayProtocolResourceReferences(protocol);
                }

                // Reached only when a protocol was found and its display data was loaded.
                IsValid = true;
            }
        }

        private void UpdateApprovalStatus(PackageSignatureChecker.ValidationResult packageSignatureStatus)
        {
            // Same rule as the protocol preview: signed only with the feature enabled and a Valid
            // state.
            IsPackageSigned = UseElectronicSignatures && packageSignatureStatus.State == SignaturesState.Valid;
            if (!IsPackageSigned)
            {
                return;
            }

            ApprovalStatus = _electronicSignatures.BuildSignatureSummary(packageSignatureStatus);
        }

        private bool CanSignPackage() => Security.UseElectronicSignatures;

        private void SignPackage()
        {
            if (!CanSignPackage())
            {
                return;
            }

            _electronicSignatures.RefreshSignatureStatus();
            UpdateApprovalStatus(_electronicSignatures.PackageSignatureStatus);
        }

        public override void Launch()
        {
            // Unlike protocol launch, there is no approval check here, only the OpenResults
            // permission.
            if (!Security.CanPerformOperation(Operations.OpenResults))
            {
                return;
            }

            PackageEditors.LaunchAssayPackage(_assayResultsFilePath);
        }

        private void OpenPackage() => Launch();

        private void LoadPreviewPdf(object state)
        {
            // The job runs on a thread-pool thread, so bound properties are changed through the
            // captured context.
            _syncRoot.Post(delegate { IsLoadingPdfPreview = true; }, null);

            // When no report file was found at load time, generation is skipped but the final post
            // still runs, leaving the path null.
            if (HasReportPreview) GeneratePreviewPdf();

            // Clears the loading flag and tells the view to re-read the path; the flag set in the
            // getter keeps that re-read from queuing another job.
            _syncRoot.Post(delegate
            {
                IsLoadingPdfPreview = false;
                RaisePropertyChanged(() => PdfReportFilePath);
            }, null);
        }

        private void GeneratePreviewPdf()
        {
            using (var sandbox = PackageFactory.Create(_assayResultsFilePath))
            {
                var results = sandbox.Package as IAssayPackageResults;
                // Only Latest is used here, not NUV. Missing values become empty strings, which
                // File.Exists reports as absent, so the method returns early.
                var reportAbsoluteFilePath = results?.Latest?.ReportFilePath ?? "";

                var assayProtocolAbsoluteFilePath = results?.Latest?.AssayProtocolFilePath ?? "";

                if (!File.Exists(reportAbsoluteFilePath) || !File.Exists(assayProtocolAbsoluteFilePath))
                {
                    return;
                }

                using (var assayProtocolPackage = AssayPackageManager.UnPack(assayProtocolAbsoluteFilePath))
                {
                    var protocol = assayProtocolPackage as IAssayPackageProtocol;

                    if (protocol == null)
                    {
                        return;
                    }

                    try
                    {
                        // The migration runs on the report file before the conversion reads it.
                        XmlMigrator.MigrateFile(reportAbsoluteFilePath);
                        // The path is written on the worker thread and read on the UI thread only
                        // after the subsequent post.
                        _pdfReportFilePath = Container.Resolve<Reporting.Reporting>().ConvertXmlReport(protocol, reportAbsoluteFilePath, ReportXmlConversion.FileSaveFormat.Pdf);
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion is only logged. The path stays null, and
                        // LoadPreviewPdf still clears the loading flag.
                        Log.Error("Failed to convert the given .report.xml into a PDF document.", ex);
                    }
                }
            }
        }

        protected override void DisposeImpl()
        {
            // The guard makes repeated dispose calls do nothing.
            if (_isDisposed)
            {
                return;
            }

            base.DisposeImpl();
            // Removes the PDF produced by GeneratePreviewPdf, if one was produced.
            FileStorage.DeleteFile(_pdfReportFilePath);

            _isDisposed = true;
        }
    }
}
