/*
 * Carries an import result back from the host. A successful result with more than 100000 data
 * points is written as XML to a randomly named file in the sandbox, and its bulky fields are
 * cleared. GetResult returns unpacked results as they are. It rebuilds packed ones by reading the
 * file and parsing the data against the Measurements kept on the stripped copy. The sandbox file
 * must still exist when GetResult is called; the executor calls it before disposing the sandbox.
 */
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using System;
using System.IO;
using System.Linq;

namespace NormeRex.Desktop.DataImport
{
    [Serializable]
    internal class ImportResultPackage : IImportResultPackage
    {
        public ImportResultPackage(IImportResult result, ISandbox sandbox)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            this.Sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
            this.PackageFile = this.Sandbox.GetFile(Path.GetRandomFileName() + ".xml");
            // ShouldPack must run before Pack, and when packing happens Original holds the
            // stripped copy rather than the plug-in's result.
            this.IsPacked = this.ShouldPack(result);
            this.Original = this.IsPacked ? this.Pack(result) : result;
        }

        private ISandbox Sandbox { get; }

        private bool IsPacked { get; }

        private IFile PackageFile { get; }

        private IImportResult Original { get; }

        private bool ShouldPack(IImportResult result)
        {
            return result.Success ? IsLarge(result) : false;
        }

        private IImportResult Pack(IImportResult source)
        {
            var result = new PlugIns.ImportMethod.ImportResult(source);

            this.Serialize(result);
            // Clearing comes after serialization; in the reverse order the file would hold nulls.
            this.SetDefaults(result);

            return result;
        }

        private void Serialize(PlugIns.ImportMethod.ImportResult result)
        {
            // Field data stays null when absent, and Unpack checks for that null before parsing.
            var data = new ImportResultData()
            {
                ImportedData = result.ImportedData.Format(result.Measurements, false, ExportType.PreciseInvariant, false),
                FieldData = result.ImportedFieldData == null ? null : result.ImportedFieldData.Format(result.Measurements, false),
                ContainerIDs = result.ContainerIDs,
                Raw = result.RawData
            };

            using (var stream = this.PackageFile.Create())
            {
                ModelSerializer.SerializeToStream(data, stream);
            }
        }

        private void SetDefaults(PlugIns.ImportMethod.ImportResult result)
        {
            result.ImportedData = default;
            result.ImportedFieldData = default;
            result.ContainerIDs = default;
            result.RawData = default;
        }

        public IImportResult GetResult()
        {
            return !this.IsPacked ? this.Original : this.Unpack();
        }

        private IImportResult Unpack()
        {
            var result = this.Deserialize();
            // Parsing needs the Measurements from Original, and containers.NumPositions sizes the
            // field data parse.
            var containers = result.ImportedData.Parse(this.Original.Measurements, null, null, false, false);
            var fieldContainers = result.FieldData == null ? default : Data.Persistence.PmcFieldDataParser.Parse(result.FieldData, this.Original.Measurements, containers.NumPositions);

            return new NormeRex.PlugIns.ImportMethod.ImportResult(this.Original)
            {
                ImportedData = containers,
                ImportedFieldData = fieldContainers,
                ContainerIDs = result.ContainerIDs,
                RawData = result.Raw
            };
        }

        private ImportResultData Deserialize()
        {
            using (var stream = this.PackageFile.OpenRead())
            {
                return ModelSerializer.DeserializeStream<ImportResultData>(stream);
            }
        }

        private static bool IsLarge(IImportResult result)
        {
            // Treats every container as sized like the first: matrices with 300 and 200 points
            // give 500, and 500 times 250 containers is 125000, which exceeds 100000. Null
            // ImportedData makes the product null, and the comparison is then false.
            var numDataPoints = result.ImportedData?[0].Sum(c => CountPositions(c)) * result.ImportedData?.NumContainers;

            return numDataPoints > 100000;
        }

        internal static int CountPositions(IMatrix matrix)
        {
            return matrix.AsEnumerable().Sum(c => c.NumPoints);
        }
    }
}
