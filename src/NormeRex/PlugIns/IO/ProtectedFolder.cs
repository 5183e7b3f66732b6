/*
 * Wraps a folder in the pass-through implementation, storing the folder as given.
 */
namespace NormeRex.PlugIns.IO
{
    public static class ProtectedFolder
    {
        public static IProtectedFolder Create(IFolder folder)
        {
            return new TransparentFolderOperations(folder);
        }
    }
}
