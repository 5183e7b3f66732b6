using System;
using NormeRex.Common.Desktop;
using SpreadsheetGear.Windows.Controls;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    /// Runs an action on a workbook view under the view's lock (the workbook steps read and colour cells this way).
    /// </summary>
    public static class WorkbookViewExtensions
    {
        public static void WithLock(this WorkbookView workbook, Action action)
        {
            using (WorkbookLocker.Lock(workbook))
            {
                action();
            }
        }
    }
}
