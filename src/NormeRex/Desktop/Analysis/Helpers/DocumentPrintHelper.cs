using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Xps.Packaging;
using ImportWizard;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Native;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.PlugIns.Signatures;
using Patagames.Pdf;
using Patagames.Pdf.Net;
using Patagames.Pdf.Net.Controls.Wpf;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public class DocumentPrintHelper
    {       
        private readonly IDependencyContainer m_container;
        private readonly IAssayPackageContent m_package;
        private readonly Func<PrintableDocument> m_documentProvider;
        private readonly Func<Task<bool>> m_confirmPendingChangesDelegate;

        public DocumentPrintHelper(IDependencyContainer container, Func<PrintableDocument> documentProvider, Func<Task<bool>> confirmPendingChangesDelegate)
        {
            if (container == null) { throw new ArgumentNullException(nameof(container)); }
            m_container = container;
            m_documentProvider = documentProvider ?? throw new ArgumentNullException(nameof(documentProvider));
            m_confirmPendingChangesDelegate = confirmPendingChangesDelegate;
            m_package = container.Resolve<IAssayPackageContent>();
        }

        private IDependencyContainer Container => m_container;
        private IProtectedFileOperations ProtectedFileOperations => Container.Resolve<IProtectedFileOperations>();

        private IElectronicSignatures ElectronicSignatures => Container.Resolve<IElectronicSignatures>();
        private IAssayPackageContent Package => m_package;

        /// <summary>
        /// This is async void, so exceptions from the confirmation delegate or from signature
        /// resolution are not observed by the caller. Without a confirmation delegate, printing
        /// skips straight to the signature check.
        /// </summary>
        public async void PrintPdf(bool showNotification, bool showPrinterSelection)
        {
            // A false result from the pending-changes prompt cancels the print before any
            // signature is requested.
            if (m_confirmPendingChangesDelegate != null && !await m_confirmPendingChangesDelegate()) { return; }
            // The signature is requested before any printer check, so a signed and saved result
            // can exist even if no printer is found afterwards.
            if (!ResolvePrintSignature(showNotification)) { return; }

            var helper = CreatePrintJob();

            helper.PrintReport(showNotification, showPrinterSelection);
        }

        /// <summary>
        /// Preview does not ask for a print signature; the signature is only requested when
        /// printing runs, through PrintPdf or the preview's print command.
        /// </summary>
        public async void PrintPreviewPdf(Window ownerWindow)
        {
            if (m_confirmPendingChangesDelegate != null && !await m_confirmPendingChangesDelegate()) { return; }

            var helper = CreatePrintJob();
                               
            helper.PrintPreview(ownerWindow);
        }

        private PrintJob CreatePrintJob()
        {
            return new PrintJob(Container, m_documentProvider()) { ResolveSignature = ResolvePrintSignature };
        }

        /// <summary>
        /// Returns false when the user does not sign, which stops the print. The prompt is
        /// suppressed when notifications are off, and the results are saved only when the signature
        /// report asks for it.
        /// </summary>
        private bool ResolvePrintSignature(bool showNotification)
        {
            var dataHub = Container.Resolve<AssayProtocolDataHub>();
            var signaturesPath = Package.GetResultsSignaturesPath();
            var report = ElectronicSignatures.ResolveResultsAuthorshipPermission(signaturesPath, AuthoredOperation.Print,
                ProtectedFileOperations.IsReadOnly(Package.OriginalResultsPath), !showNotification);
            if (!report.IsSigned) { return false; }

            if (report.ShouldSaveDocument)
            {
                dataHub.CalcSaveSignedResultsAndNotify(report.ShouldUnlockDocument, !showNotification);
            }
            return true;
        }

        private class PrintJob
        {
            private readonly IDependencyContainer m_container;
            // used when printing this document in its entirety
            private static DocumentPaginator s_paginator;
            private readonly PrintableDocument m_document;
            private bool m_customPageSize;
            /// <summary>
            /// PrintPreview assigns this package before the preview opens; ShowPreviewWindow
            /// depends on it, and any exception is caught by PrintPreview.
            /// </summary>
            private XpsDocument m_finalXpsPackage;    
            private Window m_ownerWindow;

            public Func<bool, bool> ResolveSignature { get; set; }

            public PrintJob(IDependencyContainer container, PrintableDocument document)
            {
                if (container == null) { throw new ArgumentNullException(nameof(container)); }
                m_container = container;
                m_document = document ?? throw new ArgumentNullException(nameof(document));
            }

            private IDependencyContainer Container => m_container;
            private PrintableDocument Document => m_document;

            private ISaamProvider SaamProvider => Container.Resolve<ISaamProvider>();
            private ISecurityManagerClient SecurityManagerClient => Container.Resolve<ISecurityManagerClient>();
            private INotificationService NotificationService => Container.Resolve<INotificationService>();
            private IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();
            private ILog Log => Container.Resolve<ILog>();

            public static void ResetCachedPaginator()
            {
                s_paginator = null;
            }

            public void PrintReport(bool showNotification, bool showPrinterSelection)
            {
                // Make sure a printer is available
                if (!CheckForPrintersAvailability(true)) { return; }

                var dialog = new PrintDialog();
                var paginator = PreparePrintableDocument(dialog); 
                if (paginator == null)
                {                    
                    ShowDocumentNotReadyNotification();
                    return;
                }

                try
                {
                    // sites have the option to turn off the print selection dialog
                    // if they don't want to allow a custom printer to be selected
                    if (showPrinterSelection)
                    {
                        var result = dialog.ShowDialog();
                        if (!result.HasValue || !result.Value)
                        {
                            // canceled
                            if (showNotification)
                            {
                                NotificationService.Show("The print operation is cancelled.", "Print Cancelled", NotificationType.Information);
                            }                            
                            return;
                        }                        
                    }                                                     

                    // Locking on this only serializes prints started through this same PrintJob
                    // instance; separate instances made by CreatePrintJob do not wait on each
                    // other.
                    lock (this)
                    {
                        // Force the Main window to get focus before initiating the dialog.
                        // This is used because initiating print operations directly from
                        // PlugIns is not recognized by Windows as being for a top-level window.
                        Windows.SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(Container.Resolve<IMainWindow>().Self).Handle);

                        // PrintDocument runs while the main window is in the foreground, so any
                        // exception it throws ends up in NotifyPrintError and no audit entry is
                        // written.
                        dialog.PrintDocument(paginator, "Report");
                    }

                    // send dialog result to Audit Trail
                    var message = "The report for " + Document.Description + " has been sent to the printer.";
                    Log.Debug(message);
                    SecurityManagerClient.AddAuditTrailEntryOperation("Print Operation", message);

                    // notify that printing succeeded
                    if (showNotification)
                    {
                        NotificationService.Show("The report has been sent to the printer.", "Report Printed", NotificationType.Success);
                    }                                       
                }
                catch (Exception ex)
                {
                    NotifyPrintError(ex, false, showNotification);
                }
            }

            // this method is very similar to PrintReport(), though we do differ on how the resulting doc
            // is shown (PrintReport simply calls dialog.PrintDocument(), but here we need to create a dialog
            // that will actually show the doc).
            public void PrintPreview(Window ownerWindow)
            {
                // Make sure we have a document to print and a printer is available
                var document = Document;
                if (document == null) { return; }

                if (!CheckForPrintersAvailability(true)) { return; }

                var dialog = new PrintDialog(); // needed to get size of printing area etc.
                var paginator = PreparePrintableDocument(dialog);
                if (paginator == null)
                {
                    ShowDocumentNotReadyNotification();
                    return;
                }

                try
                {
                    m_ownerWindow = ownerWindow;
                    var previewPath = NormeRex.Common.FilePathHelper.GenerateTemporaryFilePath(".xps");
                    m_finalXpsPackage = CreatePreviewPackage(paginator, previewPath);
                    // The preview is modal, so its package is closed and deleted once it is shut.
                    ShowPreviewWindow();
                    m_finalXpsPackage.Close();
                    NormeRex.Common.FilePathHelper.DeleteTemporaryFile(previewPath);
                }
                catch (Exception ex)
                {
                    NotifyPrintError(ex, true, true);
                }
            }

            private static XpsDocument CreatePreviewPackage(DocumentPaginator paginator, string path)
            {
                using (var xps = new XpsDocument(path, System.IO.FileAccess.ReadWrite))
                {
                    XpsDocument.CreateXpsDocumentWriter(xps).Write(paginator);
                }
                return new XpsDocument(path, System.IO.FileAccess.Read);
            }

            private void ShowPreviewWindow()
            {
                var documentViewer = new DocumentViewer()
                {
                    Document = m_finalXpsPackage.GetFixedDocumentSequence()
                };
                documentViewer.CommandBindings.Add(new CommandBinding(ApplicationCommands.Print,
                    ExecutedPrintCommand));

                var preview = Container.Resolve<PrintPreviewWindow>();
                preview.AddViewer(documentViewer);
                if (m_ownerWindow != null)
                {
                    // to parent modeless window
                    preview.Owner = m_ownerWindow;
                }

                preview.ShowDialog();
            }

            /// <summary>
            /// Printing from the preview ribbon always shows the printer dialog and notifications,
            /// whatever options the original PrintPdf call used.
            /// </summary>
            private void ExecutedPrintCommand(object sender, ExecutedRoutedEventArgs args)
            {
                // for print command from PrintPreviewWindow ribbon we need to print to printer
                if (ResolveSignature != null && !ResolveSignature(true)) { return; }
                PrintReport(true, true);
            }

            /// <summary>
            /// The paginator is cached in a static field, so it is shared by every PrintJob and its
            /// page size comes from whichever printer dialog was first used; the cached value stays
            /// until ResetPaginator is called, even if the document or printer changes.
            /// </summary>
            private DocumentPaginator PreparePrintableDocument(PrintDialog printDlg = null)
            {
                // we'll already have the printable document prepared if printing again; we only need 
                // to create the document once.
                if (s_paginator != null) { return s_paginator; }

                var pdfDocument = Document.Document;
                if (pdfDocument == null) { return null; }
                
                printDlg = printDlg ?? new PrintDialog();
                // we need to specify PageSize here so that the printed result will be in correct measures
                var paginator = new PdfDocumentPaginator(pdfDocument, Log)
                {
                    // printDlg.PrintableAreaWidth and PrintableAreaHeight are in XPS Device units: 1/96 of an inch 
                    PageSize = new Size(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight)
                };
                s_paginator = paginator;
                return s_paginator;
            }

            private void ShowDocumentNotReadyNotification()
            {
                NotificationService.Show("The document is not yet ready. Please try again in a few.",
                    "Print Error", NotificationType.Information);
            }

            private void NotifyPrintError(Exception exception, bool isPreview, bool showNotification)
            {
                Log.Error("Failed to generate a printable XPS document.", exception);

                // The error is always logged, even when no message is shown to the user.
                if (!showNotification) { return; }

                var title = isPreview ? "Print Preview Error" : "Print Error";
                // Running out of memory is treated as a report that is too long; every other error
                // shows its own message.
                var message = exception is OutOfMemoryException ?
                    "The report spans too many pages" + (isPreview ? " for print preview" : "") +
                    ". For large data sets like this, we recommend exporting the results instead of printing." :
                    exception.Message;

                MessageBoxManager.Show(
                    message,
                title, 
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    null);
            }

            /// <summary>
            /// When there is no printer, the SAAM message is shown even if showNotification is
            /// false.
            /// </summary>
            private bool CheckForPrintersAvailability(bool showNotification)
            {
                // Protect against situations where no printers are installed. 
                if (IsTherePrinter())
                    return true;

                if (showNotification)
                {     
                    NotificationService.Show("Default printer is not set.", "Printing failed", NotificationType.Error);
                }
                
                // This is raised for any failed check, although IsTherePrinter also fails when a
                // printer exists but is not the default.
                SaamProvider.Display(KnownNotifications.NoPrinters, SaamMessageType.Error, true, true,
                    "No printers are installed. Printing functions will not be available.");
                return false;
            }
        }

        private class PrintPreviewWindow : MonitoredWindow
        {
            public PrintPreviewWindow()
            {
                Content = new Grid()
                {
                    Name = "Root"
                };

                // Because the window starts maximized, the printable-area size set below only
                // applies once it is restored.
                WindowState = WindowState.Maximized;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                
                // Set Dialog window sizes same as printing area
                PrintDialog printDialog = new PrintDialog();
                Height = printDialog.PrintableAreaHeight;
                Width = printDialog.PrintableAreaWidth;
            }

            public void AddViewer(DocumentViewer viewer)
            {
                // Content is always set to a Grid in the constructor, so this cast does not yield
                // null unless Content has been replaced.
                var rootGrid = Content as Grid;
                rootGrid.Children.Add(viewer);
            }
        }

        /// <summary>
        /// Used to check for the presence of any printers.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1922:AccessToStaticMemberViaDerivedType")]
        private static bool IsTherePrinter()
        {
            // A new PrinterSettings points at the default printer, so this only passes when a
            // valid default printer is set.
            var printingDocument = new PrinterSettings();

            if (printingDocument.IsValid)
            {
                //check to see if this is the default printer
                return printingDocument.IsDefaultPrinter;
            }
            return false;
        }

        /// <summary>
        /// Call this after the document changes; otherwise the next print reuses the static
        /// paginator built for the earlier document.
        /// </summary>
        public void ResetPaginator()
        {
            PrintJob.ResetCachedPaginator();
        }
    }
}
