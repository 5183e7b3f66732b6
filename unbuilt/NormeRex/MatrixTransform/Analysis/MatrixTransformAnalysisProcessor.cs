/*
 * Runs a configured matrix-transform analysis over every container (plate) and writes its outputs
 * next to a given report path. Process initialises the processor data, extracts the expected
 * sample-table columns and checks validity. It then runs each configured transform on each plate,
 * appending the calculated matrices to the shared Containers. Next it writes a PMC text file, then
 * the XML report, then the evaluation results. Report content, flag labels and the PMC path build
 * up in instance fields during the earlier steps and are read by the later ones, so the steps must
 * run in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Generators;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.TransformData;
using NormeRex.MatrixTransform.Analysis.Transforms;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.Analysis
{
    public class MatrixTransformAnalysisProcessor
    {
        /// <summary>
        /// Holds the state of one filter or order column check on the sample tables that share an
        /// expected-column key. One instance is reused for the filter check and then the order
        /// check, so ExpectedColumn and IsFilterOperation are overwritten between them.
        /// CheckPresenceOfColumn fills IsSuccess.
        /// </summary>
        private class ColumnOperationValidationData
        {
            /// <summary>
            /// Maps each matching report Id to its header list as built by
            /// BuildSampleTableReportsHeaders.
            /// </summary>
            public Dictionary<string, List<string>> ActualReportsColumns { get; }
            /// <summary>
            /// Reports in the same filtered set; CheckPresenceOfColumn writes the chosen column
            /// name into the entry at the same position as the header list it matched.
            /// </summary>
            public SampleTableData[] ActualReports { get; }

            public SampleTableColumn ExpectedColumn { get; set; }
            public string FailedOperationName { get; set; }
            public bool IsSuccess { get; set; }
            /// <summary>
            /// Selects whether a match sets SelectedFilterColumnName (true) or
            /// SelectedOrderColumnName (false).
            /// </summary>
            public bool IsFilterOperation { get; set; } = true;

            public ColumnOperationValidationData(Dictionary<string, List<string>> actualReportsColumns, SampleTableData[] actualReports)
            {
                ActualReportsColumns = actualReportsColumns;
                ActualReports = actualReports;
            }
        }

        private const string EvaluationResultsExtension = ".evaluationresult.xml";
        private const string PmcExtension = ".txt";
        private const string ReportExtension = ".report.xml";
        public const string AnalysisControlFileExtension = ".analysiscontrol.xml";
        /// <summary>
        /// Created in PerformTransforms only when transforms are configured; otherwise it stays
        /// null when passed to the report TableGenerator.
        /// </summary>
        private CustomFlagLabelsInfo _customFlagLabels;
        /// <summary>
        /// Collects report content from every transform and plate, tagged with transform number and
        /// plate, for GenerateReport.
        /// </summary>
        private readonly List<IReportContent> _reportContent = new();
        /// <summary>
        /// Set by GenerateOutputPmc; GenerateReport and the file-list properties read it, so it is
        /// empty until the PMC is written.
        /// </summary>
        private string _outputPmcFilePath = string.Empty;
        private string _outputReportFilePath = string.Empty;

        public MatrixTransformAnalysisProcessor(IProcessorData analysisProcessorData)
        {
            AnalysisProcessorData = analysisProcessorData;
        }
        
        /// <summary>
        /// Returns false, writing nothing, when the processor data is invalid after Init. Otherwise
        /// it always returns true, and it throws if validation or a transform throws.
        /// </summary>
        public bool Process(string reportFilePath)
        {
            // Init must run first because the column extraction, container names and validity
            // check below all read data it prepares.
            AnalysisProcessorData.Init();

            var sampleTableColumnsExtractor = new SampleTableColumnsExtractor(AnalysisProcessorData.FieldData, true);
            SampleTableColumns = sampleTableColumnsExtractor.GetSampleTableColumns(AnalysisProcessorData.MatrixTransformAnalysis);

            ReportElementMacrosHelper.SetContainersName(AnalysisProcessorData.ContainerIDsNames, AnalysisProcessorData.Measurements.UsePlexContainers);
            // The report path is stored before the validity check, so OutputReportFilePath is set
            // even when processing fails.
            _outputReportFilePath = reportFilePath;
            if (!AnalysisProcessorData.IsValid)
            {
                Logger.WriteErrorLog("Can not process calculation. Input data is not valid.", AnalysisLoggerLevel.Summary);
                return false;
            }

            // A fresh output store per run; transforms and TransformDataManager write into it, and
            // the report and evaluation results read from it.
            TransformOutputData = new ();
            PerformTransforms();
            // The PMC must be written before GenerateReport because the report's TableGenerator
            // receives _outputPmcFilePath.
            GenerateOutputPmc();
            GenerateReport();
            GenerateEvaluationResults();
            return true;
        }

        /// <summary>
        /// Builds evaluation results from the processor and transform output data and serialises
        /// them next to the report file.
        /// </summary>
        private void GenerateEvaluationResults()
        {
            var evaluationResults = EvaluationResultsHelper.GetEvaluationResults(AnalysisProcessorData, TransformOutputData);
            var analysisFilePath = Path.GetDirectoryName(OutputReportFilePath);
            
            // "Run.REPORT.xml" becomes "Run.evaluationresult.xml".
            var evaluationResultsFileName = $"{GetReportFileNameWithoutReportExtension()}{EvaluationResultsExtension}";
            var evaluationResultsFilePath = Path.Combine(analysisFilePath, evaluationResultsFileName);
            
            NormeRexObjectSerializer.SerializeToFile(evaluationResults, evaluationResultsFilePath);
            
            var evaluationResultsString = NormeRexObjectSerializer.SerializeToString(evaluationResults);
            var evaluationResultsObject = NormeRexObjectSerializer.DeserializeString<EvaluationResults>(evaluationResultsString);
        }
        
        /// <summary>
        /// For each transform setting, a new transform instance is created and disposed per plate.
        /// Excluded transforms copy their input matrix forward. Transforms with a missing input
        /// matrix are skipped, so no output matrix is added for that plate. Report content and
        /// analysis-control files come both from each transform run and from the shared transform
        /// data collected once per setting.
        /// </summary>
        private void PerformTransforms()
        {
            if (MatrixTransformAnalysis.Transforms?.Transform == null)
            {
                return;
            }

            // Gives the curve-fit code this processor's logger before any transform runs.
            StandardCurveFitData.SetLogger(Logger);
            _customFlagLabels = new CustomFlagLabelsInfo(MatrixTransformAnalysis.Transforms.FlagLabel);

            // transformNumber is incremented right after the transform data is fetched, so inside
            // the plate loop it is 1-based and TransformIndex gets the 0-based value.
            var transformNumber = 0;
            // Starts at 1 and is incremented before each write, so the first analysis-control file
            // is named with Chart2.
            var chartIdIndex = 1;
            var chartId = string.Empty;

            foreach (var transformSettings in MatrixTransformAnalysis.Transforms.Transform)
            {
                // Fetched with the 0-based transform number, before the increment.
                var transformData = TransformDataManager.GetTransformData(AnalysisProcessorData, TransformOutputData, ReportContentConverter, transformNumber);
                transformNumber++;

                for (var plateIndex = 0; plateIndex < Containers.Count; plateIndex++)
                {
                    using (var transform = TransformBase.Create(transformSettings, LayoutDetails))
                    {
                        transform.SetData(AnalysisProcessorData, TransformOutputData);
                        transform.SetReportGenerator(ReportContentConverter);
                        transform.AddAdditionalData(transformData);
                        // Counts the settings that share this class name. When there is more than
                        // one, each instance gets its 1-based position among them. For two of the
                        // same class, the second gets instance number 2.
                        var transformsListForCurrentClassName = MatrixTransformAnalysis.Transforms.Transform.Where(x => x.ClassName == transformSettings.ClassName).ToList();
                        if (transformsListForCurrentClassName.Count > 1)
                        {
                            transform.SetTransformInstanceNumber(transformsListForCurrentClassName.IndexOf(transformSettings) + 1);
                        }
                        transform.ContainerName = GetContainerName(plateIndex);
                        transform.ContainerIndex = LayoutDetails.GetContainerIndexByPlateIndex(plateIndex);
                        transform.PlateIndex = plateIndex;
                        transform.TransformIndex = transformNumber - 1;
                        // transformNumber is already 1-based here and is only used in log text
                        // about exclusion.
                        if (!IsTransformIncludedInAnalysis(transformSettings, plateIndex, transformNumber))
                        {
                            CopyMatrixForExcludedTransform(transformNumber, transformSettings, plateIndex);
                            continue;
                        }

                        // The method returns true when an input matrix is missing from the
                        // containers; the transform is then skipped for this plate.
                        if (GetTransformInputMatrices(transformSettings, transform, plateIndex, out var inputMatrices, out var matrixContextIndex))
                        {
                            continue;
                        }

                        foreach (var outputMatrixType in transformSettings.Matrices.Output)
                        {
                            transform.AddOutputMatrixInfo(MatricesInfo[outputMatrixType.Id]);
                        }
                        
                        // The evaluator uses 1-based numbers: plate 0 is container 1, and the
                        // context matrix is the position of the first input matrix plus one.
                        transform.EvaluatorProvider.EvaluationContextContainer = plateIndex + 1;
                        transform.EvaluatorProvider.EvaluationContextMatrix = matrixContextIndex + 1;
                        // Uses the Index held in MatricesInfo for the first input, not its
                        // position in NamesOfMatrices.
                        transform.InputMatrixIndex = MatricesInfo[transformSettings.Matrices.Input.First().Id].Index;
                        
                        var outputMatrices = transform.Perform(inputMatrices, out var reportContent, out var flagLabels).ToList();
                        // The returned chartId is kept, so the shared transform-data controls
                        // after the plate loop use the chart id of the last plate that ran.
                        chartId = CreateAnalysisControl(transformSettings, chartId, transformsListForCurrentClassName, transform, transformNumber, plateIndex, ref chartIdIndex);
                        
                        foreach (var content in reportContent)
                        {
                            content.TransformNumber = transformNumber;
                            content.PlateIndex = plateIndex;
                            _reportContent.Add(content);
                        }

                        _customFlagLabels.AddFlagLabels(transformSettings, flagLabels, plateIndex, LayoutDetails);
                        AddCalculatedMatricesToContainers(outputMatrices, transformSettings, plateIndex);
                    }
                }

                // Shared transform data, filled across all plates, adds its report content once
                // per setting. Null items are skipped, and the plate is the first entry of
                // ForPlates, or the default when ForPlates is empty.
                foreach (var transformDataElement in transformData)
                {
                    foreach (var reportContent in transformDataElement.GetReportContentItems().ToList())
                    {
                        if (reportContent == null)
                        {
                            continue;
                        }

                        reportContent.TransformNumber = transformNumber;
                        reportContent.PlateIndex = transformDataElement.ForPlates.FirstOrDefault();
                        _reportContent.Add(reportContent);
                    }
                }

                CreateAnalysisControl(transformData, chartId, ref chartIdIndex, transformNumber);
            }
        }

        /// <summary>
        /// Looks up a container's display name by index and returns an empty string when the names
        /// array is null or too short.
        /// </summary>
        private string GetContainerName(int containerIndex)
        {
            return AnalysisProcessorData.ContainerIDsNames?.Length > containerIndex
                ? AnalysisProcessorData.ContainerIDsNames[containerIndex].Name
                : "";
        }
    
        /// <summary>
        /// Registers each output matrix Id in NamesOfMatrices if it is new and applies any flagged
        /// data points that match this container and matrix index. It then appends the matrix to
        /// the container. Matrices are looked up elsewhere by their position in NamesOfMatrices, so
        /// each container is expected to gain its matrices in the same order as the names.
        /// </summary>
        private void AddCalculatedMatricesToContainers(List<IMatrix<double>> outputMatrices, MatrixTransformAnalysisTransformsTransform transformSettings, int containerIndex)
        {
            for(var matrixIndex = 0; matrixIndex < outputMatrices.Count; matrixIndex++)
            {
                // Output matrices pair with the setting's output list by position: matrix i is
                // named by Output[i].Id.
                if (Containers.NamesOfMatrices.IndexOf(transformSettings.Matrices.Output[matrixIndex].Id) == -1)
                {
                    Containers.NamesOfMatrices.Add(transformSettings.Matrices.Output[matrixIndex].Id);
                }

                var matrix = outputMatrices[matrixIndex];
                // Flags are matched by container index and the matrix Index from MatricesInfo; a
                // null flag list means nothing is applied.
                var dataPointReferences = AnalysisProcessorData.FlaggedDataPoints?.Where(x => x.Container == containerIndex && x.Matrix == MatricesInfo[transformSettings.Matrices.Output[matrixIndex].Id].Index).ToList();
                if (dataPointReferences != null && dataPointReferences.Any())
                {
                    ApplyDataPointReferenceForMatrix(matrix, dataPointReferences);
                }

                Containers[containerIndex].Add(matrix);
            }
        }

        /// <summary>
        /// Casts the matrix to its 1-D or 2-D form by DataType and applies every reference at its
        /// Position.
        /// </summary>
        private static void ApplyDataPointReferenceForMatrix(IMatrix<double> matrix, List<DataPointReference> dataPointReferences)
        {
            switch (matrix.DataType)
            {
                case MatrixDataType.Linear:
                {
                    var matrix1D = (Matrix1D<double>)matrix;
                    foreach (var reference in dataPointReferences)
                    {
                        ApplyDataPointReferenceInPosition(matrix1D[reference.Position], reference);
                    }
                    break;
                }
                case MatrixDataType.Matrix:
                {
                    var matrix2D = (Matrix2D<double>)matrix;
                    foreach (var reference in dataPointReferences)
                    {
                        ApplyDataPointReferenceInPosition(matrix2D[reference.Position], reference);
                    }
                    break;
                }
                case MatrixDataType.Voxel:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// A reference that flags the whole position marks the position and ignores Index.
        /// Otherwise only the point at Index is rebuilt with the same value and its flag argument
        /// set to true.
        /// </summary>
        private static void ApplyDataPointReferenceInPosition(Position1D<double> position, DataPointReference dataPointReference)
        {
            if (dataPointReference.IsPositionFlagged)
            {
                position.IsFlagged = true;
                return;
            }

            var dataPoint = position[dataPointReference.Index];
            position[dataPointReference.Index] = new Point1D<double>(dataPoint.Value, true);
        }

        /// <summary>
        /// Same rule as the 1-D overload. The rebuilt point keeps both X and Y.
        /// </summary>
        private static void ApplyDataPointReferenceInPosition(Position2D<double> position, DataPointReference dataPointReference)
        {
            if (dataPointReference.IsPositionFlagged)
            {
                position.IsFlagged = true;
                return;
            }

            var dataPoint = position[dataPointReference.Index];
            position[dataPointReference.Index] = new Point2D<double>(dataPoint.X, dataPoint.Y, true);
        }

        /// <summary>
        /// Builds the chart id for one transform run and writes its analysis control, if the
        /// transform produces one, incrementing chartIdIndex first. With one setting of this class
        /// the id is the display name alone. With several it adds the matrix names; inputs A and B
        /// with output C give "Name (A, B -&gt; C)". Names are taken for this container.
        /// </summary>
        private string CreateAnalysisControl(
            MatrixTransformAnalysisTransformsTransform transformSettings,
            string chartId,
            List<MatrixTransformAnalysisTransformsTransform> transforms,
            TransformBase transform,
            int transformNumber,
            int containerIndex,
            ref int chartIdIndex)
        {
            var matricesNames = string.Join(", ", transformSettings.Matrices.Input.Select(x => MatricesInfo[x.Id].GetContainerMatrixInfo(containerIndex).Name)); 
            var matrixName = MatricesInfo[transformSettings.Matrices.Output.First().Id].GetContainerMatrixInfo(containerIndex).Name;
        
            chartId = transforms.Count == 1 
                ? TransformsInformation.DictionaryInfo[transformSettings.ClassName].DisplayName 
                : $"{TransformsInformation.DictionaryInfo[transformSettings.ClassName].DisplayName} ({matricesNames} -> {matrixName})";

            var analysisControl = transform.CreateAnalysisControl(chartId);
            if (analysisControl != null)
            {
                chartIdIndex++;
                // The container number in the file name is 1-based.
                WriteAnalysisControlFile(analysisControl, chartIdIndex, transformNumber, containerIndex + 1);
            }

            return chartId;
        }

        /// <summary>
        /// Writes a control file for each transform-data element that yields one. The element's
        /// 1-based position in the list takes the place of the container number in the file name.
        /// </summary>
        private void CreateAnalysisControl(List<ITransformData> transformData, string chartId, ref int chartIdIndex, int transformNumber)
        {
            for (var dataIndex = 0; dataIndex < transformData.Count; dataIndex++)
            {
                var analysisControl = transformData[dataIndex].CreateAnalysisControl(chartId);
                if (analysisControl != null)
                {
                    chartIdIndex++;
                    WriteAnalysisControlFile(analysisControl, chartIdIndex, transformNumber, dataIndex + 1);
                }
            }
        }

        /// <summary>
        /// Adds every input matrix's info to the transform and collects the matrices for this
        /// container by their position in NamesOfMatrices. It stops at the first unknown Id and
        /// returns true in that case, leaving inputMatrices partly filled. matrixContextIndex is
        /// the position of the first input found, or -1 when none was found.
        /// </summary>
        private bool GetTransformInputMatrices(MatrixTransformAnalysisTransformsTransform transformSettings, TransformBase transform, int containerIndex, out List<IMatrix<double>> inputMatrices, out int matrixContextIndex)
        {
            inputMatrices = new List<IMatrix<double>>();
            matrixContextIndex = -1;
            var allInputMatricesExist = true;
            foreach (var inputMatrixType in transformSettings.Matrices.Input)
            {
                var index = Containers.NamesOfMatrices.IndexOf(inputMatrixType.Id);
                transform.AddInputMatrixInfo(MatricesInfo[inputMatrixType.Id]);
                if (index == -1)
                {
                    allInputMatricesExist = false;
                    break;
                }

                if (matrixContextIndex == -1)
                {
                    matrixContextIndex = index;
                }
                
                inputMatrices.Add(Containers[containerIndex][index]);
            }

            if (!allInputMatricesExist)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Inclusion conditions are only evaluated for classes whose single input matrix type
        /// equals their single output type and that have at least one condition; every other
        /// transform is included. Any expression error excludes the transform and is logged. With
        /// no association or And, all results must be true; otherwise one true is enough. For
        /// results [true, false], And excludes and Or includes.
        /// </summary>
        private bool IsTransformIncludedInAnalysis(MatrixTransformAnalysisTransformsTransform s, int zContainerNum, int transformNum)
        {
            var inputMatrixTypeForTransform = TransformRelevance.GetInputMatrixTypeForTransform(s.ClassName);
            var outputMatrixTypeForTransform = TransformRelevance.GetOutputMatrixTypeForTransform(s.ClassName);
            if (inputMatrixTypeForTransform.Count != 1 || outputMatrixTypeForTransform.Count != 1 ||
                inputMatrixTypeForTransform[0] != outputMatrixTypeForTransform[0] || s.Include?.Condition == null ||
                !s.Include.Condition.Any())
            {
                return true;
            }

            // The evaluator is disposed when the method returns, including the early return on an
            // expression error.
            using (var evaluator = GetEvaluator())
            {
                // Expressions see the container number 1-based.
                evaluator.EvaluationContext.ContainerNum = zContainerNum + 1;

                var validationResults = new List<bool>();
                foreach (var condition in s.Include.Condition)
                {
                    var expressionValidationResult = EvaluatorHelper.EvaluateSafe(evaluator, condition.Value, out var result);

                    if (!string.IsNullOrWhiteSpace(expressionValidationResult))
                    {
                        Logger.WriteCalculationAndErrorLog($"Cannot calculate expression '{condition.Value}' in transform #{transformNum}. Error: '{expressionValidationResult}'", AnalysisLoggerLevel.Detailed);
                        return false;
                    }
                    
                    validationResults.Add(Convert.ToBoolean(result));
                }

                return !s.Include.AssociationSpecified || s.Include.Association == MatrixTransformAnalysisTransformsTransformIncludeAssociation.And 
                    ? validationResults.All(x => x) 
                    : validationResults.Any(x => x);
                
            }
        }
        
        /// <summary>
        /// Stands in for an excluded transform so later transforms still find its output. The input
        /// matrix at its MatricesInfo Index is appended again as this container's next matrix, and
        /// the output Id is registered if new. The output's name is changed to the input's name
        /// both in the setting and in MatricesInfo for this container. The setting object is reused
        /// for later plates, so the renamed Output entry is what they see.
        /// </summary>
        private void CopyMatrixForExcludedTransform(int transformNumber, MatrixTransformAnalysisTransformsTransform transformSettings, int containerIndex)
        {
            Logger.WriteCalculationLog($"Transform #{transformNumber} '{transformSettings.ClassName}' excluded from calculation in container #{containerIndex + 1}", AnalysisLoggerLevel.Detailed);

            var inputMatrixId = transformSettings.Matrices.Input.First().Id;
            var outputMatrixId = transformSettings.Matrices.Output.First().Id;

            var inputMatrixInfo = MatricesInfo[inputMatrixId];
            var outputMatrixInfo = MatricesInfo[outputMatrixId];
            if (!Containers.NamesOfMatrices.Contains(outputMatrixId))
            {
                Containers.NamesOfMatrices.Add(outputMatrixId);
            }

            Logger.WriteCalculationLog($"Copy data from input matrix '{inputMatrixInfo.GetContainerMatrixInfo(containerIndex).Name}' instead of excluded calculated matrix '{outputMatrixInfo.GetContainerMatrixInfo(containerIndex).Name}' ", AnalysisLoggerLevel.Detailed);
            Containers[containerIndex].Add(Containers[containerIndex][inputMatrixInfo.Index]);
           
            Logger.WriteCalculationLog($"Changing matrix name from '{MatricesInfo[outputMatrixId].GetContainerMatrixInfo(containerIndex).Name}' to '{MatricesInfo[inputMatrixId].GetContainerMatrixInfo(containerIndex).Name}'.", AnalysisLoggerLevel.Detailed);
            transformSettings.Matrices.Output.First().Name = MatricesInfo[inputMatrixId].GetContainerMatrixInfo(containerIndex).Name;
            MatricesInfo[outputMatrixId].AddOrUpdateContainerInformation(
                containerIndex, 
                MatricesInfo[inputMatrixId].GetContainerMatrixInfo(containerIndex).Name,
                null,
                false,
                false);
        }

        /// <summary>
        /// Builds an evaluator over the current containers and layout, with the transform file and
        /// run details set as its XML context.
        /// </summary>
        private Evaluator GetEvaluator()
        {
            var evaluator = EvaluatorHelper.SetXmlContext(EvaluatorHelper.GetEvaluator(Containers, LayoutDetails), 
                                AnalysisProcessorData.MatrixAnalysisTransformFilePath, 
                                AnalysisProcessorData.RunDetailsFilePath);

            return evaluator;
        }

        /// <summary>
        /// The file name prefix is the report file name up to its first dot, so "Run.report.xml"
        /// gives "Run".
        /// </summary>
        private void WriteAnalysisControlFile(AnalysisControl analysisControl, int chartIdIndex, int transformIndex, int containerIndex)
        {
            var analysisFilePath = Path.GetDirectoryName(OutputReportFilePath);
            var chartFileName = ChartHelpers.GenerateChartFileName(Path.GetFileName(OutputReportFilePath).Split('.')[0], "Chart" + chartIdIndex, transformIndex, containerIndex);
            var chartPath = Path.Combine(analysisFilePath, chartFileName);

            NormeRexObjectSerializer.SerializeToFile(analysisControl, chartPath);
        }

        /// <summary>
        /// Writes the formatted container data as text to "&lt;report name&gt;.txt" beside the
        /// report and keeps the path for the report and file-list properties.
        /// </summary>
        private void GenerateOutputPmc()
        {
            var resultFilePath = Path.GetDirectoryName(OutputReportFilePath);
            var analysisFileName = GetReportFileNameWithoutReportExtension() + PmcExtension;
            var pmcFilename = Path.Combine(resultFilePath, analysisFileName);
        
            using (var file = File.CreateText(pmcFilename))
            {
                var sampleTableData = Containers.Format(AnalysisProcessorData.Measurements);
                file.Write(sampleTableData);
                file.Flush();
            }

            _outputPmcFilePath = pmcFilename;
        }

        /// <summary>
        /// The report file name with the report extension stripped case-insensitively; a name
        /// without that extension is returned whole, so the caller's suffix is just appended.
        /// </summary>
        private string GetReportFileNameWithoutReportExtension()
        {
            var analysisFileName = Path.GetFileName(OutputReportFilePath) ?? string.Empty;
            // "Run.report.xml" gives "Run", and GenerateOutputPmc then writes "Run.txt".
            return analysisFileName.EndsWith(ReportExtension, StringComparison.OrdinalIgnoreCase)
                ? analysisFileName.Substring(0, analysisFileName.Length - ReportExtension.Length) : analysisFileName;
        }

        /// <summary>
        /// Generates table data per container and validates sample tables against the expected
        /// columns before anything is written. A failed validation therefore leaves no report file.
        /// It then serialises the report, with a placeholder when it is empty, and writes one
        /// analysis-control file per AnalysisControlContent item.
        /// </summary>
        private void GenerateReport()
        {
            using (var tableGenerator = new TableGenerator(AnalysisProcessorData,
                       TransformOutputData,
                       _reportContent,
                       _customFlagLabels,
                       _outputPmcFilePath))
            {
                var tableData = new List<ITableData>();
                for (int containerIndex = 0; containerIndex < Containers.Count; containerIndex++)
                {
                    var outputReportElements = tableGenerator.Generate(Containers, containerIndex);
                    tableData.AddRange(outputReportElements);
                }

                var sampleTableReports = tableData.Where(x => x is SampleTableData).ToList();
                if (sampleTableReports.Any())
                {
                    ValidateSampleTableReport(SampleTableColumns, sampleTableReports);
                }
                
                NormeRexObjectSerializer.SerializeToFile(CheckReportIsEmpty(ReportConverter.ToReport(tableData)), OutputReportFilePath);

                var analysisControlContents = tableData.Where(td => td is AnalysisControlContent);
                foreach (AnalysisControlContent analysisControlContent in analysisControlContents)
                {
                    var analysisFilePath = Path.GetDirectoryName(OutputReportFilePath);
                    // These files use "Content" plus the item Id, with -1 for transform and
                    // container, which keeps their names apart from the per-transform Chart files.
                    var chartFileName = ChartHelpers.GenerateChartFileName(Path.GetFileName(OutputReportFilePath).Split('.')[0], $"Content{analysisControlContent.Id}", -1, -1);
                    var chartPath = Path.Combine(analysisFilePath, chartFileName);
                    NormeRexObjectSerializer.SerializeToFile(((AnalysisControlContent)analysisControlContent).AnalysisControl, chartPath);
                }
            }
        }

        /// <summary>
        /// For each expected-column key, checks the filter column and then the order column of the
        /// first report whose Id contains the key. A configured index past the expected columns is
        /// passed to the out-of-range report. A column the matching reports lack raises
        /// InvalidTransformConfigurationException. On success the matching reports receive the
        /// chosen column's full header text.
        /// </summary>
        private void ValidateSampleTableReport(Dictionary<string, IEnumerable<SampleTableColumn>> expectedSampleTablesColumns, List<ITableData> sampleTableReports)
        {
            var actualReportColumnNameCollection = BuildSampleTableReportsHeaders(sampleTableReports);
            foreach (var expectedSampleTableColumns in expectedSampleTablesColumns)
            {
                var expectedColumns = expectedSampleTableColumns.Value.ToList();
                var operationValidationData = new ColumnOperationValidationData(
                    actualReportColumnNameCollection.Where(x => x.Key.Contains(expectedSampleTableColumns.Key))
                        .ToDictionary(x => x.Key, x => x.Value),
                    sampleTableReports.Where(x => x.Id.Contains(expectedSampleTableColumns.Key))
                        .Select(x => x as SampleTableData)
                        .ToArray());

                if (sampleTableReports.First(x => x.Id.Contains(expectedSampleTableColumns.Key)) is SampleTableData actual1Report && actual1Report.FilterRowsByColumnIndex.HasValue)
                {
                    if (actual1Report.FilterRowsByColumnIndex.Value >= expectedColumns.Count)
                    {
                        ReportConverter.ThrowSampleTableOperationColumnIndexOutOfRangeException(
                            expectedSampleTableColumns.Key, "Filter");
                    }

                    operationValidationData.ExpectedColumn =
                        expectedColumns[actual1Report.FilterRowsByColumnIndex.Value];
                    operationValidationData.IsFilterOperation = true;
                    var validationData = CheckPresenceOfColumn(operationValidationData);
                    validationData.FailedOperationName = "Filter";
                    if (!validationData.IsSuccess)
                    {
                        ThrowInvalidTransformConfigurationException(validationData.FailedOperationName,
                            validationData.ExpectedColumn.DisplayName,
                            validationData.ExpectedColumn.TransformClassName.ToString(),
                            expectedSampleTableColumns.Key);
                    }
                }

                if (sampleTableReports.First(x => x.Id.Contains(expectedSampleTableColumns.Key)) is SampleTableData actual2Report && actual2Report.OrderByColumnIndex.HasValue)
                {
                    if (actual2Report.OrderByColumnIndex.Value >= expectedColumns.Count)
                    {
                        ReportConverter.ThrowSampleTableOperationColumnIndexOutOfRangeException(
                            expectedSampleTableColumns.Key, "Order");
                    }

                    operationValidationData.ExpectedColumn = expectedColumns[actual2Report.OrderByColumnIndex.Value];
                    operationValidationData.IsFilterOperation = false;
                    var validationData = CheckPresenceOfColumn(operationValidationData);
                    validationData.FailedOperationName = "Order";
                    if (!validationData.IsSuccess)
                    {
                        ThrowInvalidTransformConfigurationException(validationData.FailedOperationName,
                                validationData.ExpectedColumn.DisplayName,
                                validationData.ExpectedColumn.TransformClassName.ToString(),
                        expectedSampleTableColumns.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the exception with the 1-based position of the first configured transform whose
        /// class name matches. If that transform is third in the list, the message says "3." and
        /// TransformNumber is 3.
        /// </summary>
        private void ThrowInvalidTransformConfigurationException(string exceptionOperationName,
            string exceptionMatrixName,
            string exceptionTransformName,
            string expectedSampleTableColumns)
        {
            var transformNumber = AnalysisProcessorData.MatrixTransformAnalysis.Transforms.Transform.ToList().IndexOf(
                AnalysisProcessorData.MatrixTransformAnalysis.Transforms.Transform.First(x =>
                    x.ClassName.ToString() == exceptionTransformName)) + 1;
            
            throw new InvalidTransformConfigurationException($"The Sample Data Processing {exceptionOperationName}" +
                                                                $" operation cannot be performed because the {exceptionMatrixName}" +
                                                                $" matrix (as output by {transformNumber}. {exceptionTransformName})" +
                                                                $" has been excluded from the analysis. Please review Sample Data Processing settings for Sample Table {expectedSampleTableColumns} and try again.")
            { 
                TransformName = exceptionTransformName, 
                TransformNumber = transformNumber 
            };
        }

        /// <summary>
        /// Rebuilds each sample table's header order as shown: "Sample", then "Positions" if a
        /// positions column name is set, then "Number" if enabled, then the column headers and the
        /// transform content titles. Two reports with the same Id would make the dictionary Add
        /// throw.
        /// </summary>
        private Dictionary<string, List<string>> BuildSampleTableReportsHeaders(List<ITableData> sampleTableReports)
        {
            var actualReportsColumns = new Dictionary<string, List<string>>();

            foreach (var result in sampleTableReports)
            {
                var report = result as SampleTableData;
                var columns = new List<string> { "Sample" };
                if (!string.IsNullOrEmpty(report!.PositionsColumnName))
                {
                    columns.Add("Positions");
                }

                if (report.IncludeSampleNumberColumn)
                {
                    columns.Add("Number");
                }

                columns.AddRange(report.ColumnHeaders.Select(x => x.HeaderName));
                columns.AddRange(report.TransformReportContents.Select(x => x.Title));
                actualReportsColumns.Add(report.Id, columns);
            }

            return actualReportsColumns;
        }

        /// <summary>
        /// For each report's headers, compares the text before the first newline with the expected
        /// display name; "Mean" plus a newline plus "units" matches "Mean". The first match stores
        /// the full header as the selected column. One report without a match stops the loop and
        /// returns IsSuccess false, leaving earlier reports already updated.
        /// </summary>
        private ColumnOperationValidationData CheckPresenceOfColumn(ColumnOperationValidationData operationValidationData)
        {
            for (var reportIndex = 0; reportIndex < operationValidationData.ActualReportsColumns.Count; reportIndex++)
            {
                var actualCollumns = operationValidationData.ActualReportsColumns.Values.ElementAt(reportIndex);
                var isFound = false;
                foreach (var column in actualCollumns)
                {
                    var title = column.Contains(Environment.NewLine)
                        ? column.Substring(0, column.IndexOf(Environment.NewLine))
                        : column;
                    if (title.Equals(operationValidationData.ExpectedColumn.DisplayName))
                    {
                        isFound = true;
                        if (operationValidationData.IsFilterOperation)
                        {
                            operationValidationData.ActualReports[reportIndex].SelectedFilterColumnName = column;
                        }
                        else
                        {
                            operationValidationData.ActualReports[reportIndex].SelectedOrderColumnName = column;
                        }

                        break;
                    }
                }

                if (!isFound)
                {
                    operationValidationData.IsSuccess = false;
                    return operationValidationData;
                }
            }

            operationValidationData.IsSuccess = true;
            return operationValidationData;
        }

        /// <summary>
        /// Passed to TransformDataManager and each transform so they can turn their report content
        /// into a Report. It uses a short-lived TableGenerator that has no accumulated content.
        /// </summary>
        private Report ReportContentConverter(IEnumerable<IReportContent> reportContent)
        {
            using (var tableGenerator = new TableGenerator(AnalysisProcessorData, TransformOutputData))
            {
                var outputReportElements = new List<ITableData>();
                outputReportElements.AddRange(tableGenerator.TransformContentGenerator(reportContent));
                return outputReportElements.ToReport(); 
            }
        }

        /// <summary>
        /// A report with null or no items gets one italic placeholder text item, so the serialised
        /// report is never empty.
        /// </summary>
        private static Report CheckReportIsEmpty(Report report)
        {
            if (report.Items == null || report.Items.Length == 0)
            {
                report.Items = new[]
                {
                    new ReportText
                    {
                        Id = "emptyText", Italics = true, ItalicsSpecified = true, Text = new[] { "(The report is empty.)" }
                    }
                };
            }

            return report;
        }

        /// <summary>
        /// The logger comes from the processor data, so these setters change the logger the
        /// transforms use as well.
        /// </summary>
        public void SetErrorLogger(Action<string> errorLogAction)
        {
            Logger.SetErrorLogger(errorLogAction);
        }

        public void SetCalculationLogger(Action<string> calculationLogAction)
        {
            Logger.SetCalculationLogger(calculationLogAction);
        }

        public void SetSaamMessageHandler(Action<PluginSaamMessageInfo> saamMessageHandler)
        {
            Logger.SetSaamHandler(saamMessageHandler);
        }

        internal IAnalysisLogger Logger => AnalysisProcessorData.Logger;
        private TransformOutputData TransformOutputData { get; set; }
        private IProcessorData AnalysisProcessorData { get; }
        private Dictionary<string, IEnumerable<SampleTableColumn>> SampleTableColumns { get; set; }
        public string OutputPmcFilePath => _outputPmcFilePath;
        public string OutputReportFilePath => _outputReportFilePath;

        /// <summary>
        /// Lists the .png and .emf files in the report folder whose names start with the PMC file
        /// name up to its first dot. "Run.txt" gives the prefix "Run". The list is empty before the
        /// PMC has been written.
        /// </summary>
        public List<string> ReportImagesPath
        {
            get
            {
                var outputDirectoryPath = Path.GetDirectoryName(OutputReportFilePath);
                var filePrefix = Path.GetFileName(_outputPmcFilePath)?.Split('.')[0];

                return outputDirectoryPath == null
                    ? new List<string>()
                    : Directory.GetFiles(outputDirectoryPath)
                        .Where(x => filePrefix != null && Path.GetFileName(x).StartsWith(filePrefix))
                        .Where(x => x.EndsWith(".png") || x.EndsWith(".emf"))
                        .ToList(); 
            }
        }

        /// <summary>
        /// Lists files in the report folder that end with the analysis-control extension and start
        /// with the PMC prefix, read from disk at each call.
        /// </summary>
        public List<string> AnalysisControlFiles
        {
            get
            {
                string outputDirectoryPath = Path.GetDirectoryName(OutputReportFilePath);
                string filePrefix = Path.GetFileName(_outputPmcFilePath)?.Split('.')[0];

                return outputDirectoryPath == null
                    ? new List<string>()
                    : Directory.GetFiles(outputDirectoryPath)
                        .Where(x => filePrefix != null && 
                                    Path.GetFileName(x).EndsWith(AnalysisControlFileExtension) &&
                                    Path.GetFileName(x).StartsWith(filePrefix))
                        .ToList(); 
            }
        }

        /// <summary>
        /// These properties read the processor data on each access, so they reflect whatever Init
        /// and the transforms have written there.
        /// </summary>
        internal Containers<double> Containers => AnalysisProcessorData.Containers;

        internal Layout LayoutDetails => AnalysisProcessorData.LayoutDetails;

        internal MatrixTransformAnalysis MatrixTransformAnalysis => AnalysisProcessorData.MatrixTransformAnalysis;

        internal  Dictionary<string, MatrixInfo> MatricesInfo => AnalysisProcessorData.MatricesInfo;
    }
}
