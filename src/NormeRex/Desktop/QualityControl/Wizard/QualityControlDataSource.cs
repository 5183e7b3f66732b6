/*
 * Describes where the wizard's files come from: either a folder with a search pattern or an
 * explicit list of paths, chosen by one of two factory methods. ToSettings turns the source into a
 * QualityControlFiles section for a new QC, and SetFolderIfEmpty fills the folder and search
 * pattern into a section loaded from disk when that section has no folder.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.QualityControl.Wizard
{
    public class QualityControlDataSource
    {
        private readonly string _folder;
        private readonly string _searchPattern;
        private readonly string[] _filePaths;

        private QualityControlDataSource(string folder, string searchPattern, IEnumerable<string> files)
        {
            _folder = folder;
            _searchPattern = searchPattern;
            // A null sequence becomes an empty array, so ToSettings produces an empty File array
            // rather than a null one.
            _filePaths = files?.ToArray() ?? new string[0];
        }

        public static QualityControlDataSource FromFolder(string folder, string searchPattern)
        {
            return new QualityControlDataSource(folder, searchPattern, new string[0]);
        }

        public static QualityControlDataSource FromFiles(IEnumerable<string> filePaths)
        {
            return new QualityControlDataSource(null, null, filePaths);
        }

        public void SetFolderIfEmpty(QualityControlFiles settings)
        {
            // Folder and Search are written together, so an existing Search is replaced whenever
            // the folder is empty; for a FromFiles source both values written are null.
            if (string.IsNullOrEmpty(settings.Folder))
            {
                settings.Folder = _folder;
                settings.Search = _searchPattern;
            }
        }

        public QualityControlFiles ToSettings()
        {
            // Each path becomes one QualityControlFile with only Path set, in the same order as
            // the paths were given.
            var filesToAdd = _filePaths?.Select(x => new QualityControlFile { Path = x })
                                       .ToArray();

            return new QualityControlFiles
            {
                File = filesToAdd,
                Folder = _folder,
                Search = _searchPattern
            };
        }
    }
}
