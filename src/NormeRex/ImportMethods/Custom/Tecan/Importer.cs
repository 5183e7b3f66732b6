/*
 * Opens an import file as a workbook and classifies its first worksheet once, at construction.
 * Measurements, matrix data and metadata are then all served from that same worksheet. Callers
 * check IsCompatible before reading and must dispose the instance to release the workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class Importer : IDisposable
    {
        private Workbook Workbook { get; }

        /// <summary>
        /// Re-evaluated on each access and always the first worksheet, so later sheets are never
        /// read.
        /// </summary>
        private Worksheet Worksheet => Workbook.Worksheets[0];

        private TecanFileType FileType { get; }

        public Importer(IImportFile file)
        {
            Workbook = new Workbook(file.OpenRead());
            FileType = new FileTypeResolver(Worksheet).Resolve();
        }

        public bool IsCompatible()
        {
            return FileType != TecanFileType.Unknown;
        }

        public SupportedMeasurements GetMeasurements()
        {
            return new MatrixDefinitionReader(Worksheet, FileType).GetMeasurements();
        }

        public Containers<double> ImportData(SupportedMeasurements measurements)
        {
            IEnumerable<IMatrix<double>> enumerable = new MatrixDataEnumerator(Worksheet, FileType).Enumerate(measurements);
            // Wraps the enumerated matrices in one container together with the names from
            // measurements.Matrices, in that order.
            return new Containers<double>(new Container<double>(enumerable), measurements.Matrices.Select((NormeRex.Data.Xml.Matrix x) => x.Name));
        }

        public MetaData[] ImportMetadata()
        {
            MetadataReader metadataReader = new MetadataReader(Worksheet);
            return metadataReader.Read().ToArray();
        }

        public void Dispose()
        {
            Workbook?.Dispose();
        }
    }
}
