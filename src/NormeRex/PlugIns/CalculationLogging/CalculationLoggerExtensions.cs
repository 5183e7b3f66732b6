/*
 * Declares an empty public class that has no members.
 */
namespace NormeRex.PlugIns.CalculationLogging
{
    public class CalculationLoggerExtensions
    {
    }
}
