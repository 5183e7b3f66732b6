/*
 * Adds a check that a path lies under the security manager's resolved root folder, using a
 * case-insensitive prefix match; an empty path or root gives false.
 */
using System;

namespace NormeRex.Desktop.Security
{
    public static class SecurityClientExtensions
    {
        public static bool IsLocationProtected(this ISecurityManagerClient client, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            var rootFolder = client.GetResolvedRootFolder();
            return string.IsNullOrEmpty(rootFolder) ? false : path.StartsWith(rootFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
