/*
 * Hides every top-level window of the current process, then brings back to the front only a chosen
 * set: windows holding a static "not responding" label, and visible monitored windows.
 * RaiseWindowsAsync fills the shared handle list and must run before BringWindowsToFront, which
 * shows those windows and then empties the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using NormeRex.Desktop.Native;

namespace Auditing
{
    internal class ProcessWindowRaiser
    {
        /// <summary>
        /// Holds the handles to reshow. A handle can appear twice if it is found both ways.
        /// </summary>
        private readonly List<IntPtr> _exceptionNotResponding = new List<IntPtr>();

        public async Task RaiseWindowsAsync(IEnumerable<WindowMonitor> windows)
        {
            var process = Process.GetCurrentProcess();
            _exceptionNotResponding.Clear();
            foreach (var parent in GetProgramWindowHandles(process.Id))
            {
                var child = Windows.FindWindowEx(parent, IntPtr.Zero, "Static", "The program is not responding.");
                if (!child.Equals(IntPtr.Zero))
                {
                    _exceptionNotResponding.Add(parent);
                }
                // Every enumerated window is hidden, so a window not recorded above stays hidden.
                Windows.ShowWindow(parent, ShowWindowOption.Hide);
            }
            foreach (var lodgedWindow in windows)
            {
                // Only visible monitored windows with a nonzero handle are added.
                if (await lodgedWindow.GetVisibilityAsync() != Visibility.Visible)
                    continue;

                var handle = await lodgedWindow.GetHandleAsync();
                if (!handle.Equals(IntPtr.Zero))
                {
                    _exceptionNotResponding.Add(handle);
                }
            }
        }

        public void BringWindowsToFront()
        {
            foreach (var handle in _exceptionNotResponding)
            {
                // Making the window briefly topmost lifts it above other windows; clearing topmost
                // afterwards returns it to normal stacking.
                Windows.SetWindowZOrder(handle, SetWindowPosZOrderOptions.Topmost);
                // A nonzero result means the window is minimized, so it is restored before being
                // shown.
                if (Windows.IsIconic(handle) != 0)
                {
                    Windows.ShowWindow(handle, ShowWindowOption.Restore);
                }
                Windows.ShowWindow(handle, ShowWindowOption.Show);
                Windows.SetWindowZOrder(handle, SetWindowPosZOrderOptions.NoTopmost);
            }
            _exceptionNotResponding.Clear();
        }

        /// <summary>
        /// Retrieves the window handles for all window and dialogs for a specific process.
        /// </summary>
        /// <param name="processId">The process ID of the process for which to retrieve the window handles.</param>
        /// <returns>List of handles for the windows owned by the process.</returns>
        private static IReadOnlyList<IntPtr> GetProgramWindowHandles(int processId)
        {
            var members = new List<IntPtr>();
            // The windows are gathered per thread. The callback returns true so enumeration
            // continues through every window of that thread, and the results from all threads
            // build up in one list.
            foreach (ProcessThread thread in Process.GetProcessById(processId).Threads)
            {
                var id = thread.Id;
                Windows.EnumThreadDelegate func = (window, id1) =>
                {
                    members.Add(window);
                    return true;
                };
                var res = Windows.EnumThreadWindows(id, func, IntPtr.Zero);
            }

            return members;
        }
    }
}
