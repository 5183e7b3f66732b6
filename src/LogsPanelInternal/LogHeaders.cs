/*
 * Holds the fixed header captions for the calculation log tab and the error log tab.
 */
namespace LogsPanelInternal
{
  internal static class LogHeaders
  {
    public static string CalculationLogHeader => "Calculation Log";
    public static string ErrorLogHeader => "Error Log";
  }
}
