namespace AuthorisationInternals
{
    /// <summary> Equality of group, definition and operation ids and names: ordinal, as the XML stores them. </summary>
    internal static class StringEqualityChecks
    {
        public static bool AreEqual(string first, string second)
        {
            return string.Equals(first, second, System.StringComparison.Ordinal);
        }
    }
}
