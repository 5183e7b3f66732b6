/*
 * Turns command-line launch parameters into import sources. GetImportFile maps a setout's known
 * target type to a pair: whether that import was requested on the command line, and its file path.
 * TryResolveSource acts on that pair, wrapping the file from the file system in an ImportSource
 * when the import was requested, and logging and failing otherwise.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;

namespace ImportWizard
{
    /// <summary>
    /// Resolves the import sources of the imports configured via command line.
    /// </summary>
    internal class CommandLineImporter : IImportSourceResolver
    {
        readonly NormeRex.PlugIns.AnalysisLaunchParameters launchParameters;
        readonly NormeRex.PlugIns.IO.IFileSystem fileSystem;
        readonly NormeRex.PlugIns.Logging.ILog log;
        public CommandLineImporter(NormeRex.PlugIns.AnalysisLaunchParameters launchParameters, NormeRex.PlugIns.IO.IFileSystem fileSystem, NormeRex.PlugIns.Logging.ILog log)
        {
            // All three dependencies are required, so a null argument fails construction at once
            // rather than at the first resolve.
            this.launchParameters = launchParameters ?? throw new System.ArgumentNullException(nameof(launchParameters));
            this.fileSystem = fileSystem ?? throw new System.ArgumentNullException(nameof(fileSystem));
            this.log = log ?? throw new System.ArgumentNullException(nameof(log));
        }

        NormeRex.PlugIns.AnalysisLaunchParameters Parameters => launchParameters;

        NormeRex.PlugIns.IO.IFileSystem FileSystem => fileSystem;

        NormeRex.PlugIns.Logging.ILog Log => log;

        /// <summary>
        /// Returns false with a null source in two cases: the type has no mapping, or its flag is
        /// not set. Both cases log the same info message. For example, FieldData with
        /// IsFieldDataImportSet false yields (false, path) and ends at the log line.
        /// </summary>
        public bool TryResolveSource(NormeRex.Desktop.DataImport.ImportSetout setout, out NormeRex.PlugIns.DataImport.ImportSource source)
        {
            ImportTargetKnownType knownType = setout.ImportTarget.KnownType;
            System.ValueTuple<bool, string> importFile = GetImportFile(knownType);
            bool isSet = importFile.Item1;
            string filePath = importFile.Item2;

            if (isSet)
            {
                // The path is passed to the file system as given and is not checked for existence
                // here.
                source = new ImportSource(FileSystem.GetFile(filePath));
                return true;
            }

            Log.Info($"Import target with {knownType} type is not supported for command line import.");
            source = null;
            return false;
        }

        System.ValueTuple<bool, string> GetImportFile(ImportTargetKnownType knownType)
        {
            switch (knownType)
            {
                case ImportTargetKnownType.Measurements:
                    return new System.ValueTuple<bool, string>(Parameters.IsRawDataImportSet, Parameters.RawDataFilePath);
                case ImportTargetKnownType.FieldData:
                    return new System.ValueTuple<bool, string>(Parameters.IsFieldDataImportSet, Parameters.FieldDataFilePath);
                case ImportTargetKnownType.SampleIDs:
                    return new System.ValueTuple<bool, string>(Parameters.IsSampleIDsImportSet, Parameters.SampleIDsFilePath);
                case ImportTargetKnownType.ContainerIDs:
                    return new System.ValueTuple<bool, string>(Parameters.IsContainerIDsImportSet, Parameters.ContainerIDsFilePath);
                // Every other known type reports not set, so TryResolveSource treats it as
                // unsupported.
                default:
                    return new System.ValueTuple<bool, string>(false, null);
            }
        }
    }
}
