/*
 * Exposes well-known folders; only a Documents folder is defined.
 */
namespace NormeRex.PlugIns.IO
{
    public interface IKnownFolders
    {
        IFolder Documents { get; }

    }
}
