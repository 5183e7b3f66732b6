/*
 * Packs a folder into a single file and unpacks it again, each with an overload that takes a
 * password.
 */
namespace NormeRex.PlugIns.IO
{
    public interface IFileCompression
    {
        void Compress(IFolder source, IFile target);
        void Compress(IFolder source, IFile target, string password);

        void Decompress(IFile source, IFolder target);
        void Decompress(IFile source, IFolder target, string password);
    }
}
