/*
 * Carries with the download event whether no protocol file existed before this download, so
 * handlers can tell a first download from a repeat.
 */
using System;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class ProtocolDownloadExecutedEventArgs : EventArgs
    {
        private readonly bool _isFirstDownload;

        public ProtocolDownloadExecutedEventArgs(bool isFirstDownload)
        {
            _isFirstDownload = isFirstDownload;
        }

        public bool IsFirstDownload
        {
            get { return _isFirstDownload; }
        }
    }
}
