namespace CurveFitSupport
{
    internal static class StringInequalityComparer
    {
        public static bool IsNotEqual(string first, string second)
        {
            return !string.Equals(first, second);
        }
    }
}
