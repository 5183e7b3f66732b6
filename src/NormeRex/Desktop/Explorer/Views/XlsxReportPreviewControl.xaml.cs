/*
 * Shows an Excel report file in a SpreadsheetGear workbook viewer. SetReportFilePath stores the
 * path and loads the workbook under a viewer lock, opens it with the current culture, applies
 * shared configuration and a constrained context menu, then formats the active sheet. Load
 * failures are logged and end in an error popup. Tab changes reapply the sheet formatting, and the
 * viewer's own error display is suppressed.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.IO;
using global::SpreadsheetGear;
using global::SpreadsheetGear.Advanced.Cells;
using global::SpreadsheetGear.Windows.Controls;
using global::System.ComponentModel;
using global::System.Windows.Markup;
using NormeRex.Common.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using GalaSoft.MvvmLight.Ioc;

namespace NormeRex.Desktop.Explorer.Views
{
    /// <summary>
    /// Preview Excel report
    /// </summary>
    public partial class XlsxReportPreviewControl : UserControl, IComponentConnector
    {
        private string sheetReportFilePath;
        private readonly INotificationService popupNotificationService;
        private readonly ILog log;

        public XlsxReportPreviewControl(IDependencyContainer container)
        {
            InitializeComponent();

            this.popupNotificationService = container.Resolve<INotificationService>();
            this.log = container.Resolve<ILog>();
        }

        private string SheetReportFilePath
        {
            get => this.sheetReportFilePath;
            set => this.sheetReportFilePath = value;
        }

        private INotificationService PopupNotificationService => this.popupNotificationService;

        private ILog Log => this.log;

        private bool InitializeWorkbook()
        {
            // Declared outside the try so the finally can release the lock after any later step
            // throws; it stays null if Lock itself throws.
            WorkbookLocker lockedBook = null;
            try
            {
                lockedBook = WorkbookLocker.Lock(this.WorkbookViewer);

                // A missing file returns false without an exception, so the caller still shows its
                // popup.
                if (!File.Exists(this.SheetReportFilePath))
                {
                    this.Log.Error("Workbook file is not available at \"" + this.SheetReportFilePath + "\".");

                    return false;
                }

                var book = global::SpreadsheetGear.Factory.GetWorkbook(this.SheetReportFilePath, CultureInfo.CurrentCulture);
                // The workbook is attached before the helper calls because they receive the
                // viewer, not the workbook.
                this.WorkbookViewer.ActiveWorkbook = book;
                SpreadSheetGearHelper.ConfigureWorkbook(this.WorkbookViewer);

                SpreadSheetGearHelper.GenerateConstrainedContextMenu(WorkbookViewer, DataContext);

                // Only the sheet active on load is formatted here; other sheets get the same
                // settings when their tab is selected.
                InitWorksheet(this.WorkbookViewer.ActiveWorksheet);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from opening the file or from the helpers becomes false, which
                // makes the caller show its popup.
                this.Log.Error("Workbook initialization failed.", ex);
                return false;
            }
            finally
            {
                lockedBook?.Dispose();
            }
        }

        private void InitWorksheet(IWorksheet worksheet)
        {
            worksheet.WindowInfo.DisplayGridlines = true;
            worksheet.WindowInfo.DisplayHeadings = true;

            SpreadSheetGearHelper.InitWorksheet(worksheet);
        }

        /// <summary>
        /// Handles active tab change, to set default view for the worksheet.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnWorkBookActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
        {
            // Reads the active worksheet through the workbook rather than using e.Sheet directly.
            this.InitWorksheet(e.Sheet.Workbook.ActiveWorksheet);
        }

        /// <summary>
        /// Called when [workbook show error].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnWorkbookShowError(object sender, ShowErrorEventArgs e)
        {
            // Marking the event handled stops the viewer from showing its own error; nothing is
            // logged.
            e.Handled = true;
        }

        /// <summary>
        /// Sets the path to the report file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void SetReportFilePath(string filePath)
        {
            // Stored first because InitializeWorkbook reads the path from this property; each call
            // loads the file anew and replaces the viewer's workbook.
            this.SheetReportFilePath = filePath;

            if (!this.InitializeWorkbook())
            {
                this.PopupNotificationService.Show("Unable to display the report in a spreadsheet view.", "Report Initialization", NotificationType.Error);
            }
        }
    }
}
