using System.Reflection;
using System.Windows.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Helpers.WebBrowserUtility
{
    /// <summary>
    /// Settings of the hosted browser that the WPF WebBrowser does not offer: script error dialogs are
    /// suppressed through the browser's Silent property once it has loaded a document. The context menu
    /// setting is kept for the host; the WPF browser shows its own.
    /// </summary>
    internal class WebBrowserHostUIHandler
    {
        private readonly WebBrowser _webBrowser;

        public WebBrowserHostUIHandler(WebBrowser webBrowser)
        {
            _webBrowser = webBrowser;
            _webBrowser.Navigated += (s, e) => ApplyScriptErrorsSuppressed();
        }

        public bool IsWebBrowserContextMenuEnabled { get; set; } = true;

        public bool ScriptErrorsSuppressed { get; set; }

        private void ApplyScriptErrorsSuppressed()
        {
            var browserField = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            var browser = browserField?.GetValue(_webBrowser);
            browser?.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser, new object[] { ScriptErrorsSuppressed });
        }
    }
}
