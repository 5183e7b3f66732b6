// Stand-in for Folder Poll's configurator (FolderPoll.Core.dll; another program, not in the repository): it makes the
// configuration snippet of one watched folder and the process launched for each file found there.
namespace FolderPoll.Core
{
    using System.Xml.Linq;
    using NormeRex.PlugIns;

    public class FolderWatcher : IFolderWatcher
    {
        public string CreateSnippet(WatchedFolder folder, ProcessToLaunch process)
        {
            return new XElement("Watch",
                new XAttribute("Folder", folder.FolderPath ?? string.Empty),
                new XAttribute("IncludeSubFolders", folder.IncludeSubFolders),
                new XAttribute("Filter", folder.Filter ?? string.Empty),
                new XElement("Process",
                    new XAttribute("ExePath", process.ExePath ?? string.Empty),
                    new XAttribute("FilePath", process.FilePath ?? string.Empty),
                    new XAttribute("Parameters", process.Parameters ?? string.Empty),
                    new XAttribute("Exit", process.Exit))).ToString();
        }
    }
}
