/*
 * Keeps an in-memory list of user sample layouts loaded from a directory, with the file each came
 * from, and writes changes back to those files. Initialize runs first: it resets both caches,
 * records the directory, and loads only valid layouts of the current rack or plate mode.
 * AddAndSave, Replace and UpdateWithBackup keep the list and the layout-to-path map in step, and
 * all file access goes through the protected file operations. Enumeration returns the cached list
 * in order, and replaced layouts keep their position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using JetBrains.Annotations;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;

namespace NormeRex.Desktop.Analysis.Models
{
    [UsedImplicitly]
    public class UserLayoutCollection : IEnumerable<BaseLayout>
    {
        /// <summary>
        /// Maps each cached layout to the file it was loaded from or written to; every mutating
        /// method updates this together with _layoutsCache.
        /// </summary>
        private readonly Dictionary<BaseLayout, string> _pathsCache = new Dictionary<BaseLayout, string>();
        private readonly List<BaseLayout> _layoutsCache = new List<BaseLayout>();

        private readonly IProtectedFileOperations _fileOperations;
        private readonly IAssayData _assayData;
        private string _directoryPath;
        private readonly ConfigParameters _configParameters;

        public UserLayoutCollection(ConfigParameters parameters, IProtectedFileOperations fileOperations, IAssayData assayData)
        {
            _fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            _assayData = assayData ?? throw new ArgumentNullException(nameof(assayData));
            _configParameters = parameters;
        }

        private IProtectedFileOperations FileOperations => _fileOperations;

        private IAssayData AssayData => _assayData;

        public IEnumerator<BaseLayout> GetEnumerator() => _layoutsCache.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Initialize(string directoryPath)
        {
            // The caches are cleared before the early return, so an empty path also empties a
            // previously loaded collection.
            _layoutsCache.Clear();
            _pathsCache.Clear();
            _directoryPath = directoryPath;
            if (string.IsNullOrEmpty(directoryPath)) return; // it is not an error, we just don't load any user layouts

            var filePathsAndLayouts = FileOperations.Execute(LayoutFileOperations.ImportUserLayouts, directoryPath);
            // Rack mode loads rack layouts and converts them to rack details, otherwise plate
            // layouts become plate details. The same flag picks the validation overload, so the
            // cast there matches the type built here.
            var layoutType = _configParameters.RackMode ? LayoutType.Rack : LayoutType.Plate;
            var userLayouts = filePathsAndLayouts.GetUserLayoutsOfTypes(layoutType);
            foreach (var userLayout in userLayouts)
            {
                var layout = _configParameters.RackMode 
                    ? userLayout.Key.ToLayoutDetailsRack() as BaseLayout 
                    : userLayout.Key.ToLayoutDetails();
                // Invalid layouts are skipped silently: neither cached nor mapped to a path.
                if (!IsValidLayout(layout, _configParameters)) continue;

                _layoutsCache.Add(layout);
                _pathsCache.Add(layout, userLayout.Value);
            }
        }

        private static bool IsValidLayout(BaseLayout layout, ConfigParameters config)
        {
            return config.RackMode
                ? IsValidLayout((RackLayout)layout, config)
                : IsValidLayout((NormeRex.Data.Layout.LayoutDetails.Layout)layout, config);
        }

        private static bool IsValidLayout(NormeRex.Data.Layout.LayoutDetails.Layout layout, ConfigParameters config)
        {
            // A plate layout with two or more containers is rejected unless multiple-container
            // mode is allowed; a single container goes straight to general validation.
            if (layout.Containers.Count > 1)
                if (!config.IsMultipleContainerModeAllowed)
                    return false;
            return PassesLayoutValidation(layout, config);
        }

        private static bool IsValidLayout(RackLayout layout, ConfigParameters config)
        {
            return PassesLayoutValidation(layout, config);
        }

        private static bool PassesLayoutValidation(BaseLayout layout, ConfigParameters config)
        {
            // Valid only when filtration reports no problems against the configured layout
            // details.
            return !LayoutDetailsFiltration.ValidateLayout(layout, config.LayoutDetails).Any();
        }

        public void AddAndSave(BaseLayout layout, string layoutName)
        {
            // The file is written before the layout is cached, so a failed write leaves both
            // caches unchanged.
            var path = Paths.GenerateUnique(_directoryPath, layoutName, ".assay-samplelayout", false);
            WriteLayoutFile(layout, path);
            _layoutsCache.Add(layout);
            _pathsCache.Add(layout, path);
        }
        public void Replace(BaseLayout oldLayout, BaseLayout newLayout)
        {
            BaseLayout realOldLayout = oldLayout;
            // If the passed instance is not itself cached, an equal layout is found with the
            // layout comparer, so a copy of a cached layout can identify it.
            if (!_layoutsCache.Contains(realOldLayout)) realOldLayout = _layoutsCache.FirstOrDefault(x => UserLayoutHelpers.BaseLayoutComparer.Equals(oldLayout, x));
            if (realOldLayout == null || !_pathsCache.ContainsKey(realOldLayout))
                throw new ArgumentException("Original layout was not found in the cached collection.");

            // The path is read before the old entry is removed; the new layout is written to that
            // same file and takes the old one's list position.
            var path = _pathsCache[realOldLayout];

            var removed = _pathsCache.Remove(realOldLayout);
            var oldIndex = _layoutsCache.IndexOf(realOldLayout);
            WriteLayoutFile(newLayout, path);
            _pathsCache.Add(newLayout, path);
            _layoutsCache[oldIndex] = newLayout;
        }
        public void UpdateWithBackup(BaseLayout layout)
        {
            BaseLayout realLayout = layout;
            if (!_layoutsCache.Contains(realLayout)) realLayout = _layoutsCache.FirstOrDefault(x => UserLayoutHelpers.BaseLayoutComparer.Equals(layout, x));
            if (realLayout == null || !_pathsCache.ContainsKey(realLayout))
                throw new ArgumentException("Layout was not found");

            var path = _pathsCache[realLayout];

            // The existing file is moved aside first; otherwise the rewrite would replace the
            // previous contents with no copy kept.
            CreateBackup(path);

            var index = _layoutsCache.IndexOf(realLayout);
            // The file is rewritten from the passed layout, which then takes the cached instance's
            // place and path entry.
            WriteLayoutFile(layout, path);
            _pathsCache.Remove(realLayout);
            _pathsCache.Add(layout, path);
            _layoutsCache[index] = layout;
        }
        private void CreateBackup(string filePath)
        {
            var now = DateTime.Now;
            // GetDirectoryName returns null for a root path; the backup then goes to the assay
            // data's layouts folder.
            var directory = Path.GetDirectoryName(filePath)
                            ?? AssayData.LayoutsFolderPath;
            // For plate1.assay-samplelayout the backup becomes "plate1 (backup
            // <timestamp>).assay-samplelayout.bak", with dashes in the time so it is valid in a
            // file name.
            var backupPath = Path.Combine(directory,
                $"{Path.GetFileNameWithoutExtension(filePath)} (backup {now:yyyyMMdd HH-mm-ss}){Path.GetExtension(filePath)}.bak");
            FileOperations.Execute((originalFilePath, backupFilePath) =>
            {
                // A missing original is not an error: no backup is made and the write still
                // proceeds.
                if(File.Exists(filePath)) File.Move(filePath, backupFilePath);
            }, filePath, backupPath);
        }

        private void WriteLayoutFile(BaseLayout layout, string path) =>
            FileOperations.Execute((filePath, contentToWrite) =>
            {
                var serializedLayout = ModelSerializer.SerializeToString(contentToWrite.ToUserLayout());
                var directory = Path.GetDirectoryName(filePath);
                // A path with no directory part, such as a bare file name, is rejected before
                // anything is created. This is thrown outside the try, so it is not wrapped.
                if (string.IsNullOrEmpty(directory)) throw new AssayDataInvalidException("Invalid target layout path.");
                StreamWriter sw = null;
                try
                {
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);
                    sw = new StreamWriter(filePath);
                    sw.Write(serializedLayout);
                    sw.Flush();
                }
                catch (Exception e)
                {
                    // Any failure creating the directory or writing is rethrown with the original
                    // as inner exception.
                    throw new AssayDataInvalidException("Unable to write a layout data to the given location.", e);
                }
                finally
                {
                    sw?.Close();
                }
            }, path, layout);
    }
}
