namespace BuildInfo
{
    internal sealed class ArrayLengthHelper
    {
        internal static int GetLength(System.Array values) => values.Length;
    }
}
