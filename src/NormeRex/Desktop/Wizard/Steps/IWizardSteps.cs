/*
 * Declares wizard step types: FolderSavePath picks which extra macros the macro editor adds,
 * FolderPollUseCase lists use-case values, and IWorkbookViewStep exposes a spreadsheet workbook
 * view with selection, mode flags and zoom.
 */
using Syncfusion.Windows.Shared;
using SpreadsheetGear.Windows.Controls;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    /// MacrosEditorViewModel switches on this value, and None adds no extra macros.
    /// </summary>
    public enum FolderSavePath
    {
        Results,
        Reports,
        MtaTextEditor,
        None
    }

    public enum FolderPollUseCase
    {
        LaunchImport,
        LaunchImportCalculate,
        LaunchImportPDF,
        LaunchImportXLSX,
        LaunchImportDOCX,
        LaunchImportPrint,
        Advanced
    }

    public interface IWorkbookViewStep
    {
        WorkbookView Workbook { get; }
        string SelectedCells { get; }
        bool IsInMultipleFilesMode { get; }

        bool IsConfigureMetaImport { get; }

        bool IsInvalidWorkbook { get; }

        void ZoomIn();
        void ZoomOut();
    }
}
