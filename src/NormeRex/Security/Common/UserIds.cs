using System;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// Temporary user ids: a user entered by name whose system account has not been found yet carries one until
    /// a system identity supplies the real id.
    /// </summary>
    public static class UserIds
    {
        private const string TempIdPrefix = "TEMP-";

        public static string GenerateTempId()
        {
            return TempIdPrefix + Guid.NewGuid().ToString("N");
        }

        public static bool IsTempId(string userId)
        {
            return userId != null && userId.StartsWith(TempIdPrefix, StringComparison.Ordinal);
        }
    }
}
