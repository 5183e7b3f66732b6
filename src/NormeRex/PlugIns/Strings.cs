namespace NormeRex.PlugIns
{
    /// <summary>
    /// Texts of this part that are shown to the user.
    /// </summary>
    internal static class Strings
    {
        internal static string CalculationErrorsOccured => "Errors occurred during the calculation.";

        internal static string EventGenerationFailedWarning => "The event could not be generated.";
    }
}
