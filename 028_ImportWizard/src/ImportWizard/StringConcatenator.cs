namespace ImportWizard
{
    /// <summary>
    /// Joins texts into one, in order (a null text counts as empty).
    /// </summary>
    internal static class StringConcatenator
    {
        public static string Concatenate(params string[] values)
        {
            return string.Concat(values);
        }
    }
}
