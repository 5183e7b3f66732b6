namespace ContextMenuOperations
{
    /// <summary> Joins two texts. </summary>
    internal static class StringConcatenatorTwo
    {
        public static string ConcatTwo(string first, string second) => string.Concat(first, second);
    }

    /// <summary> Joins three texts. </summary>
    internal static class StringConcatenator
    {
        public static string ConcatThree(string first, string second, string third) => string.Concat(first, second, third);
    }
}
