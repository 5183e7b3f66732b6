namespace CurveFitSupport
{
    internal static class ThreeStringConcatenator
    {
        public static string Concat(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }
    }
}
