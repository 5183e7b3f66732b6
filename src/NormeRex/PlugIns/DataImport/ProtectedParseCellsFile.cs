/*
 * Presents a protected import file whose contents are passed through a ParseCellsConverter, using
 * the given parse settings, whenever they are read.
 */
using System;
using System.IO;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;

namespace NormeRex.PlugIns.DataImport
{
    public class ProtectedParseCellsFile: ProtectedImportFile
    {
        private readonly ParseCellsConverter parseCellsConverter;
        private readonly ImportParseSettings settings;

        public ProtectedParseCellsFile(
                IFile file, 
                IProtectedFileOperations operations, 
                ParseCellsConverter parseCellsConverter,
                ImportParseSettings settings)
            : base(file, operations)
        {
            this.parseCellsConverter = parseCellsConverter ?? throw new ArgumentNullException("parseCellsConverter");
            this.settings = settings ?? throw new ArgumentNullException("settings");
        }

        private ParseCellsConverter Converter => parseCellsConverter;
        private ImportParseSettings Settings => settings;

        /// <summary>
        /// The base WriteTo names its copy with this Extension and fills it from the overridden
        /// OpenRead, so a written copy holds converted content under an .xlsx name.
        /// </summary>
        protected override string Extension => ".xlsx";

        public override Stream OpenRead()
        {
            // base.OpenRead supplies an in-memory copy of the raw file, read through the protected
            // operations, which the converter then transforms.
            return Converter.Convert(base.OpenRead(), Settings);
        }
    }
}
