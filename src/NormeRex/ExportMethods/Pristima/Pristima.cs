/*
 * Exports a matrix-transform assay's analysis results to a tab-separated text file written in the
 * windows-1252 code page. ResultsMatrix must be set, directly or through ApplySettings, before
 * Export runs. Export first deserializes the evaluation results, assay config and run details into
 * instance fields. ValidateInputData then picks the single standard-curve-fit transform and
 * derives the matrix numbers, number formats and TOV prefix. GenerateFileContent builds an
 * analysis context and walks every plate, emitting a standards section and a sample section, each
 * closed by "~End" and separated by a blank line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.Analysis.Context;
using Resources.Pristima2;
using AssayRunDetails = NormeRex.Data.Xml.AssayRunDetails;
using PristimaSettings = NormeRex.Data.Xml.Pristima;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;

namespace NormeRex.ExportMethods.Pristima
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    /// <summary>
    /// Keeps per-export state in instance fields that each Export call overwrites, so later steps
    /// depend on the earlier steps of the same call having run.
    /// </summary>
    public class Pristima : ICustomExportReportMTA, IExportReportSettings
    {
        #region Constants

        private const string GroupMark = "Group:";
        private const string SampleMark = "Sample";
        private const string LlqoMark = "LLoQ";
        private const string UlqoMark = "ULoQ";
        private const string EndMark = "~End";
        /// <summary>
        /// Windows line break used after every line; doubled, it puts a blank line between
        /// sections.
        /// </summary>
        private const string Linebreak = "\r\n";

        /// <summary>
        /// Sample type id whose groups get a results section; the standard type id comes from the
        /// curve-fit settings instead.
        /// </summary>
        private const int SampleTypeId = 5;

        #endregion

        #region Internal fields

        /// <summary>
        /// Nothing here assigns it, so it keeps the default 0 and the first evaluator is bound to
        /// container 0.
        /// </summary>
        private static int DefaultContainerIndex;

        /// <summary>
        /// One-based matrix number, ResultsMatrix + 1, used in log text and turned back into a
        /// zero-based index for ForMatrix.
        /// </summary>
        private int ResultsMatrixNum;
        private string _resultsMatrixId;
        /// <summary>
        /// Position of the selected curve-fit transform in the transforms array, not a plate index;
        /// it drives the TOV prefix and the ArrayTransNums lookup.
        /// </summary>
        private int ZContainerIndex;

        private EvaluationResults EvaluationResults;
        private assay assay;
        private AssayRunDetails AssayRunDetails;
        private Layout WorkingLayout;
        private Transform SelectedTransform;

        /// <summary>
        /// Format of the curve-fit transform's first output matrix, applied to standard
        /// concentrations and the LLoQ/ULoQ values.
        /// </summary>
        private NumericalFormatting _resultsMatrixFormat;
        /// <summary>
        /// Format of the results matrix, applied to each sample value.
        /// </summary>
        private NumericalFormatting _tovFormat;

        /// <summary>
        /// Built as "TOV" plus the one-based transform number, e.g. "TOV2.", and prefixed to the
        /// LLOQ/ULOQ expression names.
        /// </summary>
        private string _tovPrefix;

        /// <summary>
        /// Configuration and binding XML come from embedded resources and are exposed unchanged
        /// through SettingsXml and BindingXml.
        /// </summary>
        private readonly string _settingsXml = PristimaResources.PristimaConfigXml;
        private readonly string _bindingXml = PristimaResources.PristimaBindingXml;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// A null log is rejected at once because every export path logs.
        /// </summary>
        public Pristima(ILog log)
        {
            if (log == null) throw new ArgumentNullException(nameof(log));

            Log = log;
        }

        private string TovPrefix
        {
            get => _tovPrefix;

            set => _tovPrefix = value;
        }

        #endregion

        #region Internal properties

        private ILog Log { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Wrong input type and failed validation return an error result, and so do exceptions from
        /// content generation and writing. Errors from deserialization, ValidateInputData's throws
        /// and PreparePath propagate to the caller.
        /// </summary>
        public ExportReportResults Export(IExportReportData exportData)
        {
            if (!(exportData is MTAExportReportData data))
                return new ExportReportResults(null,
                    "Export input data is not correct for current export plug-in.");

            // Order matters: the layout at the end of this block is built from the assay and run
            // details deserialized just before it.
            EvaluationResults = ModelSerializer.DeserializeString<EvaluationResults>(data.EvaluationResultsXml);
            assay = ModelSerializer.DeserializeString<assay>(data.ConfigXml);
            AssayRunDetails = ModelSerializer.DeserializeString<AssayRunDetails>(data.AssayRunDetailsXml);
            WorkingLayout = LayoutDetailsFactory.FromAssayData(assay, AssayRunDetails);

            string error;
            // Validation also sets SelectedTransform, ZContainerIndex, the formats and the prefix
            // that content generation reads.
            if (!ValidateInputData(out error))
                return new ExportReportResults(null,
                    error);

            string resultFilePath = PreparePath(data.ReportPath, data.OutputFilePathBase);
            try
            {
                string fileContent = GenerateFileContent();

                byte[] bytes = Encoding.UTF8.GetBytes(fileContent);
                // The text is converted to the windows-1252 code page; characters it cannot
                // represent go through the encoding's replacement fallback.
                byte[] convertedBytes =
                    Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("windows-1252"), bytes);

                // Writes the converted bytes to the path chosen by PreparePath, creating the file
                // or replacing an existing one.
                File.WriteAllBytes(resultFilePath, convertedBytes);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                // Only the message is logged, but the full exception text is returned to the
                // caller as the error.
                return new ExportReportResults(null, ex.ToString());
            }

            return new ExportReportResults(resultFilePath, null);
        }

        #endregion

        #region ICustomExportReportMTA members

        public string SettingsXml => _settingsXml;

        public string BindingXml => _bindingXml;

        #endregion

        #region IExportReportSettings Members

        /// <summary>
        /// Zero-based index into the analysis matrices; ValidateInputData requires it to be at
        /// least the number of raw matrices.
        /// </summary>
        public int ResultsMatrix { get; set; }

        /// <summary>
        /// A deserialization exception is logged and treated like a null result; both end in an
        /// ArgumentException, so ResultsMatrix changes only on success.
        /// </summary>
        public void ApplySettings(string settings)
        {
            PristimaSettings pristimaSettings;
            try
            {
                pristimaSettings = ModelSerializer.DeserializeString<PristimaSettings>(settings);
            }
            catch (Exception ex)
            {
                Log.Error($"Cannot deserialize settings. Error: {ex.Message}");
                pristimaSettings = null;
            }

            if (pristimaSettings == null)
                throw new ArgumentException("Current settings does not suitable for this export plug-in.");

            ResultsMatrix = pristimaSettings.ResultsMatrix;
        }

        #endregion

        #region Internal methods

        /// <summary>
        ///     Prepare path based on base bath and report path.
        /// </summary>
        /// <param name="reportPath">Path of the file with report of NormeRex.</param>
        /// <param name="outputPathBase">Path of the file without ext.</param>
        /// <returns>Where to save result. Not null.</returns>
        private string PreparePath(string reportPath, string outputPathBase)
        {
            // The report file must exist even when the output name comes from outputPathBase,
            // since it is the fallback name source.
            Log.Info("Preparing export result file location.");

            if (!File.Exists(reportPath))
                throw new IOException("The specified location of report file does not exist.");

            string folderPath = Path.GetDirectoryName(outputPathBase);
            var directory = new DirectoryInfo(folderPath);
            if (!directory.Exists)
                directory.Create();

            // The name is what follows the folder and its separator: "C:\out\run1" gives folder
            // "C:\out" and base "run1". For "C:\out\" the base is empty, so a report
            // "plate.report.xml" yields "plate".
            string baseName = outputPathBase.Substring(folderPath.Length + 1);
            string fileName = !string.IsNullOrEmpty(baseName)
                ? baseName
                : Path.GetFileName(reportPath)?.Replace(".report.xml", "");

            // The directory, file name and ".txt" extension go to Paths.GenerateUnique, whose
            // result is the path that gets written.
            string resultFilePath = Paths.GenerateUnique(directory.FullName, fileName, ".txt", false);

            Log.Info("Created export result file: " + resultFilePath);

            return resultFilePath;
        }

        /// <summary>
        ///     Generates file content of Pristima file.
        /// </summary>
        /// <returns>File content. Not null.</returns>
        private string GenerateFileContent()
        {
            // The cast throws when the transform's settings item is not StandardCurveFitSettings;
            // Export catches that and returns it as an error.
            StandardCurveFitSettings cfSettings =
                    (StandardCurveFitSettings)SelectedTransform.Settings.Item;
            IAnalysisContext context = BuildAnalysisContext();

            // The context is disposed once the content string is built, and also when generation
            // throws.
            using(context)
            {
                return GenerateFileContent(context, cfSettings);
            }
        }

        /// <summary>
        /// Combines processor data made from the evaluation results and run details with the
        /// analysis outputs loaded from the same evaluation results.
        /// </summary>
        private IAnalysisContext BuildAnalysisContext()
        {
            var procDataFactory = new ProcessorDataFactory();
            return new AnalysisContextFactory().Build(
                procDataFactory.Create(EvaluationResults, AssayRunDetails), AnalysisOutputs.LoadFromEvaluationResults(EvaluationResults));
        }

        /// <summary>
        ///     Generates file content.
        /// </summary>
        /// <returns>File content. Not null.</returns>
        private string GenerateFileContent(IAnalysisContext analysisContext, StandardCurveFitSettings settings)
        {
            // Binds the evaluator to the zero-based results matrix as numeric data: ResultsMatrix
            // 3 gives ResultsMatrixNum 4 and ForMatrix(3).
            IContextualEvaluator evaluator = analysisContext.GetEvaluator()
                .ForContainer(DefaultContainerIndex)
                .ForMatrix(ResultsMatrixNum - 1, MatrixFieldType.Numeric);

            Layout workingLayout = evaluator.Layout;

            var resultsFileContent = new StringBuilder();
            // Runs once per plate known to the evaluator, in index order, so sections appear plate
            // by plate.
            for (int plateIndex = 0; plateIndex < evaluator.Pmc.Count; plateIndex++)
            {
                int containerIdx = plateIndex;

                double[] concentrations;
                // Concentrations are fetched for each plate before its sample types are walked; a
                // failure throws, and Export turns that into an error result.
                if (!TryGetConcentrations(plateIndex, settings.StandardType, out concentrations))
                    throw new InvalidDataException($"Cannot parse concentrations for {containerIdx + 1} container.");

                // ByPlex handling switches the default container label from "Plate n" to "Analyte
                // n".
                bool perSampleHandling = assay.containerSampleHandlingSpecified &&
                                                assay.containerSampleHandling ==
                                                assayContainerSampleHandling.ByPlex;
                     
                // When container IDs exist they are indexed by plate, so each plate needs an
                // entry; with none, plate index 0 is labelled "Plate 1" or "Analyte 1".
                string containerName = AssayRunDetails.Assay.UserData.ContainerIDs?.Any() != true ? 
                    $@"{(!perSampleHandling ? "Plate" : "Analyte")} {plateIndex + 1}" : 
                    AssayRunDetails.Assay.UserData.ContainerIDs[plateIndex].Name;

                // Run-level sample names are gathered once per plate and passed to the sample
                // section for display names.
                List<string> runSampleNames = RunDetailsHelpers.GetSampleNames(AssayRunDetails);

                // Sections follow the layout's sample type order; types that are neither the
                // standard type nor SampleTypeId add nothing.
                foreach (SampleType sampleType in workingLayout.SampleTypes)
                {
                    string content = null;

                    // The standard section gets its own evaluator bound to this plate, leaving the
                    // outer evaluator unchanged.
                    if (sampleType.Id == settings.StandardType)
                        content = GenerateStandardSection(concentrations, sampleType,
                            workingLayout, plateIndex, containerName, evaluator.ForContainer(containerIdx));

                    // If the standard type id is also 5, this branch runs second and its content
                    // replaces the standard section.
                    if (sampleType.Id == SampleTypeId)
                    {
                        Log.Info($"Switching evaluator context to {containerIdx + 1} container " +
                                 $"'{containerName}' and {ResultsMatrixNum} matrix '{_resultsMatrixId}'.");
                        // The evaluator is rebound to the current plate for the sample
                        // section; the standard section is given an evaluator bound to the
                        // current plate as well.
                        evaluator = evaluator.ForContainer(containerIdx);
                        content = GenerateSampleSection(evaluator, sampleType, workingLayout, containerName, runSampleNames);
                    }

                    // Null or blank content is skipped, so a sample type with no evaluated groups
                    // leaves no trace in the file.
                    AppendResults(content, resultsFileContent);
                }
            }

            Log.Info("All sections for specified sampletypes was successfully created.");
            return resultsFileContent.ToString();
        }

        /// <summary>
        ///     Append resulting string to current string builder.
        /// </summary>
        /// <param name="strToAppend">String to append.</param>
        /// <param name="resultsStrBuilder">String build to append current resut to.</param>
        private static void AppendResults(string strToAppend, StringBuilder resultsStrBuilder)
        {
            // The separator goes only between sections: the first non-blank section starts the
            // file, and each later one is preceded by a blank line.
            if (!string.IsNullOrWhiteSpace(strToAppend))
            {
                if (!string.IsNullOrWhiteSpace(resultsStrBuilder.ToString()))
                    resultsStrBuilder.Append(Linebreak).Append(Linebreak);

                resultsStrBuilder.Append(strToAppend);
            }
        }

        /// <summary>
        /// Searches the comma-separated ArrayTransNums for the one-based transform number, e.g.
        /// ZContainerIndex 1 looks for 2. A match at position k takes TableData[k] for every plate;
        /// without a match it falls back to the transform settings for this plate.
        /// </summary>
        private bool TryGetConcentrations(int plateId, int sampleType, out double[] concentrations)
        {
            int index = Array.IndexOf(CsvFormatter.ReadCsvToInts(AssayRunDetails.Assay.ArrayTransNums), ZContainerIndex + 1);
            if (index > -1)
            {
                var value = AssayRunDetails.Assay.UserData.TableData[index];
                return TryParseConcentrations(value, out concentrations);
            }
            
            return TryGetConcentrations(SelectedTransform.Settings.Item as StandardCurveFitSettings, plateId, sampleType, out concentrations);
        }

        /// <summary>
        ///     Validates input on concrete assay data neccessary for current plugin.
        /// </summary>
        /// <param name="resultMessage">Error message if result is <c>false</c>.</param>
        /// <returns>If <c>true</c> - input data for concrete assay is valid else - <c>false</c>.</returns>
        private bool ValidateInputData(out string resultMessage)
        {
            // The analysis config is read from the assay's plug-in XML; a null result throws
            // instead of returning false.
            resultMessage = null;
            MatrixTransformAnalysis analysis =
                ModelSerializer.DeserializeString<MatrixTransformAnalysis>(assay.PlugIn.Any.OuterXml);
            if (analysis == null)
                throw new ArgumentNullException("Cannot deserialise MatrixTransformAnalysis config.");

            int rawMatixLen = analysis.Raw.Count();
            // With two raw matrices an index of 1 is rejected with "greater than 1"; these throws
            // reach Export's caller rather than becoming an error result.
            if (ResultsMatrix < rawMatixLen)
                throw new ArgumentException(
                    $"Results matrix index should be greater than {rawMatixLen - 1}.");

            ResultsMatrixNum = ResultsMatrix + 1;
            // Indexing throws if ResultsMatrix is past the end of the matrix list.
            _resultsMatrixId = analysis.Matrices[ResultsMatrix].Id;

            List<Transform> cfTransformsLst =
                analysis.Transforms.Transform.Where(t => t.ClassName == ClassName.StandardCurveFit).ToList();
            // Exactly one StandardCurveFit transform is allowed; zero or several return false with
            // a message that Export returns.
            if (cfTransformsLst.Count != 1)
            {
                resultMessage = cfTransformsLst.Count < 1
                    ? "There is no Standard Curve Fit transform defined."
                    : "There is more than one Standard Curve Fit transform.";

                return false;
            }

            SelectedTransform = cfTransformsLst.First();
            // The transform's array position gives the prefix: the third transform has index 2 and
            // prefix "TOV3.".
            ZContainerIndex = Array.IndexOf(analysis.Transforms.Transform, SelectedTransform);

            int zContNum = ZContainerIndex + 1;
            TovPrefix = $"TOV{zContNum}.";
            // First throws when no matrix matches, so both the curve-fit output matrix and the
            // results matrix must be listed.
            _resultsMatrixFormat = analysis.Matrices.First(OutputMatrixIdPredicate).NumericalFormatting;
            _tovFormat = analysis.Matrices.First(SelectedMatrixIdPredicate).NumericalFormatting;

            return true;
        }


        /// <summary>
        ///     Try to get concentration from settings.
        /// </summary>
        /// <param name="settings">Settings to use.</param>
        /// <param name="plateIndex">Number of plate.</param>
        /// <param name="sampleType">Number if sample type.</param>
        /// <param name="concentrations">Parsed concentration. If <c>null</c> then failed.</param>
        /// <returns>
        /// <c>true</c> if success; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentException">Concentrations are not specified for the plate.</exception>
        private bool TryGetConcentrations(StandardCurveFitSettings settings, int plateIndex, int sampleType,
            out double[] concentrations)
        {
            // Tries sources in this order: the multiplate per-plate CSV, the multiplex per-plate
            // CSV, a generated multiplex series, then the top-level Concentrations. Multiplex
            // settings lacking this plate throw instead.
            MultiplateSettings multiplateSettings = settings.Item as MultiplateSettings;
            // An unparsable multiplate CSV does not fail here; the later sources are still tried.
            if (multiplateSettings != null &&
                multiplateSettings.Container.Length > plateIndex &&
                !string.IsNullOrEmpty(multiplateSettings.Container[plateIndex].Concentrations))
            {
                if (TryParseConcentrations(multiplateSettings.Container[plateIndex].Concentrations, out concentrations))
                {
                    return true;
                }
            }

            MultiplexSettings multiplexSettings = settings.Item as MultiplexSettings;
            if (multiplexSettings != null &&
                multiplexSettings.Container.Length > plateIndex)
            {
                if (!string.IsNullOrEmpty(multiplexSettings.Container[plateIndex].Concentrations))
                {
                    if (TryParseConcentrations(multiplexSettings.Container[plateIndex].Concentrations, out concentrations))
                    {
                        return true;
                    }
                }

                // The series starts at StartConcentration and is multiplied or divided by Factor
                // per step: start 1000, divide, factor 2 and three standards give 1000, 500, 250.
                var startConcentration = multiplexSettings.Container[plateIndex].StartConcentration;
                // The series length is the number of sample groups of the standard type in this
                // plate's container.
                int sampleTypePerPlate = WorkingLayout.SampleGroups(WorkingLayout.GetContainerIndexByPlateIndex(plateIndex))
                    .Count(x => x.TypeId == sampleType);

                List<double> concentrationsList = new List<double>();
                for (int j = 0; j < sampleTypePerPlate; j++)
                {
                    concentrationsList.Add(startConcentration);
                    startConcentration = multiplexSettings.Operation == PlexesOperation.Multiply
                        ? startConcentration*multiplexSettings.Factor
                        : startConcentration/multiplexSettings.Factor;
                }

                concentrations = concentrationsList.ToArray();
                return true;
            }

            // Reached only when multiplex settings have no container entry for this plate index.
            if (multiplexSettings != null)
                throw new ArgumentException(
                    "Concentration values have not been specified for all analytes. Please edit the transform, provide concentration values for all analytes and try again.");

            return TryParseConcentrations(settings.Concentrations, out concentrations);
        }

        /// <summary>
        /// Any exception from the CSV parser becomes false with a null array.
        /// </summary>
        private bool TryParseConcentrations(string value, out double[] concentrationsList)
        {
            try
            {
                concentrationsList = CsvFormatter.ReadCsvToDoubles(value);
            }
            catch
            {
                concentrationsList = null;
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Generates section for current sampletype.
        /// </summary>
        /// <param name="concentrations">Concentrations for current sample type.</param>
        /// <param name="sampleType">Sample type to generate section for.</param>
        /// <param name="workingLayout">Working layout.</param>
        /// <param name="plateIndex">Current plate index.</param>
        /// <param name="containerName">Container name to append to group name.</param>
        /// <param name="evaluator">Evaluator use to evaluate TOVs.</param>
        /// <returns>Generated section. If <c>null</c> - empty section.</returns>
        private string GenerateStandardSection(double[] concentrations, SampleType sampleType,
                                               Layout workingLayout, int plateIndex, string containerName,
                                               IContextualEvaluator evaluator)
        {
            Log.Info($"Generating section for {sampleType.Name} in {containerName}.");

            // The section reads: "Group:\tStandards", "Sample\tConc", one "StNN\tvalue" line per
            // level, then the LLoQ and ULoQ lines and "~End".
            string groupName = "Standards";
            string sampleName = "Conc";
            // Group numbers come from the container that corresponds to this plate.
            Container container = workingLayout.GetCorrespondingContainer(plateIndex);
            int lowestGroupNum = container.LowestGroupNum(sampleType.Id);
            int highestGroupNum = container.HighestGroupNum(sampleType.Id);

            // Enumerable.Range takes a start and a count, so the count is the span from the lowest
            // to the highest group number; for standards numbered 1..6 this gives groups 1 to 6, and the list length
            // must then equal the number of concentrations or the section throws.
            List<SampleInfo> sampleInfo = Enumerable.Range(lowestGroupNum, highestGroupNum - lowestGroupNum + 1)
                .Select(i => new SampleInfo(sampleType.Id, i)).ToList();

            // A mismatch between the group span and the concentration count throws, and Export
            // turns that into an error result.
            if (sampleInfo.Count != concentrations.Length)
                throw new ArgumentException("The number of samples and concentration values should be equal.");

            var resultStringBuilder = new StringBuilder();
            resultStringBuilder
                .Append($"{GroupMark}\t{groupName}").Append(Linebreak)
                .Append($"{SampleMark}\t{sampleName}").Append(Linebreak);
            double conc;
            for (int i = 0; i < sampleInfo.Count; i++)
            {
                // Two-digit level marks: i = 0 gives "St01" and i = 9 gives "St10".
                string standardLevelMark = $"St{(i + 1):00}";
                string standardLevel = DoubleFormatting.Format(concentrations[i], _resultsMatrixFormat);
                resultStringBuilder.Append($"{standardLevelMark}\t{standardLevel}")
                    .Append(Linebreak);
            }

            // Evaluates e.g. "TOV2.LLOQ"; the value written is whatever the evaluation produced,
            // or 0, even when an error text comes back.
            string text = GenerateSection(evaluator, $"{TovPrefix + LlqoMark.ToUpper()}", out conc);
            resultStringBuilder.Append($"{LlqoMark}\t{DoubleFormatting.Format(conc, _resultsMatrixFormat)}")
                .Append(Linebreak);

            // Same evaluation for the upper limit, reusing conc.
            string text1 = GenerateSection(evaluator, $"{TovPrefix + UlqoMark.ToUpper()}", out conc);
            resultStringBuilder.Append($"{UlqoMark}\t{DoubleFormatting.Format(conc, _resultsMatrixFormat)}")
                .Append(Linebreak);

            Log.Info($"Sampletype is standard. Adding {LlqoMark} and {UlqoMark} TOV values.");
            // The section ends with EndMark and no line break; AppendResults adds the separator
            // before the next section.
            resultStringBuilder.Append(EndMark);

            return resultStringBuilder.ToString();
        }

        /// <summary>
        ///     Generates section for current sampletype.
        /// </summary>
        /// <param name="evaluator">Evaluator use to evaluate expressions for sampletype.</param>
        /// <param name="sampleType">Sample type to generate section for.</param>
        /// <param name="workingLayout">Working layout.</param>
        /// <param name="containerName">Container name to append to group name.</param>
        /// <param name="sampleNames">Sample names to use.</param>
        /// <returns>Generated section. If <c>null</c> - empty section.</returns>
        private string GenerateSampleSection(IContextualEvaluator evaluator, SampleType sampleType,
                                             Layout workingLayout, string containerName, List<string> sampleNames = null)
        {
            // Lists one line per sample group that evaluates successfully, headed by the container
            // name.
            Log.Info($"Generating section for {sampleType.Name} sample type.");

            string groupName = containerName;
            string sampleName = "Results";
            var groupResults = new List<Tuple<string,string>>();

            // The plate comes from the evaluator's bound container, which GenerateFileContent sets
            // to the current plate just before the call.
            int plateIndex = evaluator.ZContainerIndex;
            Container container = workingLayout.GetCorrespondingContainer(plateIndex);
            int lowestGroupNum = container.LowestGroupNum(sampleType.Id);
            int highestGroupNum = container.HighestGroupNum(sampleType.Id);
            // The count of the range is the span from the lowest to the highest group number, so
            // for groups numbered 1..N this yields groups 1 to N in ascending order.
            List<SampleInfo> sampleInfo = Enumerable.Range(lowestGroupNum, highestGroupNum - lowestGroupNum + 1)
                .Select(i => new SampleInfo(sampleType.Id, i)).ToList();
            foreach (var sample in sampleInfo)
            {
                double groupResult = 0d;
                // The layout's name for the group is used as the expression to evaluate.
                string redId = workingLayout.SampleName(sample);
                string evalError = GenerateSection(evaluator, redId, out groupResult);
                // Groups whose evaluation returns error text are logged and left out; the others
                // are listed in ascending group order.
                if (string.IsNullOrWhiteSpace(evalError))
                {
                    // The display name is percent-decoded, so "A%20B" becomes "A B".
                    var stdName = Uri.UnescapeDataString(workingLayout.GetSampleName(sample, plateIndex, true, sampleNames));
                    var tovStr = DoubleFormatting.Format(groupResult, _tovFormat);
                    groupResults.Add(new Tuple<string, string>(stdName, tovStr));
                    Trace.WriteLine($"Adding sample to group {groupName}: name '{stdName}' value '{tovStr}'");
                }
                else
                    Log.Info(
                        $"Cannot evaluate expression \"{redId}\". Error message: {evalError}");
            }

            Log.Info(
                $"Generated {groupResults.Count} group results for {sampleType.Name} sampletype.");
            // Returning null makes AppendResults skip the section entirely.
            if (!groupResults.Any())
            {
                Log.Info($"Section of {sampleType.Name} has no values. Section ignored.");
                return null;
            }

            var resultStringBuilder = new StringBuilder();
            resultStringBuilder.Append($"{GroupMark}\t{groupName}").Append(Linebreak)
                .Append($"{SampleMark}\t{sampleName}").Append(Linebreak);

            foreach (var tupl in groupResults)
            {
                resultStringBuilder.Append($"{tupl.Item1}\t{tupl.Item2}")
                                   .Append(Linebreak);
            }

            resultStringBuilder.Append(EndMark);
            return resultStringBuilder.ToString();
        }

        /// <summary>
        /// Returns the evaluator's error text, which is null or empty on success. Thrown exceptions
        /// become their message, and any message starting "Syntax error" is shortened to exactly
        /// that.
        /// </summary>
        private static string GenerateSection(IContextualEvaluator evaluator, string expression, out double tovResult)
        {
            tovResult = 0d;
            string errorMsg;

            try
            {
                errorMsg = evaluator.Evaluate(expression, out tovResult);
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }

            if (!string.IsNullOrEmpty(errorMsg) && errorMsg.StartsWith("Syntax error"))
            {
                errorMsg = "Syntax error";
            }

            return errorMsg;
        }

        /// <summary>
        /// Used with First in ValidateInputData to find the matrix matching the selected
        /// transform's first output matrix id.
        /// </summary>
        private bool OutputMatrixIdPredicate(MatrixSettings matrix)
        {
            return matrix.Id == SelectedTransform.Matrices.Output.First().Id;
        }

        /// <summary>
        /// Matches the results matrix id recorded by ValidateInputData, so it is only meaningful
        /// after that assignment.
        /// </summary>
        private bool SelectedMatrixIdPredicate(MatrixSettings matrix)
        {
            return matrix.Id == _resultsMatrixId;
        }

        #endregion
    }
}
