using System;

namespace ImportSupport
{
    /// <summary>
    /// Values the import scenarios pass to the log.
    /// </summary>
    internal static class Constants
    {
        internal static class DataImport
        {
            /// <summary>
            /// The exception argument of an entry that needs no error details.
            /// </summary>
            internal static readonly Exception ErrorDetailsNotRequired = null;
        }
    }
}
