/*
 * Contract for a UI manager that keeps the original worksheet and chart ranges, raises size
 * validation requests, and updates chart content, returning its size.
 */
using SpreadsheetGear;

namespace NormeRex.Desktop.ExcelChartEditor.Helpers
{
    public interface ICAEMainViewModelUIManager
    {
        IRange OriginalWorksheetRange { get; set; }
        IRange OriginalChartRange { get; set; }
        event System.EventHandler<CustomizationSizeValidationEventArgs> ValidationSizeRequested;
        System.Windows.Size UpdateChartContentAndGetSize(string textToUpdate, bool useOriginalSize);
    }
}
