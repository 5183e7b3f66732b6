using System;

namespace ImportWizard
{
    /// <summary>
    /// Compares a protocol's version with the application's: a protocol made by this version or an older one is accepted.
    /// </summary>
    internal static class VersionAtMostComparer
    {
        /// <summary>
        /// True when version is at most maximum (their numeric components compared in order; an absent component counts
        /// as lower, so 10.0 is at most 10.0.1).
        /// </summary>
        public static bool IsAtMost(Version version, Version maximum)
        {
            return version <= maximum;
        }
    }
}
