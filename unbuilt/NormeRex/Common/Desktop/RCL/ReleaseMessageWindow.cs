/*
 * Runs the release log check on a pool thread for a given window and, when a newer release exists,
 * shows a modal dialog listing the changes on the thread that started the check.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NormeRex.Data.Xml;

namespace NormeRex.Common.Desktop.RCL
{
    /// <summary>
    /// Wires up a apecific window to the Release information contained in the ReleaseLogManager
    /// static class.
    /// </summary>
    public static class ReleaseMessageWindow
    {
        /// <summary>
        /// Sets up the Release management for a Window
        /// </summary>
        /// <param name="releaseDate">Set by the App to UTC file date</param>
        /// <param name="releaseLogUri">Resolved Uri pointing to the log location</param>
        /// <param name="owner">Window to set ownership of the dialogs</param>
        public static void CheckForUpdates(DateTime releaseDate, string releaseLogUri,
            Window owner)
        {
            // Captured on the calling thread, so CheckForUpdates must be called from the window's
            // UI thread for the dialog to open there.
            var d = Dispatcher.CurrentDispatcher;
            Action<bool> checkCompleted = res =>
            {
                if (!res)
                    return;
                d.Invoke(() => NewReleaseDialog(owner));
            };
            RunCheck(releaseDate, releaseLogUri,checkCompleted);
        }

        /// <summary>
        /// Runs the release check in the background passing back 
        /// the result.
        /// </summary>
        private static void RunCheck(DateTime releaseDate, string releaseLogUri,Action<bool> runWhenComplete)
        {
            bool ok = ThreadPool.QueueUserWorkItem(s =>
            {
                bool hasNewerRelease = false;
                try
                {
                    // Init is started without being awaited; it resets the gate before its first
                    // await, so the next call blocks in WaitForWork until the log is loaded.
                    ReleaseLogManager.Init(releaseDate, releaseLogUri);
                    hasNewerRelease = !ReleaseLogManager.IsCurrentVersionLatest();
                }
                catch
                {
                }
                // Any exception above leaves hasNewerRelease false, so a failed check still
                // invokes the callback but shows no dialog.
                runWhenComplete?.Invoke(hasNewerRelease);
            });
        }

        private static void NewReleaseDialog(Window owner)
        {
            //show dialog
            new ReleaseMessageDialog
            {
                // Each getter waits on the same gate, which is already open here because the
                // dialog is only requested after the check has finished.
                DataContext=new ReleaseLogViewModel(ReleaseLogManager.GetProductName(),
                    ReleaseLogManager.GetHomeLink(),
                    ReleaseLogManager.GetChangesSinceCurrentVersion().ToList()
                    ),
                Owner=owner
            }.ShowDialog();
        }
    }
}
