/*
 * Builds the list of quality-control files named by the settings, reading from the file system
 * only when the result is enumerated. It gathers the configured file paths that exist, plus those
 * returned by GetFilesFromFolder. It turns each file into a reference carrying its path, name and
 * a timestamp picked by the SortBy setting. It then hands the sequence to QualityControlFileSorter
 * with the configured Limit.
 */
using NormeRex.Data.Xml;
using NormeRex.QualityControl;
using NormeRex.PlugIns.IO;
using QualityControlOrdering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Desktop.QualityControl
{
    public partial class QualitySettingsMeasurementEnumerator : IQualityMeasurementEnumerator
    {
        private readonly IProtectedFileOperations FileOperations;
        private readonly IFileSystem FileSystem;

        public QualitySettingsMeasurementEnumerator(IProtectedFileOperations fileOperations, IFileSystem fileSystem)
        {
            FileSystem = fileSystem ??
                throw new ArgumentNullException(nameof(fileSystem));

            FileOperations =
                fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
        }

        public IEnumerable<QualityControlFileReference> Enumerate(NormeRex.Data.Xml.QualityControl
            settings)
        {
            // With no Files section, nothing is read and the sorter is skipped.
            if (settings.Files == null)
                return Enumerable.Empty<QualityControlFileReference>();

            // GetFiles is an iterator, so existence checks, timestamp reads and an unknown SortBy
            // exception all happen only when the sorted sequence is enumerated.
            IEnumerable<QualityControlFileReference> deepFiles = GetFiles(settings);

            var limitedEnumeration = new QualityControlFileSorter(settings.Files.Limit);

            return limitedEnumeration.SortAndLimit(deepFiles);
        }

        private IEnumerable<QualityControlFileReference> GetFiles(NormeRex.Data.Xml.QualityControl
             settings)
        {
            QualityControlFiles files = settings.Files;

            List<IFile> qualityControlFiles = new List<IFile>();

            // Explicit paths come before folder results, so a file listed both ways appears twice.
            qualityControlFiles.AddRange(GetExistingFiles(files));
            qualityControlFiles.AddRange(GetFilesFromFolder(files));

            foreach (IFile file in qualityControlFiles)
            {
                DateTime fileTimestamp = GetTimeStamp(settings, file);

                // The name is the path without folder or extension, e.g.
                // "C:\qc\run1.assay-results" gives "run1".
                yield return
                    new QualityControlFileReference(file.Path, System.IO.Path.GetFileNameWithoutExtension(file.Path), fileTimestamp);
            }
        }

        /// <summary>
        /// Yields only the configured paths that resolve to a file and pass the existence check,
        /// keeping their configured order.
        /// </summary>
        private IEnumerable<IFile> GetExistingFiles(QualityControlFiles files)
        {
            if (files.File == null || !files.File.Any())
                yield break;

            IEnumerable<string> filePaths = files.File.Select(s => s.Path);
            foreach (string filePath in filePaths)
            {
                IFile file = FileSystem.GetFile(filePath);
                // A path the file system cannot resolve is skipped instead of ending the
                // enumeration.
                if (file == null)
                    continue;

                try
                {
                    if (!FileOperations.Exists(file))
                        continue;
                }
                catch (Exception)
                {
                    // A failed existence check counts as a missing file, so one bad path does not
                    // stop the others.
                    continue;
                }

                yield return file;
            }
        }

        private DateTime GetTimeStamp(NormeRex.Data.Xml.QualityControl settings, IFile file)
        {
            Func<DateTime> timestampMethod = GetTimeStampMethod(settings, file);
            // The timestamp read runs through FileOperations.Execute together with the file path.
            return FileOperations.Execute(timestampMethod, file.Path);
        }

        private static Func<DateTime> GetTimeStampMethod(NormeRex.Data.Xml.QualityControl settings, IFile file)
        {
            switch (settings.Files.SortBy)
            {
                case SortBy.CreationDate:
                    return file.GetCreationTime;
                case SortBy.LastModifiedDate:
                    return file.GetLastWriteTime;
                default:
                    // Any SortBy value besides creation or last-modified date throws, and this
                    // surfaces during enumeration.
                    throw new ArgumentOutOfRangeException("SortBy");
            }
        }
    }
}
