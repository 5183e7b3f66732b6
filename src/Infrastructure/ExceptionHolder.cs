using System;

namespace Infrastructure
{
    /// <summary>
    /// Holder of the exception the registry adapter's error log carries; never assigned, so it stays null.
    /// </summary>
    internal sealed class ExceptionHolder
    {
        internal static Exception LastException;
    }
}
