namespace CurveFitSupport
{
    internal static class StringStatics
    {
        /// <summary>The message of a successful result: none.</summary>
        public static string TextSlot => string.Empty;
    }
}
