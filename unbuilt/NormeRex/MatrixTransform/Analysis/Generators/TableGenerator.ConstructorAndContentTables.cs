/*
 * Turns processor data and report settings into report table data: matrix tables with one value
 * per layout position for each selected matrix, matrix view images saved as PNG and EMF, metadata
 * tables, notes, sample content tables and simple curve fit tables. The constructor caches the
 * layout, configuration, metadata, notes and logger from the processor data, and derives the
 * output folder and file prefix from the report path. The matrix view code names its image files
 * from that folder and prefix. Most generators return null when their report item is switched off
 * or has nothing to show. Cell values are built as Cell.Rep objects that carry the text, a flag, a
 * style and an optional stock image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.CurveFits;
using NormeRex.CurveFits.DoseResponses;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Persistence.RCI;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.AnalysisGroups;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using SampleContent = NormeRex.MatrixTransform.Analysis.ReportContents.SampleContent;
using SimpleCurveFitTable = NormeRex.MatrixTransform.Analysis.ReportContents.SimpleCurveFitTable;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator : IDisposable
    {
        /// <summary>
        /// Compared by exact string equality with the table's formatting type settings in
        /// FormatValue; RestoreSettings writes the significant figures string as the default type.
        /// </summary>
        private readonly string DecimalPlacesString = "DecimalPlaces";
        private readonly string SignificantFiguresString = "SignificantFigures";

        /// <summary>
        /// Keyed by the integer value of each of the three RuleLabelSymbol members, and maps each
        /// to the stock image of the same shape.
        /// </summary>
        private readonly Dictionary<int, StockImageType> _sampleLabelsImages = new Dictionary<int, StockImageType>
        {
            {(int) RuleLabelSymbol.Star, StockImageType.Star},
            {(int) RuleLabelSymbol.Circle, StockImageType.Circle},
            {(int) RuleLabelSymbol.Square, StockImageType.Square}
        };

        /// <summary>
        /// Kept so that members can read the processor data directly, as GetValuesFromFieldMatrix
        /// does with FieldData.
        /// </summary>
        public IProcessorData Data { get; }

        #region Constructors

        /// <summary>
        /// Only the processor data and the transform output are required. Report contents, custom
        /// flag labels and the output path are optional.
        /// </summary>
        public TableGenerator(
            IProcessorData data,
            TransformOutputData transformOutputData,
            IEnumerable<IReportContent> reportContents = null,
            CustomFlagLabelsInfo customFlagLabels = null,
            string outputReportFilePath = null)
        {
            _layout = data.LayoutDetails;
            _config = data.MatrixTransformAnalysis;
            _metaData = data.MetaData;
            _matricesInfo = data.MatricesInfo;
            _logger = data.Logger;
            _reportContents = reportContents;
            _reportNotes = data.ReportNotes;
            // A missing list of unknown sample names becomes an empty list, and missing flag
            // labels become CustomFlagLabelsInfo.Empty. Later code can then use both without null
            // checks.
            _unknownSampleNames = data.UnknownSampleNames ?? new List<string>();
            _customFlagLabels = customFlagLabels ?? CustomFlagLabelsInfo.Empty;
            _usePlexContainers = data.Measurements.UsePlexContainers;
            _isRack = data.Measurements.IsRack;

            _transformOutputData = transformOutputData;

            // The evaluator provider gets the same processor data and transform output that the
            // generator keeps for itself.
            _evaluatorProvider = new EvaluatorProvider(data, transformOutputData);

            Data = data;

            // The output folder and file prefix are set only here, and only when a path is given.
            // GenerateMatrixView builds its image paths from both values, so it needs a generator
            // that was created with an output report path.
            if (!string.IsNullOrEmpty(outputReportFilePath))
            {
                _outputFolderPath = Path.GetDirectoryName(outputReportFilePath);
                // The folder is created up front when it does not exist, so the image files can
                // later be saved into it. A bare file name gives an empty folder, and nothing is
                // created.
                if (!string.IsNullOrEmpty(_outputFolderPath) && !Directory.Exists(_outputFolderPath))
                {
                    Directory.CreateDirectory(_outputFolderPath);
                }

                // Every occurrence of ".report.xml" is removed from the file name, so
                // "run1.report.xml" gives the prefix "run1".
                _filePrefix = Path.GetFileName(outputReportFilePath).Replace(".report.xml", "");
            }
        }

        #endregion

        #region Matrices Helpers

        /// <summary>
        /// Fills matrixTableData with one row per layout row and one cell per header column. Each
        /// cell holds one rep for every matrix in matrixInfos, in the dictionary's order. Once all
        /// rows are built, the colour scales are chosen from the table's arrangement.
        /// </summary>
        private void PopulateMatrixTableRows(
            Containers<double> pmc,
            int zContainerNum,
            MatrixTransformAnalysisReportMatrixTable mtaTable,
            Dictionary<string, MatrixInfo> matrixInfos,
            MatrixTableData matrixTableData)
        {
            var layoutHeight = _layout.Height;
            var evaluator = CreateEvaluator(
                zContainerNum,
                new List<string>
                {
                    "x" // In Valid Equation column only "x" could be used
                });
            // Rows follow the layout height, but columns follow the table's header count, counted
            // from 1.
            for (var zPositionRow = 0; zPositionRow < layoutHeight; zPositionRow++)
            {
                // Row titles are letters counted from 'A'. Past 26 rows they continue as two
                // letters, such as "AA".
                var rowTitle = PositionHelpers.GetRowStringRepresentation(zPositionRow + 1);
                var row = new MatrixTableRow {Title = rowTitle};

                for (var zPositionColumn = 1;
                     zPositionColumn <= matrixTableData.Header.Count;
                     zPositionColumn++)
                {
                    var cell = new NormeRex.Data.Report.Cell();
                    foreach (var matrixInfo in matrixInfos)
                    {
                        // The position index is row-major over the layout width. With a width of
                        // 12, row index 1 and column 3 give 1 * 12 + 3 - 1 = 14.
                        var zPos = zPositionRow * _layout.Width + zPositionColumn - 1;
                        // The evaluator's matrix number is 1-based, while MatrixInfo.Index is
                        // 0-based.
                        evaluator.EvaluationContext.MatrixNum = matrixInfo.Value.Index + 1;
                        // Field matrices hold text and are read from Data.FieldData. All other
                        // matrix types are read from the numeric containers and formatted through
                        // the evaluator.
                        var rep = matrixInfo.Value.Type == assayMatrixType.Field
                            ? GetValuesFromFieldMatrix(zContainerNum, zPos, matrixInfo)
                            : GetValuesFromMatrix(pmc, zContainerNum, zPos, matrixInfo, evaluator);

                        // A null rep adds nothing to the cell, so the cell can end up with fewer
                        // reps than there are matrices.
                        if (rep != null)
                        {
                            cell.Reps.Add(rep);
                        }
                    }
                    row.Cells.Add(cell);
                }

                matrixTableData.Rows.Add(row);
            }

            ProcessRepsColourScales(mtaTable, matrixInfos, matrixTableData);
        }

        /// <summary>
        /// A table with the Whole arrangement uses only the colour scales of the first matrix in
        /// the dictionary. Any other arrangement stores each matrix's scales under its position in
        /// the dictionary's enumeration, starting at 0.
        /// </summary>
        private void ProcessRepsColourScales(MatrixTransformAnalysisReportMatrixTable mtaTable,
            Dictionary<string, MatrixInfo> matrixInfos, MatrixTableData matrixTableData)
        {
            if (mtaTable.Arrangement == MatrixTransformAnalysisReportMatrixTableArrangement.Whole)
            {
                matrixTableData.WholeTableColourScales = matrixInfos.First().Value.MatrixSetting.ReportContents.ColourScales;
            }
            else
            {
                matrixTableData.CombinedColorScales = new Dictionary<int, MatrixTransformColourScales>();
                for (var i = 0; i < matrixInfos.Count; i++)
                {
                    matrixTableData.CombinedColorScales.Add(i,
                        matrixInfos.ElementAt(i).Value.MatrixSetting.ReportContents.ColourScales);
                }
            }
        }

        /// <summary>
        /// The position's text is shown only when the position is within the field matrix, has
        /// points and is not flagged. In every other case the value stays empty. Report label rules
        /// can then replace that text with labels, colours and a symbol.
        /// </summary>
        private Cell.Rep GetValuesFromFieldMatrix(int zContainerNum, int zPosNum,
            KeyValuePair<string, MatrixInfo> matrixInfo)
        {
            var rep = string.Empty;
            // If the stored matrix is not a Matrix1D<string>, the cast gives null, and the final
            // return yields an empty, unstyled rep with no image.
            var fieldMatrix = Data.FieldData[zContainerNum][matrixInfo.Value.Index] as Matrix1D<string>;
            if (fieldMatrix != null)
            {
                rep = fieldMatrix.Count > zPosNum && fieldMatrix[zPosNum].HasPoints && !fieldMatrix[zPosNum].IsFlagged
                    ? fieldMatrix[zPosNum][0].Value
                    : rep;
                var replicateStyle = new ReplicateStyle();

                StockImageType? imageType = null;
                if (matrixInfo.Value.MatrixSetting.SampleReportLabel != null)
                {
                    var position = _layout.GetLayoutPosition(zContainerNum, zPosNum);
                    var val = "";
                    var conditionMatch = false;

                    // A rule matches when the position's sample type is among the rule's resolved
                    // types and the rule's condition equals the position's raw text exactly. An
                    // empty condition therefore matches positions whose value is empty.
                    foreach (var rule in from rule in matrixInfo.Value.MatrixSetting.SampleReportLabel
                        let sampleTypes = rule.Types.ResolveSampleTypes(_layout, false, false)
                        where sampleTypes.Contains(position.TypeId) && rule.Condition == rep
                        select rule)
                    {
                        conditionMatch = true;
                        // Labels are always evaluated against the raw text, because rep is
                        // replaced only after the loop.
                        var ruleResult = EvaluateLabelVariables(rule.Label, rep);
                        // The symbol is looked up only until one is found, so an earlier matching
                        // rule's symbol takes precedence over later ones.
                        if (imageType == null)
                        {
                            imageType = GetRuleLabelSymbol(rule);
                        }
                        // The non-blank labels of all matching rules are joined with
                        // LabelsComaSeparator. Two matching rules labelled "Low" and "Check" give
                        // "Low" + separator + "Check".
                        if (!string.IsNullOrWhiteSpace(ruleResult))
                        {
                            val = string.IsNullOrWhiteSpace(val)
                                ? ruleResult
                                : string.Join(LabelsComaSeparator, val, ruleResult);
                        }

                        // Each matching rule's foreground and background colours are passed to the
                        // style in rule order.
                        replicateStyle.UpdateColorsIfEmpty(rule.ForeColour, rule.BackColour);
                    }

                    // Once any rule matches, the cell shows the joined labels instead of the
                    // value. If every matching label is blank, this leaves the cell empty.
                    if (conditionMatch)
                    {
                        rep = val;
                    }
                }

                return new Cell.Rep
                {
                    Value = rep,
                    IsFlagged = false,
                    Style = replicateStyle,
                    StockImage = imageType
                };
            }

            return new Cell.Rep
            {
                Value = rep,
                IsFlagged = false,
                Style = new ReplicateStyle()
            };
        }

        /// <summary>
        /// Positions beyond the matrix's NumPositions give an empty rep. Endpoint matrices are
        /// formatted through the evaluator. Other one-dimensional matrices are formatted as kinetic
        /// rows, and two-dimensional matrices through the kinetic formatter. Each of these
        /// formatters gets a single-position list, and the first rep of the result is returned. Any
        /// other matrix shape throws.
        /// </summary>
        private Cell.Rep GetValuesFromMatrix(Containers<double> pmc, int zContainerNum, int zPosNum,
                                             KeyValuePair<string, MatrixInfo> matrixInfo, Evaluator evaluator)
        {
            var matrixInfoTmp = matrixInfo.Value;
            var matrix = pmc[zContainerNum][matrixInfoTmp.Index];
            var matrixSetting = matrixInfoTmp.MatrixSetting;

            if (zPosNum >= matrix.NumPositions)
            {
                return CreateEmptyRep();
            }

            if (matrixInfoTmp.Type == assayMatrixType.Endpoint)
            {
                var p = (Matrix1D<double>) matrix;
                string rep;
                // The formatted string returned through the out parameter is not used here; only
                // the returned rep goes into the cell.
                return FormatEndpointPosition(zContainerNum, matrixInfo, p[zPosNum], zPosNum, 
                                              evaluator, out rep);
            }

            if (matrix is Matrix1D<double>)
            {
                var kineticContentRow = FormatEndpointPositionsAsKinetic((Matrix1D<double>) matrix, 
                                                                         matrixSetting, 
                                                                         new List<int> {zPosNum}, 
                                                                         MatrixTransformAnalysisReportSampleTableXYData.None);
                return kineticContentRow.Reps[0];
            }

            if (matrix is Matrix2D<double>)
            {
                var kineticContentRow = FormatKineticPositions((Matrix2D<double>)matrix, 
                                                                matrixSetting, 
                                                                new List<int> {zPosNum}, 
                                                                MatrixTransformAnalysisReportSampleTableXYData.None);
                return kineticContentRow.Reps[0];
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gives an unflagged rep with empty text and a default style, used for positions that fall
        /// outside a matrix.
        /// </summary>
        private Cell.Rep CreateEmptyRep()
        {
            return new Cell.Rep
            {
                Value = "",
                IsFlagged = false,
                Style = new ReplicateStyle()
            };
        }

        private Dictionary<string, MatrixInfo> GetMatrixForCurrentMatrixTable(
            MatrixTransformAnalysisReportMatrixTable mtaTable, int zContainerNum)
        {
            // The flag passed on is true unless the table explicitly sets IncludeThumbPlots to
            // false. Field data is selected only when FieldData is both specified and set to
            // FieldData.
            var includeFailedSamples = mtaTable.IncludeThumbPlotsSpecified && !mtaTable.IncludeThumbPlots;
            var isFieldData = mtaTable.FieldDataSpecified && mtaTable.FieldData == MatrixTransformAnalysisReportMatrixTableFieldData.FieldData;
            return GetMatricesForTable(mtaTable.Id, !includeFailedSamples, false, isFieldData, zContainerNum);
        }

        /// <summary>
        /// Draws one matrix of one container as an image, saves it as PNG and EMF, and returns
        /// layout data that names both files. It returns null when the view's matrix id is not
        /// among the known matrices.
        /// </summary>
        private ITableData GenerateMatrixView(Containers<double> pmc, int zContainerNum,
            MatrixTransformAnalysisReportMatrixView mtaMatrixView)
        {
            if (!_matricesInfo.ContainsKey(mtaMatrixView.MatrixId))
            {
                return null;
            }
            var levelInByPlate = _layout.GetContainerIndexByPlateIndex(zContainerNum);

            var matrixInfo = _matricesInfo[mtaMatrixView.MatrixId];
            var zMatrix = matrixInfo.Index;
            var numericalFormatting = matrixInfo.MatrixSetting.NumericalFormatting;

            // File names take the form prefix.viewId-container-img, so prefix "run1", view "MV1"
            // and container 0 give "run1.MV1-0-img.png" next to the report.
            var pngName = Path.Combine(_outputFolderPath,
                $"{_filePrefix}.{mtaMatrixView.Id}-{zContainerNum}-img.png");
            var emfName = Path.Combine(_outputFolderPath,
                $"{_filePrefix}.{mtaMatrixView.Id}-{zContainerNum}-img.emf");

            // The image size is Medium unless the view sets a size.
            var size = LayoutSize.Medium;
            if (mtaMatrixView.SizeSpecified)
            {
                size = mtaMatrixView.Size;
            }

            switch (matrixInfo.Type)
            {
                case assayMatrixType.Endpoint:
                    // Endpoint matrices use the endpoint renderer when the view asks for a colour
                    // legend, and a heatmap in every other case. Both renderers get the matrix's
                    // numerical formatting.
                    var lr = mtaMatrixView.Colouring == MatrixTransformAnalysisReportMatrixViewColouring.ColorLegend
                        ? new EndpointMatrixRenderer(pmc, _layout, levelInByPlate, zContainerNum, zMatrix, numericalFormatting)
                        : (LayoutRenderer) new HeatmapRenderer(pmc, _layout, levelInByPlate, zContainerNum, zMatrix,
                            numericalFormatting);
                    lr.LayoutBorderThickness = 1;
                    lr.TransparentBackground = false;
                    lr.ShouldDrawLegend = true;
                    lr.ShouldTrimImage = true;
                    lr.UsePositionHeaders = true;
                    lr.PositionType = PositionType.Text;
                    SetLayoutSize(lr, size);
                    lr.SaveAsPng(pngName);
                    lr.SaveAsEmf(emfName);
                    break;
                // All three kinetic-style types share one renderer. Its positions are labelled in
                // abbreviated form rather than as text.
                case assayMatrixType.Kinetic:
                case assayMatrixType.KineticProfile:
                case assayMatrixType.FRET:
                    var kr = new KineticMatrixRenderer(pmc, _layout, levelInByPlate, zContainerNum, zMatrix)
                             {
                                 LayoutBorderThickness = 1,
                                 TransparentBackground = false,
                                 ShouldDrawLegend = true,
                                 ShouldTrimImage = true,
                                 UsePositionHeaders = true,
                                 PositionType = PositionType.Abbreviated
                             };
                    SetLayoutSize(kr, size);
                    kr.SaveAsPng(pngName);
                    kr.SaveAsEmf(emfName);
                    break;
                // Restriction zone matrices cannot be shown as a matrix view, and this throws with
                // the type in the message.
                case assayMatrixType.RestrictionZones:
                    throw new NotImplementedException(
                        string.Format("MatrixView report element does not support '{0}' type.",
                            matrixInfo.Type));
            }

            // Only the file names, not the full paths, go into the layout data, so the files are
            // found relative to the report. Sheet name and title have the container's macros
            // applied.
            var htmlTable = new LayoutData
            {
                Id = AddPlateNumToId(mtaMatrixView.Id, pmc, zContainerNum),
                SheetName = mtaMatrixView.SheetName.ApplyMacros(zContainerNum),
                SourceBitmap = Path.GetFileName(pngName),
                SourceVector = Path.GetFileName(emfName),
                Title = mtaMatrixView.Title.ApplyMacros(zContainerNum)
            };
            return htmlTable;
        }

        #endregion

        #region MeasurementMetaData Helpers

        /// <summary>
        /// Returns null when the item is switched off or there is no metadata. Otherwise it gives a
        /// headerless table with one row per metadata entry, showing its long name as the
        /// description and its value as the result.
        /// </summary>
        private ITableData GenerateMeasurementMetaDataTabel(MatrixTransformAnalysisReportMeasurementMetaData item,
            Containers<double> pmc, int zContainerNum)
        {
            if (!item.Include || _metaData == null || _metaData.Length == 0)
            {
                return null;
            }

            var evalaluationsTableData = new EvaluationTableData
            {
                Id = AddPlateNumToId(item.Id, pmc, zContainerNum),
                SheetName = item.SheetName.ApplyMacros(zContainerNum),
                IncludeHeader = false,
                IncludeDescription = true,
                IncludeExpression = false,
                Title = item.Title.ApplyMacros(zContainerNum)
            };

            foreach (var metaData in _metaData)
            {
                evalaluationsTableData.Rows.Add(new EvaluationTableData.Row
                {
                    Description = metaData.LongName,
                    Result = metaData.Value
                });
            }

            return evalaluationsTableData;
        }

        #endregion

        #region Note Helpers

        /// <summary>
        /// Returns null when notes are switched off. Excluding empty notes is the default unless
        /// the item sets ExcludeIfEmpty, and an empty title falls back to "Notes" before macros are
        /// applied.
        /// </summary>
        private ITableData GenerateNote(MatrixTransformAnalysisReportNotes item, Containers<double> pmc,
            int zContainerNum)
        {
            if (!item.Include)
            {
                return null;
            }
            var id = AddPlateNumToId(item.Id, pmc, zContainerNum);
            var sheetName = item.SheetName.ApplyMacros(zContainerNum);
            var notes = new NoteData
            {
                Id = id,
                SheetName = sheetName,
                ExcludeIfEmpty = !item.ExcludeIfEmptySpecified || item.ExcludeIfEmpty,
                Text = _reportNotes,
                Title = (!string.IsNullOrEmpty(item.Title) ? item.Title : "Notes").ApplyMacros(zContainerNum)
            };

            return notes;
        }

        /// <summary>
        /// Builds a sample table with one row per content row. Each row has as many cells as there
        /// are included headers, and each value is placed in the cell of its own column after the
        /// columns of excluded headers are skipped.
        /// </summary>
        private ITableData GenerateSampleContent(string transformContentId, MatrixTransformAnalysisReportTransformContentContent contentItem,
            SampleContent sampleContentTable, int zContainerNum)
        {
            if (contentItem == null || !contentItem.Include || sampleContentTable?.Rows?.Count == 0)
            {
                return null;
            }

            // Only settings whose value parses as the boolean false hide a column, namely the
            // header whose Id equals the setting's property. Values of "true" and values that do
            // not parse leave the headers unchanged.
            if (contentItem.Setting != null)
            {
                foreach (var configContentSetting in contentItem.Setting)
                {
                    bool configIncludeVal;
                    if (bool.TryParse(configContentSetting.Value, out configIncludeVal))
                    {
                        if (configIncludeVal == false)
                        {
                            foreach (var columnHeader in sampleContentTable.Headers)
                            {
                                if (columnHeader.Id == configContentSetting.Property)
                                {
                                    columnHeader.Included = false;
                                }
                            }
                        }
                    }
                }
            }
            // FR4032: Output report proper columns count
            var columnHeadersCount = sampleContentTable.Headers.Count(x => x.Included);
            // END FR4032

            var sampleContentData = new SampleTableData
            {
                Id = transformContentId+sampleContentTable.ID,
                SampleColumnName = "Sample",
                PositionsColumnName = null,
                ColumnHeaders = sampleContentTable.Headers.Where(x => x.Included)
                    .Select(x => new SampleTableData.Header {HeaderName = x.Name}).ToList(),
                RepOrientation = "Vertical",
                Rows = new List<SampleTableData.Row>()
            };

            // Rows line up with SampleGroups by index, which gives each row its colour and sample
            // name.
            for (var i = 0; i < sampleContentTable.Rows.Count; i++)
            {
                var sampleContentRow = new SampleTableData.Row
                {
                    Color = _layout.GetSampleColor(sampleContentTable.SampleGroups[i]),
                    SampleName = GetSampleName(sampleContentTable.SampleGroups[i], zContainerNum),
                    // FR4032: Output report proper columns count
                    Cells = Enumerable.Range(1, columnHeadersCount).Select(_ => new Cell()).ToList(),
                    // END FR4032
                    BackgroundColor = sampleContentTable.Rows[i].Background,
                };
                var headersDropped = 0;
                // A column is skipped when its header is excluded or when no header has its
                // HeaderId, and each skip moves later columns one cell to the left. With columns
                // A, B (excluded) and C, column C at j = 2 goes to cell 1.
                for (var j = 0; j < sampleContentTable.Rows[i].Columns.Count; j++)
                {
                    if (sampleContentTable.Headers.FirstOrDefault(x => x.Id == sampleContentTable.Rows[i].Columns[j].HeaderId)?.Included != true)
                    {
                        headersDropped++;
                        continue;
                    }
                    string value = string.Empty;
                    if (!sampleContentTable.Rows[i].Columns[j].IsDouble)
                    {
                        value = sampleContentTable.Rows[i].Columns[j].StringValue;
                    }
                    else
                    {
                        value = Format(null, sampleContentTable.Rows[i].Columns[j].DoubleValue, null);
                    }

                    // FR4032: Output report proper columns count
                    var isFlagged = string.IsNullOrEmpty(value) || sampleContentTable.Rows[i].Columns[j].IsFlagged;
                    // END FR4032

                    if (isFlagged && string.IsNullOrEmpty(value))
                    {
                        value = FlaggedValue;
                    }

                    ReplicateStyle style = null;
                    // Error values are wrapped in braces and styled red, which replaces the
                    // column's own foreground and background colours.
                    if (sampleContentTable.Rows[i].Columns[j].IsError)
                    {
                        value = "{"+value+"}";
                        style = new ReplicateStyle("Red");
                    }
                    else
                    {
                        style = new ReplicateStyle(sampleContentTable.Rows[i].Columns[j].Foreground, 
                                                   sampleContentTable.Rows[i].Columns[j].Background);
                    }
                    
                    var rep = new Cell.Rep(value, isFlagged)
                    {
                        Style = style
                    };
                    rep.StockImage = sampleContentTable.Rows[i].Columns[j].StockImage;
                    // FR4032: Output report proper columns count
                    sampleContentRow.Cells[j - headersDropped].Reps.Add(rep);
                    // END FR4032
                }
                sampleContentData.Rows.Add(sampleContentRow);
            }
            return sampleContentData;
        }

        /// <summary>
        /// Applies the stored settings first, then builds one row per entry of the first doubles
        /// column. Each row's cells follow FormatParametersOrder. At least one doubles column must
        /// exist, since First throws on an empty dictionary.
        /// </summary>
        private ITableData GenerateSimpleCurveFitTable(string transformContentId, MatrixTransformAnalysisReportTransformContentContent contentItem,
            SimpleCurveFitTable simpleTable)
        {
            simpleTable = RestoreSettings(contentItem, simpleTable);
            var rows = new List<SampleTableData.Row>();
            var columnsCount = simpleTable.FormatParametersOrder.Count;
            var rowsCount = simpleTable.DoublesColumns.First().Value.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                var repStrings = new List<string>();
                foreach (var item in simpleTable.FormatParametersOrder)
                {
                    // A name found in the string columns is used before the doubles columns. A
                    // name found in neither is skipped, so that row gets one cell fewer.
                    if (simpleTable.StringColumns.ContainsKey(item))
                    {
                        repStrings.Add(simpleTable.StringColumns[item][i]);
                    }
                    else if (simpleTable.DoublesColumns.ContainsKey(item))
                    {
                        repStrings.Add(FormatValue(simpleTable.DoublesColumns[item][i], item, simpleTable));
                    }
                }

                rows.Add(new SampleTableData.Row
                {
                    Cells = new List<NormeRex.Data.Report.Cell>(repStrings.Select(x => new NormeRex.Data.Report.Cell(x, false)))
                });
            }

            // When FirstRowIsBold is set, the first row is marked bold. A table with no rows is
            // left as it is.
            if (simpleTable.FirstRowIsBold)
            {
                var firstRow = rows.FirstOrDefault();
                if (firstRow != null)
                {
                    firstRow.IsBold = true;
                }
            }

            var data = new SampleTableData
            {
                Id = transformContentId + simpleTable.ID,
                SampleColumnName = null,
                PositionsColumnName = null,
                ColumnHeaders = simpleTable.Headers.Select(s => new SampleTableData.Header {HeaderName = s}).ToList(),
                AutoFitExcel = true,
                Rows = rows
            };

            if (simpleTable.ElementAlignment != null)
            {
                data.ElementAlignment = simpleTable.ElementAlignment;
            }
            return data;
        }

        /// <summary>
        /// Starts from the default matrix precision and type. The values column and the coefficient
        /// error column can each override the precision, and can switch the type to decimal places
        /// only when their type string is "DecimalPlaces". With ValueFormattingType "DecimalPlaces"
        /// and precision 3, values are shown to 3 decimal places. Any other non-blank type string
        /// keeps the default type but still sets the precision.
        /// </summary>
        private string FormatValue(double value, string valueName, SimpleCurveFitTable simpleTable)
        {
            var myRawdDataNF = new NumericalFormatting
            {
                Precision = FormatHelper.DefaultMatrixNumericalFormatting.Precision,
                PrecisionSpecified = true,
                Type = FormatHelper.DefaultMatrixNumericalFormatting.Type,
                TypeSpecified = true
            };
            if (valueName == simpleTable.SimpleTableValuesName && !string.IsNullOrWhiteSpace(simpleTable.ValueFormattingType))
            {
                if (simpleTable.ValueFormattingType == DecimalPlacesString)
                {
                    myRawdDataNF.Type = NumericalFormattingType.DecimalPlaces;
                }
                myRawdDataNF.Precision = simpleTable.ValueFormattingPrecision;
            }

            // If one name matches both the values column and the error column, the error settings
            // are applied last and win.
            if (valueName == simpleTable.CoefficientErrorValuesName && !string.IsNullOrWhiteSpace(simpleTable.ErrorFormattingType))
            {
                if (simpleTable.ErrorFormattingType == DecimalPlacesString)
                {
                    myRawdDataNF.Type = NumericalFormattingType.DecimalPlaces;
                }
                myRawdDataNF.Precision = simpleTable.ErrorFormattingPrecision;
            }
            return Format(myRawdDataNF, value);
        }

        /// <summary>
        /// Changes the given table and returns that same instance. Included settings are applied by
        /// property name: a value that parses as a byte (0–255) is set as a byte, so "6" becomes 6,
        /// while "300" and "DecimalPlaces" are set as strings.
        /// </summary>
        private SimpleCurveFitTable RestoreSettings(MatrixTransformAnalysisReportTransformContentContent contentSettings, SimpleCurveFitTable simpleTable)
        {
            if (contentSettings != null && contentSettings.Include && contentSettings.Setting != null)
            {
                foreach (var configSetting in contentSettings.Setting)
                {
                    byte byteVal;
                    if (byte.TryParse(configSetting.Value, out byteVal))
                    {
                        simpleTable.SetProperty(configSetting.Property, byteVal);
                    }
                    else
                    {
                        simpleTable.SetProperty(configSetting.Property, configSetting.Value);
                    }
                }
            }
            else
            {
                simpleTable.ErrorFormattingPrecision = 6;
                simpleTable.ErrorFormattingType = SignificantFiguresString;
                simpleTable.ValueFormattingType = SignificantFiguresString;
                simpleTable.ValueFormattingPrecision = 6;
            }
            return simpleTable;
        }
        #endregion
    }
}
