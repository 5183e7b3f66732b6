using System;

namespace ImportWizard
{
    /// <summary>
    /// Compares a package's version with a release's (the version updates notifier's check, issue 14).
    /// </summary>
    internal static class VersionComparer
    {
        /// <summary>
        /// True when the version is the release given or a later one.
        /// </summary>
        internal static bool IsAtLeast(Version version, Version release)
        {
            return version.CompareTo(release) >= 0;
        }
    }
}
