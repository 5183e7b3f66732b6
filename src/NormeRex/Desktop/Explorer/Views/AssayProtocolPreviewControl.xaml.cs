/*
 * Holds a user control that only loads its markup, plus PdfViewerLock, a disposable that closes a
 * PDF viewer's open document. The close always runs on the dispatcher thread that created the
 * lock.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;
using Patagames.Pdf.Net.Controls.Wpf;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class AssayProtocolPreviewControl : UserControl
    {
        public AssayProtocolPreviewControl()
        {
            InitializeComponent();
        }
    }
}

namespace App.PackageSignatures
{
    internal class PdfViewerLock : IDisposable
    {
        private readonly PdfViewer pdfViewer;
        private readonly Dispatcher dispatcher;

        public PdfViewerLock(PdfViewer viewer)
        {
            this.pdfViewer = viewer;
            // Captures the dispatcher of the constructing thread, so the lock must be created on
            // the viewer's UI thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        private Dispatcher Dispatcher { get { return dispatcher; } }

        public void Dispose()
        {
            Trace.WriteLine(ReleaseOnDispatcher());
        }

        private object ReleaseOnDispatcher()
        {
            // Dispose may be called from another thread, so the close is marshalled synchronously
            // with Invoke.
            if (Thread.CurrentThread != Dispatcher.Thread)
                return Dispatcher.Invoke(new Func<object>(ReleaseDocument));
            else
                return ReleaseDocument();
        }

        private object ReleaseDocument()
        {
            // Closes only when a document is loaded; a null viewer or a repeated Dispose just
            // writes the trace message.
            if (pdfViewer?.HasDocument == true)
            {
                pdfViewer?.CloseDocument();
            }
            return "Document lock released.";
        }
    }
}
