using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.IO;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Represents the source of new data that is to be imported into the current experiment.
    /// </summary>
    [Serializable]
    public class ImportSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSource"/> class that contains
        /// a single file.
        /// </summary>
        public ImportSource(IFile file)
        {
            // A single-file source leaves Files null, so callers should read files through
            // EnumerateFiles or GetFirstOrSingle and never rely on one property alone.
            File = file ?? throw new ArgumentNullException("file");
            IsSingle = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSource"/> class that contains
        /// a set of files.
        /// </summary>
        public ImportSource(IEnumerable<IFile> files)
        {
            // Copies the sequence into an array so later changes to the caller's collection don't
            // affect it. An empty sequence is allowed, and IsSingle stays false.
            Files = files?.ToArray() ?? throw new ArgumentNullException("files");
        }

        /// <summary>
        /// Gets a value indicating whether this instance contains a single file.
        /// </summary>
        public bool IsSingle { get; }

        /// <summary>
        /// Gets the single file import source.
        /// </summary>
        public IFile File { get; }

        /// <summary>
        /// Gets the multiple files import source.
        /// </summary>
        private IFile[] Files { get; }

        /// <summary>
        /// Wraps the single file in a new one-element array so both forms return a list. In the
        /// multi-file case the stored array itself is returned.
        /// </summary>
        public IReadOnlyList<IFile> EnumerateFiles()
        {
            if (IsSingle)
            {
                var result = new IFile[1];
                result[0] = File;
                return result;
            }
            else
                return Files;
        }

        /// <summary>
        /// Returns null when the multi-file source is empty.
        /// </summary>
        public IFile GetFirstOrSingle()
        {
            return IsSingle
                ? File
                : Files.FirstOrDefault();
        }
    }
}
