namespace AssayMigrations
{
    using System;

    /// <summary>
    /// Holds the release date as one static read-only value, set when the type initializes and
    /// shared by all callers.
    /// </summary>
    internal static class ReleaseInfo
    {
        #region Constants and Fields

        /// <summary>
        /// The release date.
        /// </summary>
        public static readonly DateTime ReleaseDate =
            new DateTime(2024, 06, 27);

        #endregion
    }
}
