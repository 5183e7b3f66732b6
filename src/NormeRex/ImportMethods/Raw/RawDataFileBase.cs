/*
 * Base for raw import files that reads its contents only on first use and caches the result.
 * Lines, ContainerIds and Meta all come from one RawData produced by the derived ReadData, so
 * whichever of them is accessed first triggers the single read.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Raw
{
    /// <summary>
    /// Represents a .raw import source file for import plug-in
    /// </summary>
    public abstract class RawDataFileBase
    {
        private readonly Lazy<RawData> _lazyReader;

        /// <summary>
        /// Initializes an instance of <see cref="RawDataFileBase"/> class for import plug-in
        /// </summary>
        /// <param name="file">Import source file</param>
        /// <param name="context">Import context</param>
        protected RawDataFileBase(IImportFile file, IImportContext context)
        {
            File = file;
            Context = context;
            // ReadData is not called in the constructor; the Lazy defers it, so derived
            // constructors finish before the overridden method runs.
            _lazyReader = new Lazy<RawData>(ReadData);
        }

        protected abstract RawData ReadData();

        /// <summary>
        /// Returns the raw content of the file.
        /// </summary>
        public abstract string GetRaw();

        private RawData Data => _lazyReader.Value;

        public IReadOnlyList<string> Lines => Data.Lines;

        public string[] ContainerIds => Data.ContainerIds;

        public MetaData[] Meta => Data.Meta;

        public IImportFile File { get; }

        public IImportContext Context { get; }

        /// <summary>
        /// Snapshot returned by ReadData; the public properties expose its values as they are.
        /// </summary>
        protected class RawData
        {
            public IReadOnlyList<string> Lines { get; set; }

            public string[] ContainerIds { get; set; }

            public MetaData[] Meta { get; set; }
        }
    }
}
