using System.Reflection;
using System.Windows.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Helpers.WebBrowserUtility
{
    /// <summary>
    /// Settings of the hosted browser that the WPF WebBrowser does not offer, applied to each document it loads: script
    /// error dialogs are suppressed through the browser's Silent property, and the context menu is turned off by the
    /// document's oncontextmenu handler.
    /// </summary>
    internal class WebBrowserHostUIHandler
    {
        private readonly WebBrowser _webBrowser;

        public WebBrowserHostUIHandler(WebBrowser webBrowser)
        {
            _webBrowser = webBrowser;
            _webBrowser.Navigated += (s, e) => ApplyScriptErrorsSuppressed();
            _webBrowser.LoadCompleted += (s, e) => ApplyContextMenuEnabled();
        }

        public bool IsWebBrowserContextMenuEnabled { get; set; } = true;

        public bool ScriptErrorsSuppressed { get; set; }

        private void ApplyScriptErrorsSuppressed()
        {
            var browserField = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            var browser = browserField?.GetValue(_webBrowser);
            browser?.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser, new object[] { ScriptErrorsSuppressed });
        }

        private void ApplyContextMenuEnabled()
        {
            if (!IsWebBrowserContextMenuEnabled)
            {
                _webBrowser.InvokeScript("execScript", "document.oncontextmenu = function () { return false; };", "JavaScript");
            }
        }
    }
}
