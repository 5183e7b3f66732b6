using System;

namespace ImportWizard
{
    /// <summary>
    /// Compares a protocol's version with the least one a feature needs (the charts' flagging needs the analysis made
    /// by 10.3 or later).
    /// </summary>
    internal static class VersionComparer
    {
        /// <summary>
        /// True when version is at least minimum (their numeric components compared in order; no version is below any).
        /// </summary>
        public static bool IsAtLeast(Version version, Version minimum)
        {
            return version >= minimum;
        }
    }
}
