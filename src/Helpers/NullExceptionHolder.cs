using System;

namespace Helpers
{
    /// <summary>
    /// Stands for "no exception" where a logger call takes one (the calculation log saver's Debug line).
    /// </summary>
    internal static class NullExceptionHolder
    {
        public static readonly Exception Value = null;
    }
}
