/*
 * Checks the wrapped folder's existence through the wrapper's own Execute, so the wrapper's
 * failure handling applies.
 */
namespace NormeRex.PlugIns.IO
{
    public static class ProtectedFolderExtensions
    {
        public static bool Exists(this IProtectedFolder protectedFolder)
        {
            return protectedFolder.Exists(protectedFolder.Folder);
        }
    }
}
