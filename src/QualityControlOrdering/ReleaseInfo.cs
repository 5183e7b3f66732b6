/*
 * Holds one fixed build-date constant for the assembly, with missing-XML-comment warning 1591
 * suppressed around it.
 */
#pragma warning disable 1591

namespace QualityControlOrdering
{
    using System;
    
    internal static class ReleaseInfo
    {
        /// <summary>The build date for this assembly.</summary>
        public static readonly global::System.DateTime ReleaseDate = new global::System.DateTime(2024, 6, 27);
    }
}

#pragma warning restore 1591
