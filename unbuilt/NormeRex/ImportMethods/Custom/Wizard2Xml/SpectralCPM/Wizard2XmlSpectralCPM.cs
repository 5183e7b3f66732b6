/*
 * Turns a WIZARD² measurement file into spectral channel counts and a CPM matrix. Import checks
 * the path, deserializes the file, runs the data through the builder set up by GetBuildResult, and
 * packs the metadata, supported measurements, containers and raw file text into a
 * CustomImportResult. CheckCompatibility hands the same GetBuildResult to a shared helper, so
 * checks and imports use one builder setup. Errors come back as a result with a message, not as
 * exceptions.
 */
namespace NormeRex.ImportMethods.Custom.Wizard2Xml.SpectralCPM
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    using Data;
    using Builder;
    using Parser;
    using Data.Pmc;
    using Model;
    using NormeRex.Data.Persistence;

    public class Wizard2XmlSpectralCpm : MarshalByRefObject, IImportMethodCustom
    {
        public string Name { get; } = "WIZARD² (Spectral and CPM)";

        public bool CheckCompatibility(string path, ImportContext context)
        {
            return Wizard2XmlExtentions.IsCompatible(Name, path, context, GetBuildResult);
        }

        public CustomImportResult Import(string path)
        {
            try
            {

                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return new CustomImportResult("The specified path is not valid.");
                }

                var data = NormeRexObjectSerializer.DeserializeFile<WizardMeasurementData>(path, true);

                // A null here is reported with the same message as a thrown exception.
                if (data == null)
                {
                    return new CustomImportResult("This file's format is not supported or file is corrupted.");
                }

                var buildResult = GetBuildResult(data, ParserManager.ImportParser);

                IEnumerable<MetaData> metaData = buildResult.BuildMetaData(path);

                SupportedMeasurements supportedMeasurements = buildResult.BuildSupportedMeasurements();

                Containers<double> cpmMatrix = buildResult.BuildContainers();

                // The file is read again so the result keeps its unchanged text alongside the
                // parsed data.
                string rawData = File.ReadAllText(path);

                return new CustomImportResult(metaData, rawData, cpmMatrix, null, supportedMeasurements, "Wizard2XmlSpectralCpm");
            }
            catch (Exception)
            {
                return new CustomImportResult("This file's format is not supported or file is corrupted.");
            }
        }

        private Result GetBuildResult(WizardMeasurementData data, IDataParser parser)
        {
            return new MatrixBuilder()
                .AddSpectrumChannelCountsMatrix()
                .AddCpmMatrix()
                .Build(data, parser);
        }

    }
}
