using SpreadsheetGear.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows;

namespace NormeRex.Desktop.ExcelChartEditor.Helpers
{
    /// <summary>
    /// Provides interface for workbook manipulation purposes.
    /// </summary>
    public interface ICAEWorkbookUIManager : IDisposable
    {
        /// <summary>
        /// Initializes workbook events.
        /// </summary>
        /// <param name="workbook">The workbook.</param>
        /// <param name="clearExistingContextMenuItems">If set to true clears existing context menu items.</param>
        void InitializeWorkbookEvents(WorkbookView workbook, bool clearExistingContextMenuItems);

        /// <summary>
        /// Raised when a chart entry in the workbook context menu is clicked.
        /// </summary>
        event RoutedEventHandler ChartMenuItemClick;
        /// <summary>
        /// Shows chart editor.
        /// </summary>
        /// <param name="reportChart">The report chart.</param>
        void ShowCAEWindow(Data.Xml.ReportChart reportChart);

        /// <summary>
        /// Raised when the editor window opened by ShowCAEWindow closes, with its result.
        /// </summary>
        event EventHandler<CAEResultEventArgs> CAEWindowClosed;

        /// <summary>
        /// Handlers set Result on the arguments to decide how unsaved changes are handled.
        /// </summary>
        event EventHandler<MessageBoxResultEventArgs> UnsavedChangesActionRequested;
        /// <summary>
        /// The string argument holds the error message text.
        /// </summary>
        event EventHandler<string> ErrorOccurred;

        /// <summary>
        /// Gets the current chart id.
        /// </summary>
        /// <returns>Current chart id or null.</returns>
        string GetCurrentChartId();

        /// <summary>
        /// Fills context menu item list with chart ids.
        /// </summary>
        /// <param name="charts">Charts.</param>
        void FillExistingCharts(IEnumerable<string> charts);
    }
}
