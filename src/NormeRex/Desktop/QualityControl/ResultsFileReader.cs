/*
 * Turns one quality-control file reference into a measurement. TryRead copies the file to a
 * temporary path in the sandbox and unpacks it as results. It requires the latest run's report
 * file to exist. It then unpacks the referenced assay protocol to deserialize the assay model, and
 * wraps everything in a ResultsQualityMeasurement. Every failure, including exceptions, is
 * reported as false, and the temporary copy is deleted afterwards.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Packages;
using NormeRex.QualityControl;
using System;

namespace NormeRex.Desktop.QualityControl
{
    public class ResultsFileReader : IQualityFileReader
    {
        private readonly IProcessorDataFactory ProcessorDataFactory;
        private readonly IAnalysisContextFactory AnalysisContextFactory;
        private readonly IAssayPackageManager AssayPackageManager;
        private readonly IProtectedFileOperations FileOperations;
        private readonly IFileStorage FileStorage;
        private readonly ISandbox Sandbox;

        public ResultsFileReader(IProcessorDataFactory processorDataFactory,
            IAnalysisContextFactory analysisContextFactory, IAssayPackageManager assayPackageManager,
            IProtectedFileOperations fileOperations, IFileStorage fileStorage, ISandbox sandbox)
        {
            ProcessorDataFactory =
                processorDataFactory ??
                        throw new ArgumentNullException(nameof(processorDataFactory));

            AnalysisContextFactory =
                analysisContextFactory ??
                    throw new ArgumentNullException
                        (nameof(analysisContextFactory));

            AssayPackageManager =
                assayPackageManager ??
                    throw new ArgumentNullException
                        (nameof(assayPackageManager));

            FileOperations =
                fileOperations ??
                    throw new ArgumentNullException
                        (nameof(fileOperations));

            FileStorage =
                fileStorage ??
                    throw new ArgumentNullException
                        (nameof(fileStorage));

            Sandbox =
                sandbox ??
                    throw new ArgumentNullException(nameof(sandbox));
        }

        public bool TryRead(QualityControlFileReference file,
            out IQualityMeasurement measurement)
        {
            // The out value is null on every false return.
            measurement = null;

            // Declared outside the try so the finally block can delete the copy; it is still null
            // if the copy itself failed.
            string tempFile = null;
            try
            {
                // The code works on a temporary copy, so the unpacking below never reads the
                // source path directly.
                tempFile = FileOperations.CopyToTemp(file.Path, Sandbox);

                IAssayPackageResults results = ReadAssayPackageResults(tempFile);

                if (results == null)
                    return false;

                // The assay can be null and the measurement is still built; only missing results
                // make the read fail.
                var assay = ReadAssay(results);

                measurement =
                    new ResultsQualityMeasurement(ProcessorDataFactory, AnalysisContextFactory,
                        results, file.Name, file.Timestamp, assay);

                return true;
            }
            catch (Exception)
            {
                // Any exception, from copying, unpacking or deserializing, becomes a plain false
                // with no detail kept.
                return false;
            }
            finally
            {
                // Runs on success, on false and on exceptions alike, so each attempt cleans up its
                // temporary copy.
                FileStorage.DeleteFile(tempFile);
            }
        }

        private IAssayPackageResults
            ReadAssayPackageResults(string resultsFilePath)
        {
            // The as-cast yields null when the package is not a results package, and the
            // null-conditional chain then yields a null report path.
            IAssayPackageResults results =
                AssayPackageManager.UnPack(resultsFilePath) as IAssayPackageResults;

            string reportFilePath = results?.Latest?.ReportFilePath;

            // Results are accepted only when the latest run's report file exists.
            return FileStorage.FileExists(reportFilePath) ?
                results : null;
        }

        private assay ReadAssay(IAssayPackageResults results)
        {
            // The protocol package is disposed on every exit path, including the early null
            // return.
            using (IAssayPackage assayProtocol =
                AssayPackageManager.UnPack(results.Latest.AssayProtocolFilePath))
            {
                IAssayPackageProtocol protocol = assayProtocol as IAssayPackageProtocol;

                if (protocol == null)
                    return null;

                string assayXmlFilePath = protocol.AssayXmlFilePath;

                // Returns null rather than throwing when the protocol names an assay XML file that
                // is not present.
                return !FileStorage.FileExists(assayXmlFilePath) ?
                    null : ModelSerializer.DeserializeFile<assay>(assayXmlFilePath);
            }
        }
    }
}
