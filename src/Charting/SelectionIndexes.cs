namespace Charting
{
    using System.Collections.Generic;
    /// <summary>
    /// Static slot for the field container indexes selected when another field plate is chosen; null until assigned, and
    /// null means no selection.
    /// </summary>
    internal sealed class SelectionIndexes
    {
        internal static List<uint> Items;
    }
}
