/*
 * Calculation logs held as two strings: calculation output and errors.
 */
using NormeRex.PlugIns;

namespace NormeRex.PlugIns.Packages
{
    public interface IPlainTextLogs: ICalculationLogs
    {
        string CalculationLogs { get; }

        string ErrorLogs { get; }
    }
}
