using System;

namespace NormeRex.PlugIns.Logging
{
    /// <summary>
    /// The exception argument of an <see cref="ILog"/> entry that carries none.
    /// </summary>
    public static class DefaultException
    {
        public static readonly Exception NoException = null;
    }
}
