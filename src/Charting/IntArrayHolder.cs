namespace Charting
{
    /// <summary>
    /// Static slot for the container indices a subset names; null until assigned, and null means every container.
    /// </summary>
    internal sealed class IntArrayHolder
    {
        internal static int[] Values;
    }
}
