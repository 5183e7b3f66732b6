using System.IO;

namespace NormeRex.Desktop.Configuration
{
    public partial class AssayData
    {
        /// <summary>
        /// Whether the folder exists and can be reached; an inaccessible folder counts as missing.
        /// </summary>
        private static bool DirExists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
