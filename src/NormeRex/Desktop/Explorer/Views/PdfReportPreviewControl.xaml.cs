/*
 * Shows one PDF report scaled to fit the viewer and reloads whenever the data context changes.
 * Each change first closes the open document, then loads the new view model's file only if it
 * exists, and hands the viewer wrapper to that view model. The wrapper is created once in the
 * constructor and disposed once by Dispose.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Patagames.Pdf.Net.Controls.Wpf;
using App.PackageSignatures;
using NormeRex.Desktop.Explorer.ViewModels;

namespace NormeRex.Desktop.Explorer.Views
{
    /// <summary>
    /// Interaction logic for PdfReportPreviewControl.xaml
    /// </summary>
    public partial class PdfReportPreviewControl: IDisposable
    {
        private bool _disposed;
        private readonly PdfViewerLock _viewerManager;

        public PdfReportPreviewControl()
        {
            InitializeComponent();
            pdfViewer.InitializeComponent();
            // Subscribing in the constructor means the first data context assignment also loads a
            // report.
            this.DataContextChanged += OnDataContextChanged;
            _viewerManager = new PdfViewerLock(pdfViewer);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This runs on every change, so a null or non-report data context leaves the viewer
            // empty.
            pdfViewer.CloseDocument();

            if (e.NewValue is PdfReportPreviewViewModel reportPreview)
            {
                if (File.Exists(reportPreview.PdfReportFilePath))
                {
                    pdfViewer.LoadDocument(reportPreview.PdfReportFilePath, String.Empty);
                    pdfViewer.SizeMode = SizeModes.FitToSize;
                    reportPreview.SetDisposable(_viewerManager);
                }
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _viewerManager.Dispose();
            _disposed = true;
        }
    }
}
