/*
 * Exposes a fixed build date written into the code, not read from the build.
 */
namespace Helpers
{
    #region Using Directives

    using System;
    #endregion

    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
