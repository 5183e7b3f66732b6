namespace Core
{
    /// <summary>
    /// Clears a nullable value.
    /// </summary>
    internal static class NullableHelper
    {
        internal static void Reset<T>(ref T? value) where T : struct
        {
            value = null;
        }
    }
}
