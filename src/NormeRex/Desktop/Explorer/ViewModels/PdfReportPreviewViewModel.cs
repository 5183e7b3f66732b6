/*
 * Previews a PDF report by copying it to a temporary file that the view shows, while Launch opens
 * the original path through the system. The temporary copy is deleted on dispose, and a failed
 * delete is logged as a warning rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using GalaSoft.MvvmLight.Command;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class PdfReportPreviewViewModel : AssayPreviewViewModelBase
    {
        private readonly string _pdfReportFilePath;
        private readonly string _temporaryPdfReportFilePath;

        private readonly RelayCommand _launchCommand;

        public PdfReportPreviewViewModel(IDependencyContainer container, string pdfReportFilePath) : base(container)
        {
            _pdfReportFilePath = pdfReportFilePath;
            // The view binds to this copy, not to the original file.
            _temporaryPdfReportFilePath = FileOperations.CopyToTemp(pdfReportFilePath, Sandbox);
            _launchCommand = new RelayCommand(LaunchAssay);
        }

        public string PdfReportFilePath => _temporaryPdfReportFilePath;

        public RelayCommand LaunchCommand => _launchCommand;

        public override void Launch()
        {
            try
            {
                // Opens the original path rather than the temporary copy.
                Process.Start(_pdfReportFilePath);
            }
            catch (Exception ex)
            {
                Log.Error("PDF document could not be opened.", ex);
                // Besides logging, the user sees a warning popup and no exception leaves the
                // method.
                PopupNotificationService.Show("PDF viewer could not be started. Please ensure you own an appropriate application and try again.", "NormeRex", NotificationType.Warning);
            }
        }

        private void LaunchAssay() => Launch();

        protected override void DisposeImpl()
        {
            // The base dispose runs before the guard, so it runs again on every repeated call;
            // only the file deletion is guarded.
            base.DisposeImpl();
            if (_isDisposed)
            {
                return;
            }

            if (File.Exists(PdfReportFilePath))
            {
                // Delete errors are caught so that disposal still completes and sets _isDisposed.
                try
                {
                    File.Delete(PdfReportFilePath);
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to delete a temporary pdf preview file.", ex);
                }
            }

            _isDisposed = true;
        }
    }
}
