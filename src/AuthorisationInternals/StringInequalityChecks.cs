namespace AuthorisationInternals
{
    /// <summary> The negation of <see cref="StringEqualityChecks.AreEqual"/>. </summary>
    internal static class StringInequalityChecks
    {
        public static bool IsNotEqual(string first, string second)
        {
            return !StringEqualityChecks.AreEqual(first, second);
        }
    }
}
