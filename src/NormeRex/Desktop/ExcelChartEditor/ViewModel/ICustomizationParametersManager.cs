/*
 * Declares a contract for binding to a ReportChart and generating controls inside a supplied WPF
 * Grid, with paired begin and end update calls.
 */
namespace NormeRex.Desktop.ExcelChartEditor.ViewModel
{
    using NormeRex.Data.Xml;
    using System.Windows.Controls;

    public interface ICustomizationParametersManager
    {
        void BeginUpdate();

        void EndUpdate();

        void Bind(ReportChart report);

        void GenerateControls(Grid parentGrid);
    }
}
