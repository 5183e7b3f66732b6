/*
 * Declares file access: reading a file's content as a string and hiding a file given its path.
 */
using System.IO;

namespace NormeRex.DataCertification.Gateways
{
    public interface IFileGateway
    {
        string ReadFileContent(FileInfo fileInfo);
        void HideFile(string destinationFile);
    }
}
