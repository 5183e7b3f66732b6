/*
 * Builds and fits standard curves for the Standard Curve Fit transform. It groups containers by
 * the plate whose calibrators they use and reads standard, zero and point-on-curve sample values
 * from the input matrix. From the fitted curve it derives back-calculated concentrations,
 * accuracy, precision, quantitation limits and sums of squares, and then produces report chart
 * content and analysis-control charts. PrepareCalibrationDataAndCurveFit is the static entry
 * point: it returns one instance per distinct curve plate, plus one pooled cross-plate instance
 * when any container asks for it. Each returned instance has already had SetData store the
 * processor data, settings and transform index. PrepareCurveFit relies on that stored context, and
 * it must run before GetChartContent or CreateAnalysisControl can yield anything, because both
 * depend on IsValid and on the fitted curve. The logger set by SetLogger is static and shared by
 * every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.CurveFits.Data.LogTransform;
using NormeRex.CurveFits.Fits.NonLinear;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.Analysis.Expressions;
using NormeRex.MatrixTransform.Analysis.Transforms.StandardCurveFit;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.MatrixTransform.Core.Extensions;


namespace NormeRex.MatrixTransform.Analysis.TransformData
{
    /// <summary>
    /// One instance holds one fitted curve: the calibrator groups it was built from, any
    /// point-on-curve sample groups plotted against it, the zero-based containers it serves, and
    /// the statistics and chart data derived after fitting.
    /// </summary>
    public class StandardCurveFitData : ITransformData
    {
        /// <summary>
        /// Casual is a curve built from a single plate's calibrators, which other containers may
        /// share. Average is the single pooled curve fed by every container whose layout sets
        /// UseCurveContainer to 0.
        /// </summary>
        public enum CurveFitDataType
        {
            Casual, Average
        }
        /// <summary>
        /// One layout group of one sample type, together with the positions read for it from the
        /// input matrix.
        /// </summary>
        public class SampleGroupInfo
        {
            public int TypeId { get; set; }
            public int Group { get; set; }
            public List<ScfSampleGroupPositionInfo> Data { get; set; }
        }

        /// <summary>
        /// Used for standard groups, for the zero group (whose concentration is fixed at 0) and for
        /// point-on-curve groups. It adds the nominal concentration and the per-group statistics
        /// computed after the fit.
        /// </summary>
        public class ScfSampleGroupInfo : SampleGroupInfo
        {
            public double Concentration { get; set; }

            /// <summary>
            /// This is true both when Data is empty and when every position is flagged. The
            /// averages below check it first because Enumerable.Average throws on an empty
            /// sequence.
            /// </summary>
            public bool EmptyOrFlagged
            {
                get { return this.Data.Count(x => !x.IsFlagged) == 0; }
            }

            /// <summary>
            /// Average of Position for such SampleType and such group
            /// </summary>
            public double Average
            {
                // Only unflagged replicates count. For example, values 1.0, 1.2 (flagged) and 1.4
                // average to (1.0 + 1.4) / 2 = 1.2. A position read without points carries NaN,
                // which makes the whole average NaN.
                get { return this.EmptyOrFlagged ? double.NaN : this.Data.Where(x => !x.IsFlagged).Select(x => x.Value).Average(); }
            }

            /// <summary>
            /// Calculated concentration from AverageY
            /// </summary>
            public double CalcOfAverage { get; set; }

            /// <summary>
            /// Average of calculated concentrations from AverageY of such SampleType and such group  
            /// </summary>
            public double AverageOfCalc
            {
                // Averages the per-replicate back-calculated concentrations set by
                // CalculateConcentrationForStandards. Before that runs, CalcXValue still holds its
                // default of 0.
                get { return this.EmptyOrFlagged ? double.NaN : this.Data.Where(x => !x.IsFlagged).Select(x => x.CalcXValue).Average(); }
            }

            /// <summary>
            /// Used Y-axis values for calculation of concentration values
            /// </summary>
            public double AverageY { get; set; }

            /// <summary>
            /// CalculateLOQ compares this against 100 ± LimitAccuracy, so it is treated as a
            /// percentage where 100 means the back-calculated value matches the nominal
            /// concentration.
            /// </summary>
            public double PercentageAccuracy { get; private set; }
            /// <summary>
            /// Holds the %CV of either the back-calculated concentrations or the raw signals,
            /// depending on the source chosen. It is 0 whenever fewer than two values are
            /// available.
            /// </summary>
            public double LimitPrecisionPcv { get; private set; }
            /// <summary>
            /// Set only by CalculateLOQ, and only when the curve has replicates. For singlet curves
            /// it keeps its default of false.
            /// </summary>
            public bool SatisfiesPrecisionAndAccuracyRules { get; set; }

            /// <summary>
            /// The flag picks the value to compare with the nominal concentration. True uses the
            /// concentration back-calculated from the group's average signal. False uses the mean
            /// of the per-replicate back-calculations. PrepareCurveFit passes true when
            /// CalculateFrom is Station.
            /// </summary>
            public void CalcPercentageAccuracy(bool calcFromAverage)
            {
                double calculated = calcFromAverage ? CalcOfAverage : AverageOfCalc;
                PercentageAccuracy = StatisticHelpers.SampleAccuracy(Concentration, calculated);
            }

            /// <summary>
            /// With the Points source the CV is taken over back-calculated concentrations; with any
            /// other source it is taken over the raw unflagged signal values. With Points and
            /// calcFromAverage there is only one value, CalcOfAverage.
            /// </summary>
            public void CalcLimitPercentageCV(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitLimitPrecisionPcvSource usedSource, bool calcFromAverage)
            {
                List<double> pcvs;
                if (usedSource == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitLimitPrecisionPcvSource.Points)
                {
                    if (!calcFromAverage)
                        pcvs = this.Data.Where(x => !x.IsFlagged).Select(x => x.CalcXValue).ToList();
                    else
                    {
                        pcvs = new List<double>();
                        pcvs.Add(this.CalcOfAverage);
                    }
                }
                else
                    pcvs = this.Data.Where(x => !x.IsFlagged).Select(x => x.Value).ToList();
                // The CV is skipped for fewer than two values. For example, the Points source
                // combined with calcFromAverage always supplies one value, which gives 0. In that
                // mode the precision rule in CalculateLOQ reduces to 0 < LimitPrecisionPcv.
                LimitPrecisionPcv = pcvs.Count <= 1 ? 0 : StatisticHelpers.SamplePercentageCV(pcvs);
            }
        }
        /// <summary>
        /// One position (well) of a group. Container is one-based because CreatePositionInfo adds
        /// 1. PositionIndex is the layout's one-based position id, which becomes a zero-based
        /// matrix index after subtracting 1.
        /// </summary>
        public class ScfSampleGroupPositionInfo
        {
            public int Container { get; set; }
            public int PositionIndex { get; set; }
            public bool IsFlagged { get; set; }
            public double Value { get; set; }
            public double CalcXValue { get; set; }
        }

        private const string TransformName = "Standard Curve Fit";
        /// <summary>
        /// Used twice in the chart series: as the number of significant figures for X and as the
        /// number of decimal places Y is rounded to.
        /// </summary>
        private const int Decimals = 7;
        private const string AverageColour = "Pink";
        private const string AverageName = "Average";
        /// <summary>
        /// Copied into ChartContent.RowSpaceAfter for every chart this class creates.
        /// </summary>
        private const int ChartContentRowAfter = 1;
        /// <summary>
        /// Static, so one logger set through SetLogger serves every instance and the static
        /// preparation methods alike.
        /// </summary>
        private static IAnalysisLogger _logger;
        /// <summary>
        /// These three fields are filled by SetData and are needed later by PrepareCurveFit,
        /// UpdateFitConstraints and the chart builders.
        /// </summary>
        private IProcessorData _analysisData;
        private StandardCurveFitSettings _settings;
        /// <summary>
        /// Copied from the settings in PrepareSettings. It decides whether the averages series is
        /// drawn and which marker it uses.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard _fitToStandard;
        private bool _isPlates;
        /// <summary>
        /// Maps a sample type id to its layout name and colour. PrepareSettings fills it, and the
        /// point-on-curve chart series read it.
        /// </summary>
        private Dictionary<int, Tuple<string, string>> _sampleTypesAndColors;
        private string _standardName;
        /// <summary>
        /// Zero-based transform index. User-facing messages and exceptions report it as tIndex + 1.
        /// </summary>
        private int _tIndex;
        private string _chartContentId;
        /// <summary>
        /// The axis types and titles are computed in PrepareSettings. X defaults to
        /// AutomaticLogarithmic and Y defaults to Normal when the settings leave them unspecified.
        /// </summary>
        private ChartAxisType _xAxisType;
        private ChartAxisType _yAxisType;
        private string _xAxisTitle;
        private string _yAxisTitle;

        /// <summary>
        /// Is null when the transform's settings item is not StandardCurveFitSettings, which is why
        /// callers reach ChartCustomization through ?. on it.
        /// </summary>
        private StandardCurveFitSettings StandardCurveFit => Transform.Settings.Item as StandardCurveFitSettings;
        /// <summary>
        /// Set at the start of the public PrepareCurveFit, before fitting is attempted, so it stays
        /// true even if the fit then throws.
        /// </summary>
        internal bool IsFitted { get; private set; }
        /// <summary>
        /// True when either the X or the Y fit transform is a log type, as resolved in
        /// PrepareCurveFit.
        /// </summary>
        public bool XYAxisTransformIsLog { get; set; }
        /// <summary>
        /// XMin, YMin and XMax are set only after a successful fit that has at least one unflagged
        /// standard point; otherwise they keep 0. They bound the plotted fit line and the chart
        /// axes.
        /// </summary>
        public double XMin { get; private set; }
        public double YMin { get; private set; }
        public double XMax { get; private set; }
        /// <summary>
        /// The value can be set only once: the first non-empty value is kept and later assignments
        /// are ignored. Assigning null or empty leaves it unset, and GetReportContentItems emits no
        /// chart while it is unset.
        /// </summary>
        internal string ChartContentId
        {
            get
            {
                return _chartContentId;
            }
            set
            {
                // be initialized only once
                if (string.IsNullOrEmpty(_chartContentId))
                {
                    _chartContentId = value;
                }
            }
        }
        /// <summary>
        /// Assigned from outside this class. When present it is yielded as report content after
        /// AddCurveDataTableNote has had a chance to add the input matrix names.
        /// </summary>
        public CurveDataTable CurveDataTable { get; set; }
        /// <summary>
        /// Defaults to None. GenerateChartAveragePoints uses it to decide whether per-point error
        /// bars are added.
        /// </summary>
        internal ErrorBarsType ErrorBars { get; private set; }
        /// <summary>
        /// GetFitMethodString fills it from the settings. Its method and weight strings drive
        /// CurveFitFactory and also name the fit line series.
        /// </summary>
        internal FitInfo FitSettings { get; set; } = new FitInfo();
        /// <summary>
        /// Zero-based indices of the containers served by this curve. The container that created
        /// the instance is added first, and containers that share the curve are appended later.
        /// </summary>
        public List<int> ForPlates { get; set; } = new List<int>();
        /// <summary>
        /// Series for the analysis-control chart. AnalysisControlCreateSeries fills it, and
        /// CreateAnalysisControl appends evaluation-point series before serializing.
        /// </summary>
        internal List<ChartTypeDataSeries> DataSeries { get; } = new List<ChartTypeDataSeries>();
        /// <summary>
        /// These points are passed to the report chart as they are and also drawn as separate
        /// custom-line series in the analysis control.
        /// </summary>
        internal List<EvaluationPoint> EvaluationPoints { get; set; } = new List<EvaluationPoint>();

        /// <summary>
        /// The collections are created here because the static preparation methods add groups to
        /// them before SetData runs.
        /// </summary>
        public StandardCurveFitData()
        {
            StandardData = new List<ScfSampleGroupInfo>();
            PointToCurveSampleTypeData = new Dictionary<int, List<SampleGroupInfo>>();
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated, and
        /// AddCurveDataTableNote only runs when enumeration reaches the table. The chart item can
        /// be null, because GetChartContent returns null when the curve is not valid.
        /// </summary>
        public IEnumerable<IReportContent> GetReportContentItems()
        {
            if (!string.IsNullOrEmpty(_chartContentId))
            {
                yield return GetChartContent();
            }
            if (CurveDataTable != null)
            {
                AddCurveDataTableNote();
                yield return CurveDataTable;
            }
        }

        /// <summary>
        /// Records the input matrix names only when the curve serves at least two containers whose
        /// names are not all the same. For example, with ForPlates {0, 1} and names "A", "A"
        /// nothing is set, while "A", "B" sets both names in ForPlates order.
        /// </summary>
        private void AddCurveDataTableNote()
        {
            if (ForPlates.Count < 2)
                return;
            // Looks the input matrix info up by id. With no match, FirstOrDefault yields a default
            // pair whose Value is null, which the next check catches.
            var inputMatrixInfo = _analysisData.MatricesInfo.FirstOrDefault(x => x.Key == Transform.Matrices.Input[0].Id).Value;
            if (inputMatrixInfo == null)
                return;
            var inputNames = ForPlates.Select(index =>
            {
                var containerMatrixInfo = inputMatrixInfo.GetContainerMatrixInfo(index);
                return containerMatrixInfo.Name;
            }).ToList();

            if (inputNames.Distinct().Count() < 2)
                return;
            CurveDataTable.DifferentInputMatrixNames = inputNames;
        }

        /// <summary>
        /// Prepares data for standard curve fit with specified settings.
        /// </summary>
        /// <param name="analysisData">Process Data</param>
        /// <param name="tIndex">Transform Index</param>
        /// <returns>Transform data for standard curve fit</returns>
        public static IEnumerable<ITransformData> PrepareCalibrationDataAndCurveFit(IProcessorData analysisData, int tIndex)
        {
            // A transform of another class yields an empty sequence, so a caller can invoke this
            // for every transform index without filtering first.
            if (analysisData.MatrixTransformAnalysis.Transforms.Transform[tIndex].ClassName != ClassName.StandardCurveFit)
                return Enumerable.Empty<ITransformData>();
            var scfTransform = analysisData.MatrixTransformAnalysis.Transforms.Transform[tIndex];
            var scfSettings = scfTransform.Settings.Item as StandardCurveFitSettings;
            if (scfSettings == null)
                return Enumerable.Empty<ITransformData>();
            var standardType = scfSettings.StandardType;
            // The input and output matrix infos are found by matching the transform's first input
            // and first output matrix ids.
            var inputMatrixInfo = analysisData.MatricesInfo.FirstOrDefault(x => x.Key == scfTransform.Matrices.Input[0].Id).Value;
            var outputMatrixInfo = analysisData.MatricesInfo.FirstOrDefault(x => x.Key == scfTransform.Matrices.Output[0].Id).Value;
            if (inputMatrixInfo == null) // If input matrix is empty
                return Enumerable.Empty<ITransformData>(); // this transform can't work, so we'll skip it and analysis will work
            // read concentrations
            double[] conc;
            // The transform-level concentration CSV is parsed first. If it cannot be parsed, the
            // failure is logged and the transform yields no curves.
            if (!GetConcentrations(analysisData, scfSettings.Concentrations, out conc))
                return Enumerable.Empty<ITransformData>();
            // May show a warning about zero concentrations. If all concentrations are equal it
            // throws, which aborts preparation of the whole transform.
            ShowSaamIfConcentrationsContainsZero(conc, scfSettings, inputMatrixInfo.Name, outputMatrixInfo.Name, tIndex);
            var matrixIndex = inputMatrixInfo.Index;
            var curveDataList = new List<StandardCurveFitData>();
            // Every container mapped to -1 feeds this single pooled instance. It is added to the
            // result only if it ended up with standard groups.
            var crossPlateCurveData = new StandardCurveFitData { CurveFitType = CurveFitDataType.Average };
            // Maps each zero-based container index to the zero-based plate whose calibrators it
            // uses, or to -1 for the pooled curve.
            var dict = MapContainerToUsedCurve(analysisData);
            for (int containerIndex = 0; containerIndex < analysisData.Containers.Count; ++containerIndex)
            {
                StandardCurveFitData scfData;
                // Starts from the transform-level concentrations and is replaced by per-plate
                // values only in the case checked below.
                double[] concen = conc;

                // if skip - container isn't valid for this transform
                if (SelectCurveDataUsedByContainer(analysisData, dict, containerIndex, matrixIndex, crossPlateCurveData, curveDataList, out scfData))
                    continue;
                // special case for tests X73_CurveFits 45-48 (one used plate. for each container) 
                // get concentration for container
                if (scfData.ForPlates.Contains(scfData.UsedCurvePlate) && scfData.ForPlates.Count == 1 &&
                    dict.Values.Count(x => x == scfData.UsedCurvePlate) == 1)
                {
                    // Per-plate concentrations are used only when the curve serves exactly its own
                    // plate and exactly one container maps to that plate. For example, with
                    // mapping {0→0, 1→1} container 0 uses plate 0's settings. If those
                    // concentrations cannot be obtained, the container is skipped.
                    if (!GetConcentration(analysisData, scfSettings, scfData.UsedCurvePlate, standardType, tIndex, out concen))
                        continue;
                }
                // Units come from the output matrix info of the container being processed. For the
                // pooled curve, each later container overwrites the value.
                scfData.Units = outputMatrixInfo.GetContainerMatrixInfo(containerIndex).Units;
                //Prepare data for standard
                Dictionary<int, List<SampleInfo>> samples = PrepareSampleForStandardCurve(analysisData, scfData, scfSettings, standardType, concen, tIndex);
                // The container is dropped when sample preparation returned nothing, or when
                // neither a standard list nor a zero list exists to fit against.
                if (samples == null || !(samples.ContainsKey(standardType) && samples[standardType] != null || samples.ContainsKey(scfSettings.ZeroType) && samples[scfSettings.ZeroType] != null))
                    continue;
                // Fills the Data lists of the groups just registered, using values from the input
                // matrix of the curve plate.
                PreparePointsForSamples(analysisData, scfData, samples, matrixIndex, standardType, scfSettings.ZeroType);

                // Casual curves are finished and collected here, one per creating container. The
                // pooled Average curve is finished once after the loop, because many containers
                // feed it.
                switch (scfData.CurveFitType)
                {
                    case CurveFitDataType.Casual:
                        scfData.SetData(analysisData, scfSettings, tIndex);
                        curveDataList.Add(scfData);
                        break;
                }
            }
            // The pooled curve is completed with the same settings and transform index, and only
            // when some container contributed standard groups.
            if (crossPlateCurveData.StandardData.Count != 0)
            {
                crossPlateCurveData.SetData(analysisData, scfSettings, tIndex);
                curveDataList.Add(crossPlateCurveData);
            }
            return curveDataList;
        }

        /// <summary>
        /// A concentration counts as zero when its absolute value is below 1e-11. Such a value only
        /// triggers a warning when the X axis is logarithmic or unspecified, because unspecified
        /// also means logarithmic in PrepareSettings. A list whose distinct count is one, such as
        /// "5,5,5" or a single value, throws, since XMin would equal XMax.
        /// </summary>
        private static void ShowSaamIfConcentrationsContainsZero(IEnumerable<double> conc, StandardCurveFitSettings scfSettings, string inputName, string outputName, int tIndex)
        {
            List<double> concentration = conc.ToList();
            const double threshold = 1e-11; //1 attomolar - reasonable threshold for check if values too close
            if (concentration.Any(x => Math.Abs(x) < threshold))
            {
                if (!scfSettings.XAxisTypeSpecified || scfSettings.XAxisType == ChartAxisType.AutomaticLogarithmic)
                {
                    _logger.ShowSaam(PluginSaamMessageInfo.ConcentrationsContainsZero,
                        $"The Standard Curve Fit transform ({inputName} -> {outputName}) is configured with a zero concentration on a logarithmic x axis. This value cannot be plotted. A common workaround is to use a suitably small non-zero value such as 0.01 instead. ");
                }
            }
            if (concentration.Distinct().Count() == 1)
            {
                var transformName = TransformsInformation.DictionaryInfo[ClassName.StandardCurveFit].DisplayName;
                _logger?.WriteErrorLog($"Cannot plot curve fit line in transform {transformName} {(tIndex + 1)}. All concentration are equal. XMin = XMax.",
                    AnalysisLoggerLevel.Detailed);
                throw new InvalidTransformConfigurationException("All concentration values are equal.")
                {
                    TransformName = transformName,
                    TransformNumber = tIndex + 1
                };
            }
        }

        /// <summary>
        /// Resolves concentrations in a fixed order. A Plates item uses that container's CSV when
        /// one is present and parses. A Plexes item uses its CSV if present and valid, and
        /// otherwise a dilution series. Anything else falls back to the transform-level CSV.
        /// </summary>
        private static bool GetConcentration(IProcessorData analysisData, StandardCurveFitSettings scfSettings, int usedCurvePlate, int standardType,
            int tIndex, out double[] usedConcentration)
        {

            // If a Plates entry is missing, empty or unparseable, control falls through to the
            // transform-level CSV at the end.
            if (scfSettings.Item is Plates)
            {
                var plates = scfSettings.Item as Plates;
                // plates should be configured for each container separately
                if ((plates.Container.Length > usedCurvePlate) && (!string.IsNullOrEmpty(plates.Container[usedCurvePlate].Concentrations))
                    && GetConcentrations(analysisData, plates.Container[usedCurvePlate].Concentrations, out usedConcentration))
                    return true;
            }
            if (scfSettings.Item is Plexes)
            {
                var plex = scfSettings.Item as Plexes;
                // plexes has the same concentrations specifications but plexes should be configured for each analyte (well) separately
                if (plex.Container.Length <= usedCurvePlate)
                {
                    // A Plexes configuration needs one entry per container index, so an index
                    // beyond the configured entries is a configuration error rather than a
                    // fallback.
                    throw new InvalidTransformConfigurationException("Concentration values have not been specified for all analytes. Please edit the transform, provide concentration values for all analytes and try again.")
                    {
                        TransformName = TransformsInformation.DictionaryInfo[ClassName.StandardCurveFit].DisplayName,
                        TransformNumber = tIndex + 1
                    };
                }
                // An explicit per-analyte CSV takes priority over the start-concentration and
                // factor series.
                if (!string.IsNullOrEmpty(plex.Container[usedCurvePlate].Concentrations)
                    && GetConcentrations(analysisData, plex.Container[usedCurvePlate].Concentrations, out usedConcentration))
                    return true;
                // otherwise simple concentration methods are used
                double plateStartConc = plex.Container[usedCurvePlate].StartConcentration;
                // The length of the series equals the number of standard groups on the layout
                // container for this plate, so it always matches that count.
                int standardGroupCount = analysisData.LayoutDetails.SampleGroups(analysisData.LayoutDetails.GetContainerIndexByPlateIndex(usedCurvePlate)).Count(x => x.TypeId == standardType); // read wells from layout
                double calibratorStartConc = plateStartConc;
                // calculate standard concentration
                var concentrationValues = new List<double>();
                // Each group gets the current value before it is scaled. For example, start 100,
                // factor 2 and Divide over four groups give 100, 50, 25, 12.5; Multiply gives 100,
                // 200, 400, 800.
                for (int i = 0; i < standardGroupCount; i++)
                {
                    concentrationValues.Add(calibratorStartConc);
                    calibratorStartConc = plex.Operation == PlexesOperation.Multiply ? calibratorStartConc * plex.Factor : calibratorStartConc / plex.Factor;
                }
                usedConcentration = concentrationValues.ToArray();
                return true;
            }
            return GetConcentrations(analysisData, scfSettings.Concentrations, out usedConcentration);
        }

        /// <summary>
        /// Any exception from CSV parsing is caught, logged at Summary level and reported as false,
        /// with conc set to null. Callers then skip the transform or the container.
        /// </summary>
        private static bool GetConcentrations(IProcessorData analysisData, string concentrations, out double[] conc)
        {
            try 
            {
               conc = CsvFormatter.ReadCsvToDoubles(concentrations, null);
            } 
            catch 
            {
                conc = null;
                analysisData.Logger.WriteCalculationAndErrorLog("In transform StandardCurveFit: ", AnalysisLoggerLevel.Summary);
                analysisData.Logger.WriteCalculationAndErrorLog($"{concentrations} does not represent a valid CSV of Concentrations.", AnalysisLoggerLevel.Summary);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the container was attached to an existing curve, in which case the
        /// caller skips it. Returns false with scfData ready to be filled.
        /// </summary>
        private static bool SelectCurveDataUsedByContainer(IProcessorData analysisData, Dictionary<int, int> dict, int containerIndex, int matrixIndex, StandardCurveFitData crossPlateCurveData,
            List<StandardCurveFitData> curveDataList, out StandardCurveFitData scfData)
        {
            // Pooled case: each container is appended to ForPlates and overwrites UsedCurvePlate,
            // so the pooled curve ends up reading layout and matrix data from the container
            // currently being processed.
            if (dict[containerIndex] == -1)
            {
                scfData = crossPlateCurveData;
                scfData.ForPlates.Add(containerIndex);
                scfData.UsedCurvePlate = containerIndex;
                scfData.InputMatrixIndex = matrixIndex;
            }
            else
            {
                var contInd = dict[containerIndex];
                // With a single layout container every container uses its own index, whatever
                // plate the mapping named.
                if (analysisData.LayoutDetails.Containers.Count == 1) // case of one layout but containers on templates >1
                    contInd = containerIndex;
                // When a curve for this plate already exists, only ForPlates grows. No further
                // values are read, so the standards remain those of the plate that created the
                // curve. For example, if containers 0 and 1 both map to plate 1, container 0
                // creates the curve and container 1 is appended to it.
                if (curveDataList.Any(x => x.UsedCurvePlate == contInd))
                {
                    curveDataList.First(x => x.UsedCurvePlate == contInd).ForPlates.Add(containerIndex);
                    scfData = null;
                    return true;
                }
                scfData = new StandardCurveFitData
                {
                    CurveFitType = CurveFitDataType.Casual,
                    UsedCurvePlate = contInd,
                    InputMatrixIndex = matrixIndex
                };
                scfData.ForPlates.Add(containerIndex);
            }
            return false;
        }

        /// <summary>
        /// Prepares points for samples data
        /// </summary>
        /// <param name="analysisData">Process Data</param>
        /// <param name="scfData">ScfData with concentrations of standard type</param>
        /// <param name="samples"> </param>
        /// <param name="matrixIndex">Input Matrix index</param>
        /// <param name="standartType">type of standard type</param>
        /// <param name="zeroType"></param>
        private static void PreparePointsForSamples(IProcessorData analysisData, StandardCurveFitData scfData, Dictionary<int, List<SampleInfo>> samples, int matrixIndex, int standartType = -1, int zeroType = -1)
        {
            // Values always come from the curve plate's container, not from each container the
            // curve serves.
            var container = analysisData.LayoutDetails.GetCorrespondingContainer(scfData.UsedCurvePlate);
            foreach (var sample in samples)
            {
                foreach (var sampleInfo in sample.Value)
                {
                    // The position ids are one-based and are counted in replicate terms for the
                    // sample's type and group.
                    var positions = container.GetPositionIdsByTypeAndGroup(sampleInfo, LayoutRowCountMeaning.Replicates);
                    SampleGroupInfo data;
                    // Standard and zero groups were registered in StandardData by
                    // PrepareSampleForStandardCurve, so the lookup is expected to find them.
                    // Point-on-curve groups that are missing are skipped.
                    if (sample.Key == standartType || sample.Key == zeroType)
                        data = scfData.StandardData.FirstOrDefault(x => x.TypeId == sampleInfo.TypeId && x.Group == sampleInfo.Group);
                    else
                    {
                        data = scfData.PointToCurveSampleTypeData[sampleInfo.TypeId].FirstOrDefault(x => x.TypeId == sampleInfo.TypeId && x.Group == sampleInfo.Group);
                        if (data == null)
                            continue;
                    }
                    foreach (uint position in positions)
                    {
                        // The input matrix is read as a one-dimensional matrix and indexed with
                        // position - 1. For the pooled curve the same group objects are found
                        // again for each container, so replicates accumulate across containers.
                        data.Data.Add(CreatePositionInfo(scfData.UsedCurvePlate, position,
                            (analysisData.Containers[scfData.UsedCurvePlate][matrixIndex] as Matrix1D<double>)[(int)position - 1]));
                    }
                }
            }
        }

        /// <summary>
        /// Collect Type for curve data create dictionary with samples
        /// </summary>
        /// <param name="analysisData">Processing Data</param>
        /// <param name="scfData">Corresponding ScfData for type</param>
        /// <param name="scfSettings"> </param>
        /// <param name="standardType"> </param>
        /// <param name="concentrations"> </param>
        private static Dictionary<int, List<SampleInfo>> PrepareSampleForStandardCurve(IProcessorData analysisData, StandardCurveFitData scfData, StandardCurveFitSettings scfSettings, int standardType, double[] concentrations, int tIndex)
        {
            // Standard groups keep their layout order, and the i-th group is paired with the i-th
            // concentration. For example, groups 1, 2, 3 with "100,10,1" give group 1 = 100, group
            // 2 = 10, group 3 = 1.
            var samples = new Dictionary<int, List<SampleInfo>>{
                {standardType, analysisData.LayoutDetails.SampleGroups(analysisData.LayoutDetails.GetContainerIndexByPlateIndex(scfData.UsedCurvePlate)).Where(x => x.TypeId == standardType).ToList()}
            };
            
            // check for equal size of sample and concentration arrays
            if (concentrations.Length != samples[standardType].Count)
            {
                // A count mismatch is logged and then thrown, which stops preparation for the
                // whole transform instead of pairing values with the wrong groups.
                analysisData.Logger.WriteCalculationAndErrorLog("In transform StandardCurveFit: ", AnalysisLoggerLevel.Summary);
                analysisData.Logger.WriteCalculationAndErrorLog(
                    $"The actual number of concentration values specified ({concentrations.Length}) does not match the number of calibrator groups ({samples[standardType].Count}) on the layout.", AnalysisLoggerLevel.Summary);
                throw new InvalidTransformConfigurationException($"The actual number of concentration values specified ({concentrations.Length}) does not match the number of calibrator groups ({samples[standardType].Count}) on the layout.")
                {
                    TransformName = TransformsInformation.DictionaryInfo[ClassName.StandardCurveFit].DisplayName,
                    TransformNumber = tIndex + 1
                };
            }
            // Creating concentrations dictionary
            for (int sampleIndex = 0; sampleIndex < samples[standardType].Count; sampleIndex++)
            {
                // A group already registered, as happens for the pooled curve, is not added again,
                // so it keeps the concentration assigned when it was first seen.
                if (!scfData.StandardData.Any(x => x.Group == samples[standardType][sampleIndex].Group && x.TypeId == standardType))
                    scfData.StandardData.Add(new ScfSampleGroupInfo
                    {
                        TypeId = samples[standardType][sampleIndex].TypeId,
                        Group = samples[standardType][sampleIndex].Group,
                        Concentration = concentrations[sampleIndex],
                        Data = new List<ScfSampleGroupPositionInfo>()
                    });
            }

            // Handling white-wells
            // Group is added to scfSettings to clarify that specific standard group will be used as Y-axis reference
            // in contrast to type- or mixture- reference, concentration will be always zero
            if (scfSettings.ZeroTypeSpecified)
            {
                // Only one group of the zero type is used; it defaults to group 1 when the
                // settings name none.
                var zeroGroup = scfSettings.ZeroGroupSpecified == false ? 1 : scfSettings.ZeroGroup;
                var groups = analysisData.LayoutDetails.SampleGroups(analysisData.LayoutDetails.GetContainerIndexByPlateIndex(scfData.UsedCurvePlate))
                    .Where(x=>(x.TypeId == scfSettings.ZeroType) && (x.Group == zeroGroup)).ToList();
                
                // Zero groups already present are not added twice, as with standard groups.
                samples[scfSettings.ZeroType] = new List<SampleInfo>(groups);
                // Zero groups join StandardData with concentration 0, so they become fit points at
                // X = 0 and go through the same statistics as the calibrators.
                foreach (var group in groups)
                    if (!scfData.StandardData.Any(x => x.Group == group.Group && x.TypeId == group.TypeId))
                        scfData.StandardData.Add(new ScfSampleGroupInfo
                        {
                            TypeId = group.TypeId,
                            Group = group.Group,
                            Concentration = 0,
                            Data = new List<ScfSampleGroupPositionInfo>()
                        });
            }
            // Handling point to curve
            foreach (var type in CsvFormatter.ReadCsvToInts(scfSettings.PointsOnCurve, null).Where(x => x != standardType && x != scfSettings.ZeroType))
            {
                // wee need to get all samples in this scf, we'll make the same but for curveSamples
                var typeSamples = analysisData.LayoutDetails.SampleGroups(analysisData.LayoutDetails.GetContainerIndexByPlateIndex(scfData.UsedCurvePlate)).Where(x => x.TypeId == type).ToList();
                
                // The per-type list persists across containers of the pooled curve, so later
                // containers add only groups not seen before.
                if (!scfData.PointToCurveSampleTypeData.ContainsKey(type))
                    scfData.PointToCurveSampleTypeData.Add(type, new List<SampleGroupInfo>());
                // The samples dictionary gets the full layout list for the type, and
                // PreparePointsForSamples later matches it against the registered groups.
                samples.Add(type, new List<SampleInfo>(typeSamples));
                for (int sampleIndex = 0; sampleIndex < typeSamples.Count; sampleIndex++)
                {

                    // Point-on-curve groups carry concentration 0 only as a placeholder. They are
                    // plotted at their back-calculated CalcXValue, not at a nominal concentration.
                    if (!scfData.PointToCurveSampleTypeData[type].Any(x => x.Group == typeSamples[sampleIndex].Group && x.TypeId == type))
                        scfData.PointToCurveSampleTypeData[type].Add(new ScfSampleGroupInfo
                        {
                            TypeId = typeSamples[sampleIndex].TypeId,
                            Group = typeSamples[sampleIndex].Group,
                            Concentration = 0,
                            Data = new List<ScfSampleGroupPositionInfo>()
                        });
                }
            }

            // Let's return result
            return samples;
        }

        /// <summary>
        /// Maps containers to used container
        /// </summary>
        /// <param name="analysisData">Processing Data</param>
        /// <returns></returns>
        private static Dictionary<int, int> MapContainerToUsedCurve(IProcessorData analysisData)
        {
            // UseCurveContainer is nullable and one-based. A value of 0 sends the container to the
            // pooled curve (-1). Null keeps the container's own index. A value n maps to plate n -
            // 1. For example, a value of 3 maps to plate 2, and null maps container 4 to 4.
            var toRet = new Dictionary<int, int>();
            for (int index = 0; index < analysisData.Containers.Count; index++)
            {
                var container = analysisData.LayoutDetails.GetCorrespondingContainer(index);
                if ((container.UseCurveContainer != null) && (container.UseCurveContainer == 0))
                {
                    toRet.Add(index, -1);
                    continue;
                }
                // The lifted subtraction gives null when UseCurveContainer is null, and ?? then
                // substitutes the container's own index. A single layout container always maps to
                // itself.
                toRet.Add(index, analysisData.LayoutDetails.Containers.Count == 1 ? index : container.UseCurveContainer - 1 ?? index);
            }
            return toRet;
        }

        /// <summary>
        /// A position counts as flagged when either the position or its first point is flagged. Its
        /// value is the first point's value, or NaN when there are no points or the first point has
        /// no value.
        /// </summary>
        private static ScfSampleGroupPositionInfo CreatePositionInfo(int containerIndex, uint position, Position1D<double> position1d)
        {
            return new ScfSampleGroupPositionInfo
            {
                Container = containerIndex + 1,
                PositionIndex = (int)position,
                IsFlagged = position1d.IsFlagged || (position1d.HasPoints && position1d[0].IsFlagged), 
                    Value = position1d.HasPoints ? (position1d[0].HasValue ? position1d[0].Value : double.NaN) : double.NaN
            };
        }

        /// <summary>
        /// Because the logger is static, setting it affects every instance and every static
        /// preparation call that follows.
        /// </summary>
        public static void SetLogger(IAnalysisLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Stores the context that the instance methods read later. Transform is resolved from the
        /// index, so this must run before PrepareCurveFit or any chart method.
        /// </summary>
        private void SetData(IProcessorData analysisData, StandardCurveFitSettings settings, int tIndex)
        {
            _analysisData = analysisData;
            _settings = settings;
            _tIndex = tIndex;
            Transform = _analysisData.MatrixTransformAnalysis.Transforms.Transform[tIndex];
        }

        /// <summary>
        /// Prepare curve fit.
        /// This method needs to be exposed as it must be called from AnalysisController.
        /// </summary>
        /// <param name="transformOutputData">Data required for fit</param>
        internal void PrepareCurveFit(TransformOutputData transformOutputData)
        {
            // Marks the curve as fitted before the attempt is made, then fits using the context
            // saved by SetData.
            IsFitted = true;
            PrepareCurveFit(_analysisData, _settings, _tIndex, transformOutputData);
        }

        private void PrepareCurveFit(IProcessorData analysisData, StandardCurveFitSettings settings, int tIndex, TransformOutputData transformOutputData)
        {
            // PrepareSettings must run first: the axis types it sets are read later when XMin and
            // YMin are computed.
            PrepareSettings(analysisData, settings);

            // Fit points are either every unflagged replicate or one average per group, depending
            // on FitToStandard.
            var fitPoints = GetDataPointsForCreatingCurveFit(settings.FitToStandard);
            var xTransformFunction = settings.XTransformSpecified ? CurveFitHelper.GetLogType(settings.XTransform) : LogType.None;
            var yTransformFunction = settings.YTransformSpecified ? CurveFitHelper.GetLogType(settings.YTransform) : LogType.None;

            // This flag reflects the fit's data transforms, which are separate from the chart axis
            // types set in PrepareSettings.
            XYAxisTransformIsLog = xTransformFunction != LogType.None || yTransformFunction != LogType.None;
            //Remove points based on the curve transformations.
            //This is required to avoid invalid operation/overflow downstream.
            for (int i = fitPoints.Count - 1; i >= 0; i--)
            {
                // Iterating backwards keeps RemoveAt from shifting elements not yet visited. A
                // point is removed when its X or Y is not positive on a log-transformed axis; for
                // example, a zero calibrator at X = 0 is dropped under a log X transform.
                if (xTransformFunction != LogType.None && fitPoints[i].X <= 0)
                    fitPoints.RemoveAt(i);
                else if (yTransformFunction != LogType.None && fitPoints[i].Y <= 0)
                    fitPoints.RemoveAt(i);
            }
            var standardDataPoints = new CurveFitData(fitPoints);

            //Compute the fit
            FitSettings.GetFitMethodString(analysisData, standardDataPoints, settings, tIndex, transformOutputData, ClassName.StandardCurveFit);
            // The fit method and weighting are resolved as strings in FitSettings, and the factory
            // builds the matching curve over the filtered points.
            CurveFit = CurveFitFactory.Create(FitSettings.FitMethodStr, FitSettings.WeightMethodStr, standardDataPoints);
            CurveFitHelper.SetWeightInfinityResolution(CurveFit, settings);
            FitResult result = null;
            try
            {
                // Constraints are applied only to four- and five-parameter logistic fits; for any
                // other fit type they are ignored.
                if (settings.FitConstraints?.Any() == true)
                {
                    if (CurveFit is FourParameterLogistic || CurveFit is FiveParameterLogistic)
                        UpdateFitConstraints(CurveFit, settings.FitConstraints, transformOutputData);
                }

                result = CurveFit.Fit(xTransformFunction, yTransformFunction);
            }
            catch (Exception ex)
            {
                // Concentrations are fetched again only to decide which explanatory message to
                // show. The checks run in order, and the first one that matches wins.
                double[] conc;
                GetConcentration(_analysisData, settings, UsedCurvePlate, settings.StandardType, tIndex, out conc);
                string message;
                string topic = "";
                // The curve library's exception text is matched exactly to detect too few points
                // for the number of parameters.
                if (ex.Message == "The number of data points must be greater than or equal to the number of curve parameters.")
                {
                    message = $"There are not enough standard data points to fit the {CurveFitHelper.GetFitMethodStringForDisplaying(settings.FitMethod)} curve to." + "\n" + ex.Message;
                }
                else if (fitPoints.Count == 0)
                {
                    message = $"There are not enough standard data points to fit the {CurveFitHelper.GetFitMethodStringForDisplaying(settings.FitMethod)} curve to.";
                }
                else if (conc.Any(x => Math.Abs(x) < 1e-11) && (settings.WeightMethod == CurveFitWeightMethod.InverseY || settings.WeightMethod == CurveFitWeightMethod.InverseY2))
                {
                    message =
                        $"The weighting method {CurveFitHelper.GetWeightMethodString(settings.WeightMethod)} is used with a standard concentration that has" +
                        $" a value of zero. This cannot be computed. Consider user WeightInfinityResolution option. <a>More...</a>"
                        ;
                    // This help topic id is attached only to the zero-concentration inverse-Y
                    // weighting message; every other message leaves it empty.
                    topic = "C_Desktop\\E_MatrixTransformAnalysis\\Standard Curve Fit\\Zero Concentration Calibrator";
                }
                else if (fitPoints.Any(x => Math.Abs(x.X) < 1e-11) && (settings.WeightMethod == CurveFitWeightMethod.Inverse1X || settings.WeightMethod == CurveFitWeightMethod.Inverse1X2))
                {
                    message =
                        $"The weighting method {CurveFitHelper.GetWeightMethodString(settings.WeightMethod)} is used with a standard concentration that has" +
                        " a value of zero. This cannot be computed. Please select a different weighting method for this data.";
                }
                else
                {
                    message = "Unable to create curve fit with the current configuration.\n" + ex.Message;
                }
                analysisData.Logger.WriteErrorLog(message,
                    AnalysisLoggerLevel.Summary);
                // The original exception is kept as the inner exception, and the transform is
                // identified by its display name and one-based number.
                throw new InvalidTransformConfigurationException(message, ex)
                {
                    TransformName = TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName,
                    TransformNumber = tIndex + 1,
                    HelpTopicId = topic
                };
            }
            // The fit can also fail without throwing; in that case its own error message is logged
            // and thrown the same way.
            if (!result.Success)
            {
                analysisData.Logger.WriteErrorLog(result.ErrorMessage,
                    AnalysisLoggerLevel.Summary);
                throw new InvalidTransformConfigurationException(result.ErrorMessage)
                {
                    TransformName = TransformsInformation.DictionaryInfo[Transform.ClassName].DisplayName,
                    TransformNumber = tIndex + 1
                };
            }
            //Don't use transformed point, because default value NaN
            var tempList = GetDataPointsForCreatingCurveFit(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points);
            // The bounds come from the raw unflagged standard points together with the fit's
            // transformed data. On a logarithmic axis only positive values count; for example, raw
            // X values {0, 1, 10} give a candidate minimum of 1.
            if (tempList.Count != 0)
            {
                XMin = _xAxisType == ChartAxisType.AutomaticLogarithmic
                    ? Math.Min(tempList.Where(x => x.X > 0).Min(x => x.X), CurveFit.DataTransformed.X.Where(x => x > 0).Min())
                    : Math.Min(tempList.Min(x => x.X), CurveFit.DataTransformed.X.Min());
                YMin = _yAxisType == ChartAxisType.AutomaticLogarithmic
                    ? Math.Min(tempList.Where(x => x.Y > 0).Min(x => x.Y), CurveFit.DataTransformed.Y.Where(x => x > 0).Min())
                    : Math.Min(tempList.Min(x => x.Y), CurveFit.DataTransformed.Y.Min());
                // XMax uses the raw points only. No Y maximum is kept because the chart computes
                // its own Y range.
                XMax = tempList.Max(x => x.X);
            }

            // Failures have already thrown above, so this is true here. The calculations below
            // return early when it is false.
            IsValid = result.Success;
            // The order matters. Back-calculation fills CalcOfAverage and CalcXValue, which the
            // accuracy and CV steps read. CalculateYForStandards fills AverageY, which
            // CalculateSumSquares reads.
            CalculateConcentrationForStandards();
            CalculateConcentrationForAllTypes();
            CalculateYForStandards();
            foreach (var curveData in StandardData)
            {
                // The Station calculate-from mode makes accuracy use the back-calculation of the
                // average signal instead of the average of per-replicate back-calculations.
                curveData.CalcPercentageAccuracy(settings.CalculateFrom == CurveFitCalculateFrom.Station);
                // The CV source defaults to Points when the settings do not specify one.
                curveData.CalcLimitPercentageCV(settings.LimitPrecisionPcvSourceSpecified ? settings.LimitPrecisionPcvSource : MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitLimitPrecisionPcvSource.Points, settings.CalculateFrom == CurveFitCalculateFrom.Station);
            }
            // Must run after the accuracy and CV loop, since it reads both values.
            CalculateLOQ(settings);
            CalculateSumSquares();
        }

        /// <summary>
        /// Gathers this curve's output variables (ContainerIndex is one-based, hence + 1) and keeps
        /// the first entry for each reference name. It loads them into an evaluator bound to this
        /// plate and input matrix, which the constraints are then applied through.
        /// </summary>
        private void UpdateFitConstraints(CurveFitBase curveFit, FitConstraintsConstraint[] fitConstraints, TransformOutputData transformOutputData)
        {
            NonLinear nonLinearCurve = null;
            if (curveFit is NonLinear)
                nonLinearCurve = (NonLinear)curveFit;
            else
                return;
            var list = transformOutputData.TransformOutputVariables.Where(x => x.ContainerIndex == UsedCurvePlate + 1).GroupBy(x => x.ReferenceName).Select(x => x.First()).ToList();
            var evaluator = new Evaluator(_analysisData.Containers, _analysisData.LayoutDetails, list.Select(x => x.ReferenceName).ToList())
            {
                EvaluationContext = new Evaluator.Context
                {
                    ContainerNum = UsedCurvePlate + 1,
                    MatrixNum = InputMatrixIndex + 1
                }
            };
            list.ForEach(x => evaluator.SetVariableValue(x.ReferenceName, x.Value));
            CurveFitHelper.ApplyFitConstraint(fitConstraints, evaluator, nonLinearCurve,
                _logger, ClassName.StandardCurveFit, _tIndex);
        }

        /// <summary>
        /// Rep sum of squares is the spread of unflagged replicates around their group average.
        /// Curve sum of squares is the gap between each group average and the fitted Y at its
        /// concentration. For example, values 1.0 and 1.4 (average 1.2) with a fitted 1.1 give 0.08
        /// and 0.01. A group with no unflagged positions has a NaN average, which makes the curve
        /// sum NaN.
        /// </summary>
        private void CalculateSumSquares()
        {
            double sumSquaresReps = 0;
            double sumSquaresCurve = 0;
            foreach (var standardDatum in StandardData)
            {
                foreach (var position in standardDatum.Data)
                {
                    if (position.IsFlagged)
                        continue;
                    sumSquaresReps += Math.Pow((position.Value - standardDatum.Average), 2);
                }
                sumSquaresCurve += Math.Pow(standardDatum.Average - standardDatum.AverageY, 2);
            }
            SumSquaresReps = sumSquaresReps;
            SumSquaresCurve = sumSquaresCurve;
        }

        private void CalculateLOQ(StandardCurveFitSettings settings)
        {
            // The curve counts as a singlet when every group has at most one position. Its pass
            // flags and LLOQ and ULOQ then keep their defaults.
            IsSinglet = StandardData.All(x => x.Data.Count <= 1);
            if (IsSinglet) // no calc for singlets
                return;
            foreach (var curveData in StandardData)
            {
                // Both bounds are strict. With LimitAccuracy 20 the accuracy must lie strictly
                // between 80 and 120, and the CV must be strictly below LimitPrecisionPcv.
                curveData.SatisfiesPrecisionAndAccuracyRules =
                    (curveData.PercentageAccuracy < 100 + settings.LimitAccuracy && curveData.PercentageAccuracy > 100 - settings.LimitAccuracy) &&
                    curveData.LimitPrecisionPcv < settings.LimitPrecisionPcv;
            }
            // LLOQ is the lowest passing concentration and ULOQ the highest, with 0 when none
            // pass. Groups in between that fail do not matter; for example, concentrations 1, 10
            // and 100 with 10 and 100 passing give LLOQ 10 and ULOQ 100.
            LLOQ = StandardData.OrderBy(x => x.Concentration).FirstOrDefault(p => p.SatisfiesPrecisionAndAccuracyRules)?.Concentration ?? 0;
            ULOQ = StandardData.OrderByDescending(x => x.Concentration).FirstOrDefault(p => p.SatisfiesPrecisionAndAccuracyRules)?.Concentration ?? 0;
        }

        # region Prepare Data For Curve Fit / Create Chart

        /// <summary>
        /// This function will prepare the required settings for the curve fit and chart.
        /// </summary>
        /// <param name="analysisData"></param>
        /// <param name="settings"></param>
        private void PrepareSettings(IProcessorData analysisData, StandardCurveFitSettings settings)
        {
            // Fixes the container count and plate mode that later decide whether chart ids and
            // titles get a "Plate n" label.
            ContainersCount = analysisData.Containers.Count;
            _isPlates = !analysisData.Measurements.UsePlexContainers;
            _xAxisType = settings.XAxisTypeSpecified ? settings.XAxisType : ChartAxisType.AutomaticLogarithmic;
            _yAxisType = settings.YAxisTypeSpecified ? settings.YAxisType : ChartAxisType.Normal;
            _xAxisTitle =  settings.XAxisTitle;
            _yAxisTitle = settings.YAxisTitle;
            if (string.IsNullOrEmpty(_xAxisTitle))
                _xAxisTitle = "X";
            if (string.IsNullOrEmpty(_yAxisTitle))
                _yAxisTitle = "Y";
            // Units are appended before macros are applied; for example, "Concentration" with
            // Units "nM" becomes "Concentration (nM)".
            if (!string.IsNullOrEmpty(Units))
                _xAxisTitle += $" ({Units})";
            // A Casual curve resolves macros against its own plate, while the pooled curve has no
            // single plate, so its macros are blanked.
            if (CurveFitType != CurveFitDataType.Average)
            {
                _xAxisTitle = ReportElementMacrosHelper.ApplyMacros(_xAxisTitle, UsedCurvePlate);
                _yAxisTitle = ReportElementMacrosHelper.ApplyMacros(_yAxisTitle, UsedCurvePlate);
            }
            else
            {
                _xAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_xAxisTitle);
                _yAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_yAxisTitle);
            }
            _fitToStandard = settings.FitToStandard;

            // The standard sample type's layout name becomes the name of the standards scatter
            // series.
            _standardName = analysisData.LayoutDetails.SampleName(settings.StandardType);
            _sampleTypesAndColors = analysisData.LayoutDetails.SampleTypes.ToDictionary(x => x.Id, x => new Tuple<string, string>(x.Name, x.Colour));
            // This reads the field stored by SetData rather than the parameter, so SetData must
            // already have run.
            ErrorBars = _settings.ErrorBarsSpecified ? _settings.ErrorBars : ErrorBarsType.None;
        }

        private List<CurveFitDataPoint> GetDataPointsForCreatingCurveFit(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard fitType)
        {
            // For example, a group at concentration 10 with unflagged values 2 and 4 gives (10, 2)
            // and (10, 4) in Points mode and (10, 3) in Average mode. Zero groups take part with X
            // = 0, and groups with no unflagged positions are left out in Average mode.
            if (fitType == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points)
            {
                // fit curve line to all points. Fit Standard Types only
                return StandardData.SelectMany(scfSampleGroupData => scfSampleGroupData.Data, (scfSampleGroupData, positionData) => new { scfSampleGroupData, positionData })
                .Where(a => !a.positionData.IsFlagged)
                .Select(a => new CurveFitDataPoint(a.scfSampleGroupData.Concentration, a.positionData.Value)).ToList();
            }
            // Fit to Average
            return StandardData.Where(scfSampleGroupData => scfSampleGroupData.Data.Any(x=> !x.IsFlagged))
                    .Select(scfSampleGroupData => new { scfSampleGroupData, p = scfSampleGroupData.Data.Where(x => !x.IsFlagged).Select(x => x.Value).Average() })
                    .Select(a => new CurveFitDataPoint(a.scfSampleGroupData.Concentration, a.p)).ToList();
        }

        /// <summary>
        /// Create Points for Curve from Collected Samples to Distribute
        /// </summary>
        /// <returns>Points for each point-on-curve sample type</returns>
        private Dictionary<int, List<CurveFitDataPoint>> GetCurveDataPointsForCreatingCurveFit()
        {
            // Builds one list per point-on-curve type. Each point pairs a back-calculated
            // concentration with the measured value, so it lies on the curve, and it is NaN in X
            // when back-calculation failed.
            return PointToCurveSampleTypeData.Keys.Select(key => new { key, type = PointToCurveSampleTypeData[key] }).Select(a => a.key).
                ToDictionary(key => key,  
                key => PointToCurveSampleTypeData[key].SelectMany(scfSampleGroupData => scfSampleGroupData.Data, (scfSampleGroupData, positionData) => new {scfSampleGroupData, positionData})
                .Where(a => !a.positionData.IsFlagged)
                .Select(a => new CurveFitDataPoint(a.positionData.CalcXValue, a.positionData.Value)).ToList());
        }

        /// <summary>
        /// Calculate x position (Concentrations)
        /// </summary>
        private void CalculateConcentrationForStandards()
        {
            // Each position and group average is converted to a concentration through the fitted
            // curve. Flagged or empty entries get NaN so they drop out of the statistics.
            if (!IsValid)
                return;
            foreach (var curveData in StandardData)
            {
                curveData.CalcOfAverage = curveData.EmptyOrFlagged ? double.NaN : CalcX(curveData.Average);
                foreach (var position in curveData.Data)
                {
                    position.CalcXValue = position.IsFlagged ? double.NaN : CalcX(position.Value);
                }
            }
        }

        private void CalculateYForStandards()
        {
            // AverageY is the fitted signal at the nominal concentration. It stays NaN for groups
            // with no usable replicates even though their concentration is known.
            if (!IsValid)
                return;
            foreach (var curveData in StandardData)
            {
                curveData.AverageY = curveData.EmptyOrFlagged ? double.NaN : CalcY(curveData.Concentration);
            }
        }

        /// <summary>
        /// Calculates x position for points on curve
        /// </summary>
        private void CalculateConcentrationForAllTypes()
        {
            // Same conversion as for the standards, applied to every point-on-curve group so the
            // chart can place those samples on the curve.
            if (!IsValid)
                return;
            foreach (var key in PointToCurveSampleTypeData.Keys)
            {
                foreach (var curveDatum in PointToCurveSampleTypeData[key])
                {
                    foreach (var position in curveDatum.Data)
                    {
                        position.CalcXValue = position.IsFlagged ? double.NaN : CalcX(position.Value);
                    }
                }
            }
        }

        /// <summary>
        /// When the fit cannot return a result, NaN is used in its place, so a single failed
        /// inversion never aborts the statistics.
        /// </summary>
        private double CalcX(double y)
        {
            var result = CurveFit.CalculateX(y);
            return result.Success ? result.Result : double.NaN;
        }

        private double CalcY(double x)
        {
            var result = CurveFit.CalculateY(x);
            return result.Success ? result.Result : double.NaN;
        }

        /// <summary>
        /// Resolved by SetData from the transform index; the chart methods use it for customization
        /// and for exception naming.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransform Transform { get; set; }
        public CurveFitBase CurveFit { get; set; }
        public CurveFitDataType CurveFitType { get; set; }
        /// <summary>
        /// Scf Data related only to concentration values
        /// </summary>
        public List<ScfSampleGroupInfo> StandardData { get; set; }

        /// <summary>
        /// Scf Data related only to point sample distribution
        /// </summary>
        public Dictionary<int, List<SampleGroupInfo>> PointToCurveSampleTypeData { get; set; }
        public string  Units { get; set; }
        /// <summary>
        /// Zero-based index of the container that supplies layout and values. For the pooled curve
        /// it is overwritten by each contributing container.
        /// </summary>
        public int UsedCurvePlate { get; set; }
        public int InputMatrixIndex { get; set; }
        /// <summary>
        /// Assigned outside this class. For plex containers, CreateAnalysisControl uses it as the
        /// chart id when it is present.
        /// </summary>
        public string  UsedPlateName { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Set by CalculateLOQ; true means no group has more than one position.
        /// </summary>
        public bool IsSinglet { get; set; }
        /// <summary>
        /// LLOQ and ULOQ are 0 for singlet curves and when no group passes both the precision and
        /// accuracy rules.
        /// </summary>
        public double LLOQ { get; private set; }
        public double ULOQ { get; private set; }
        public double SumSquaresReps { get; set; }
        public double SumSquaresCurve { get; set; }
        public bool UsePlexContainers { get; set; }
        internal bool ReportContentWasCreated { get; set; }
        /// <summary>
        /// Copied from the processor data in PrepareSettings and used to decide whether plate
        /// labels are added.
        /// </summary>
        private int ContainersCount { get; set; }

        /// <summary>
        /// Returns null when the curve is not valid. The plate suffix is appended to the stored Y
        /// title itself, so CreateAnalysisControl, which builds its axes from the same field, sees
        /// the changed title.
        /// </summary>
        internal IReportContent GetChartContent()
        {
            if (!IsValid)
                return null;
            ChartCustomization Customization = CurveFitHelper.UpdateCustomization(StandardCurveFit?.ChartCustomization, CustomizationOriginalTransformType.StandardCurveFitType, Transform, _analysisData);
            CurveFitHelper.ValidateTransformCustomization(Customization, TransformName, _tIndex + 1);
            if (CurveFitType == CurveFitDataType.Casual && ContainersCount > 1 && _isPlates)
                _yAxisTitle += "\n" + $" [Plate {UsedCurvePlate + 1}]";

            // Fit-line points are generated across XMin to XMax, with log spacing flags taken from
            // the axis types.
            List<Tuple<double, double>> chartPoints = FitLinePoints.CreateFitLineDataPointsTuple(
                CurveFit,
                XMin,
                XMax,
                _xAxisType == ChartAxisType.AutomaticLogarithmic,
                _yAxisType == ChartAxisType.AutomaticLogarithmic).ToList();

            // The series are added in a fixed order: fit line, standards, point-on-curve types,
            // and then the averages series when it applies.
            ChartContent chartContent = GenerateChart(ChartContentId);
            CurveFitHelper.ValidateTransformCustomization(Customization, TransformName, _tIndex + 1);
            chartContent.ChartCustomization = Customization;
            chartContent.EvaluationPoints = EvaluationPoints;
            chartContent.Series.Add(GenerateChartFitLinePoints(chartPoints));
            chartContent.Series.Add(GenerateChartStandardsPoints());
            chartContent.Series.AddRange(GenerateChartNonStandardsPoints());

            // Averages are drawn when the fit was made to averages, in which case they are the
            // fitted points, or when error bars were requested.
            if (_fitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Average || ErrorBars != ErrorBarsType.None)
                chartContent.Series.Add(GenerateChartAveragePoints());
            chartContent.RowSpaceAfter = ChartContentRowAfter;
            return chartContent;
        }

        private ChartContent GenerateChart(string id)
        {
            return new ChartContent
            {
                ID = id,
                XAxisType = _xAxisType,
                YAxisType = _yAxisType,
                XMax = XMax,
                XMin = XMin,
                XAxisTitle = _xAxisTitle,
                YAxisTitle = _yAxisTitle,
                CalcYMin = true
            };
        }

        /// <summary>
        /// The series name combines the fit method's display name with the weighting method.
        /// </summary>
        private ReportChartSeries GenerateChartFitLinePoints(List<Tuple<double, double>> chartPoints)
        {
            return new ReportChartSeries
            {
                Type = ReportChartSeriesType.Curve,
                Name = AnalysisControlHelper.GetSeriesNameWithWeightMethod(FitSettings.FitMethodDisplayName, FitSettings.WeightMethod),
                Hidden = true,
                HiddenSpecified = true,
                Point = chartPoints.Select(x => new ReportChartSeriesPoint
                {
                    X = NumericalFormatting.SignificantFigures(x.Item1, Decimals, null),
                    Y = Math.Round(x.Item2, Decimals)
                }).ToArray()
            };
        }

        /// <summary>
        /// Always plots every unflagged replicate, whatever the fit mode, after removing points
        /// that a logarithmic axis cannot show.
        /// </summary>
        private ReportChartSeries GenerateChartStandardsPoints()
        {
            var points = GetDataPointsForCreatingCurveFit(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points);
            RemoveLogarithmicNegativeValues(points);
            return new ReportChartSeries
            {
                Type = ReportChartSeriesType.Scatter,
                Hidden = true,
                HiddenSpecified = true,
                Name = _standardName,
                Point = points.Select(point => new ReportChartSeriesPoint
                {
                    X = NumericalFormatting.SignificantFigures(point.X, Decimals, null),
                    Y = Math.Round(point.Y, Decimals)
                }).ToArray()
            };
        }

        /// <summary>
        /// Types with no points or no registered groups are skipped. Names and marker colours come
        /// from the layout's sample types.
        /// </summary>
        private IEnumerable<ReportChartSeries> GenerateChartNonStandardsPoints()
        {
            var curveDataPoints = GetCurveDataPointsForCreatingCurveFit();
            foreach (var key in curveDataPoints.Keys)
            {
                List<CurveFitDataPoint> points = curveDataPoints[key];
                if ((points.FirstOrDefault() == null) || !PointToCurveSampleTypeData.ContainsKey(key) || PointToCurveSampleTypeData[key].Count <= 0)
                    continue;
                yield return new ReportChartSeries
                {
                    Type = ReportChartSeriesType.Scatter,
                    Hidden = true,
                    HiddenSpecified = true,
                    Name= _sampleTypesAndColors[key].Item1,
                    Point = points.Select(point => new ReportChartSeriesPoint
                    {
                        X = NumericalFormatting.SignificantFigures(point.X, Decimals, null),
                        Y = Math.Round(point.Y, Decimals)
                    }).ToArray(),
                    Appearance = new ReportChartSeriesAppearance
                    {
                        Marker = ReportChartSeriesAppearanceMarker.Circle,
                        MarkerSpecified = true,
                        MarkerColour = _sampleTypesAndColors[key].Item2
                    }
                };
            }
        }

        /// <summary>
        /// When the fit was made to averages the averages are drawn without a marker symbol;
        /// otherwise they appear as white circles next to the replicates.
        /// </summary>
        private ReportChartSeries GenerateChartAveragePoints()
        {
            var symbol = _fitToStandard == MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Average
                ? ReportChartSeriesAppearanceMarker.None
                : ReportChartSeriesAppearanceMarker.WhiteCircle;

            // Each group with unflagged replicates yields its average point and also keeps the raw
            // values, from which error bars are computed.
            var averages = StandardData.Where(scfSampleGroupData => scfSampleGroupData.Data.Any(x => !x.IsFlagged))
                .Select(scfSampleGroupData => new { scfSampleGroupData, points = scfSampleGroupData.Data.Where(x => !x.IsFlagged).Select(x => x.Value) })
                .Select(a => new { point = new CurveFitDataPoint(a.scfSampleGroupData.Concentration, a.points.Average()), values = a.points.ToList() }).ToList();
            return new ReportChartSeries
            {
                Type = ReportChartSeriesType.Scatter,
                Name = AverageName,
                Hidden = true,
                HiddenSpecified = true,
                Point = averages.Select(average =>
                {
                    // X is formatted to significant figures and Y is rounded, matching the other
                    // series.
                    var pts = new ReportChartSeriesPoint
                    {
                        X = NumericalFormatting.SignificantFigures(average.point.X, Decimals, null),
                        Y = Math.Round(average.point.Y, Decimals)
                    };
                    // Error bars are built from the replicate values of that group according to
                    // ErrorBars; nothing is added when it is None.
                    CurveFitHelper.AddPointErrorBars(ErrorBars, pts, average.values);
                    return pts;
                }).ToArray(),
                Appearance = new ReportChartSeriesAppearance
                {
                    Marker = symbol,
                    MarkerSpecified = true,
                    MarkerColour = AverageColour
                }
            };
        }

        /// <summary>
        /// Removes points that cannot be plotted (logarithmically) from the provided list
        /// </summary>
        /// <param name="list"></param>
        private void RemoveLogarithmicNegativeValues(List<CurveFitDataPoint> list)
        {
            // only remove points that are logarithmically invalid (less or equal to 0)
            if (_xAxisType == ChartAxisType.AutomaticLogarithmic)
                list.RemoveAll(x => x.X <= 0);
            // A log axis cannot show zero or negative values, so each axis is filtered
            // independently, and the Y filter applies only on a logarithmic Y axis.
            if (_yAxisType == ChartAxisType.AutomaticLogarithmic)
                list.RemoveAll(x => x.Y <= 0);
        }
        # endregion

        # region Data for Analysis Control

        /// <summary>
        /// Must be assigned before CreateAnalysisControl runs, which reads its Count.
        /// </summary>
        internal List<ChartTypeContent> Descriptions { get; set; }
        internal bool AnalysisControlFitLineCreated { get; set; }
        internal bool AnalysisControlStandartSeriesCreated { get; set; }

        /// <summary>
        /// MatrixIndex and ContainerIndex are one-based. The Specified flags follow the XML
        /// serialization convention: AllowFlagging is written only when false, and ContainerIndex
        /// only when flagging is allowed and the index is above 1.
        /// </summary>
        internal void AnalysisControlCreateSeries(
            ChartTypeDataSeriesPoint[] points,
            string color,
            string name, 
            Marker marker, 
            int uMatrixIndex = 1, 
            int uContainerIndex = 1, 
            ChartTypeDataSeriesType type = ChartTypeDataSeriesType.Scatter,
            bool hidden = true, 
            bool allowFlagging = true)
        {
            var appearance = new ChartTypeDataSeriesAppearance
            {
                Marker = marker,
                MarkerSpecified = true,
                MarkerColour = color,
            };
            DataSeries.Add(new ChartTypeDataSeries
            {
                AllowFlagging = allowFlagging,
                AllowFlaggingSpecified = !allowFlagging,
                Name = name,
                Type = type,
                Hidden = hidden,
                HiddenSpecified = true,
                Appearance = appearance,
                Point = points,
                ContainerIndex = uContainerIndex,
                ContainerIndexSpecified =  allowFlagging && uContainerIndex > 1,
                MatrixIndex = uMatrixIndex,
                MatrixIndexSpecified = allowFlagging
            });
        }

        /// <summary>
        /// Returns null when there are no series. Otherwise there must be at least one non-curve
        /// series, because the first one is made visible. For example, a Casual curve in plate mode
        /// with three containers and UsedCurvePlate 1 turns id "Curve" into "Plate 2: Curve".
        /// </summary>
        public AnalysisControl CreateAnalysisControl(string id)
        {
            if (!DataSeries.Any())
                return null;
            DataSeries.First(x => x.Type != ChartTypeDataSeriesType.Curve).Hidden = false; // only for test 34
            if (UsePlexContainers && !string.IsNullOrEmpty(UsedPlateName))
                id = UsedPlateName;
            else if (CurveFitType == CurveFitDataType.Casual && ContainersCount > 1 && _isPlates)
                id = $"Plate {UsedCurvePlate + 1}: " + id;

            // Evaluation-point series are appended to DataSeries itself, so each call adds them
            // again before the array is taken.
            AnalysisControlAddEvaluationPoints();
            ChartCustomization Customization = CurveFitHelper.UpdateCustomization(StandardCurveFit?.ChartCustomization, CustomizationOriginalTransformType.StandardCurveFitType, Transform, _analysisData);
            ChartType chart;

            // An axis is linear only when its type is Normal; any other axis type gives a
            // logarithmic axis.
            chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.Graph,
                LegendPosition = Position.Below,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine { Type = ChartTypeFitLineType.Auto },
                Axis = new []
                {
                    CurveFitHelper.CreateChartTypeAxis(_xAxisType == ChartAxisType.Normal ? ChartTypeAxisType.Linear : ChartTypeAxisType.Logarithmic, _xAxisTitle, Customization, false, TransformName, _tIndex + 1),
                    CurveFitHelper.CreateChartTypeAxis(_yAxisType == ChartAxisType.Normal ? ChartTypeAxisType.Linear : ChartTypeAxisType.Logarithmic, _yAxisTitle, Customization, true, TransformName, _tIndex + 1)
                },
                Data = new ChartTypeData
                {
                    Series = DataSeries.ToArray()
                }
            };
            CurveFitHelper.AddChartTypeCustomization(Customization, chart, TransformName, _tIndex + 1);
            // Descriptions are attached only when there are some.
            if (Descriptions.Count > 0) 
                chart.Description = Descriptions.ToArray();
            return new AnalysisControl
            {
                Chart = chart
            };
        }

        /// <summary>
        /// Each evaluation point becomes its own visible custom-line series with a single blue
        /// cross point, and flagging is disabled for it.
        /// </summary>
        private void AnalysisControlAddEvaluationPoints()
        {
            foreach (var ep in EvaluationPoints)
            {
                var appearance = new ChartTypeDataSeriesAppearance
                {
                    Marker = Marker.Cross,
                    MarkerSpecified = true,
                    MarkerColour = "Blue",
                    LineColour = "Blue",
                    LineShow = true,
                    LineShowSpecified = true,
                };
                DataSeries.Add(new ChartTypeDataSeries
                {
                    AllowFlagging = false,
                    AllowFlaggingSpecified = true,
                    Name = ep.Name,
                    Type = ChartTypeDataSeriesType.CustomLine,
                    Hidden = false,
                    HiddenSpecified = true,
                    Appearance = appearance,
                    Point = new[] 
                    {
                        new ChartTypeDataSeriesPoint
                        {
                            X = ep.X,
                            Y = ep.Y
                        }
                    }
                });
            }
        }

        # endregion
    }
}
