using System.Windows.Forms;

namespace QuavaRia
{
    /// <summary>
    /// A form that never shows itself and hosts a web browser: it loads Url, does its Operation once
    /// the document is complete (keeps the page text, prints it to the default printer, or shows the
    /// print preview), then closes, which ends the Application.Run that shows it.
    /// </summary>
    public class HiddenWebBrowser : Form
    {
        public enum WebBrowserOperation
        {
            Download,
            PrintToDefault,
            PrintPreview
        }

        private readonly WebBrowser _browser = new WebBrowser();

        public HiddenWebBrowser()
        {
            ShowInTaskbar = false;
            WindowState = FormWindowState.Minimized;
            Opacity = 0;
            _browser.ScriptErrorsSuppressed = true;
            _browser.DocumentCompleted += OnDocumentCompleted;
            Controls.Add(_browser);
        }

        public string Url { get; set; }

        public WebBrowserOperation Operation { get; set; }

        /// <summary>
        /// The text of the loaded page; empty until the document is complete.
        /// </summary>
        public string DocumentText { get; private set; } = string.Empty;

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            Visible = false;
            _browser.Navigate(Url);
        }

        private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            switch (Operation)
            {
                case WebBrowserOperation.Download:
                    DocumentText = _browser.DocumentText;
                    break;
                case WebBrowserOperation.PrintToDefault:
                    _browser.Print();
                    break;
                case WebBrowserOperation.PrintPreview:
                    _browser.ShowPrintPreviewDialog();
                    break;
            }
            Close();
        }
    }
}
