/*
 * Gives the runtime type handle for the Report type, fixed at compile time through typeof.
 */
namespace App.ChartReports
{
    sealed class ReportTypeHandleProvider
    {
        internal static System.RuntimeTypeHandle GetTypeHandle() => typeof(NormeRex.Data.Xml.Report).TypeHandle;
    }
}
