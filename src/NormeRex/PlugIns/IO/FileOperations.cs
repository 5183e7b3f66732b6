/*
 * Holds the shared default IProtectedFileOperations, a single pass-through instance returned on
 * every access.
 */
namespace NormeRex.PlugIns.IO
{
    public static class FileOperations
    {
        private static readonly IProtectedFileOperations _default = new TransparentFileOperations();
        public static IProtectedFileOperations Default { get { return _default; } }
    }
}
