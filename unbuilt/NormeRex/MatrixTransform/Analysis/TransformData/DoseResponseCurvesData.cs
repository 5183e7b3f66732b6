/*
 * Builds chart data for a dose-response transform. CreateDoseData reads the transform's settings
 * and makes either one instance covering every container or one instance per container, and
 * configures each one through chained private setters. Each instance then collects series through
 * its internal Add methods. These methods colour every series with the colour at the current
 * cursor, so GetNextColour must run before the first series is added.
 * AddChartContentHorizontalLine relies on the X range that AddChartContentSeries records.
 * GetReportContentItems and CreateAnalysisControl then build the final report chart and the chart
 * control from the series collected so far.
 */
namespace NormeRex.MatrixTransform.Analysis.TransformData
{
    using Data;
    using Data.Pmc;
    using Data.Xml;
    using Helpers;
    using MatrixTransform.Analysis.Helpers;
    using MatrixTransform.Analysis.ProcessorData;
    using MatrixTransform.Analysis.ReportContents;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    using ChartCustomization = Data.Xml.ChartCustomization;
    using ChartType = Data.Xml.ChartType;
    using ReportChartSeriesType = Data.Xml.ReportChartSeriesType;

    public class DoseResponseCurvesData : ITransformData
    {
        private const string TransformName = "Dose-Response Curves";
        /// <summary>
        /// Has two uses: X values go through SignificantFigures with this count, and Y values are
        /// rounded to this many decimal places by Math.Round.
        /// </summary>
        private const int Decimals = 7;

        private string _chartContentId;
        private MatrixTransformAnalysisTransformsTransformSettingsDoseResponseCurves _doseCurveFit;
        private ReportChartSeries _doseSeries;
        private int _tIndex;
        private MatrixTransformAnalysisTransformsTransform _transform;
        private IProcessorData _processorData;
        private List<string> _uniqueColors;
        /// <summary>
        /// Starts at -1 so that the first GetNextColour call returns the colour at index 0;
        /// indexing with -1 before that call throws.
        /// </summary>
        private int _colorIndex = -1;

        public DoseResponseCurvesData(int plateIndex)
        {
            ForPlates.Add(plateIndex);
        }

        public DoseResponseCurvesData(IEnumerable<int> plateIndexes)
        {
            ForPlates.AddRange(plateIndexes);
        }

        public string XAxisTitle { get; set; }

        public string YAxisTitle { get; set; }

        public List<int> ForPlates { get; set; } = new List<int>();

        internal List<ChartTypeDataSeries> DataSeries { get; } = new List<ChartTypeDataSeries>();

        internal ChartAxisType XAxisType { get; set; }

        internal ChartAxisType YAxisType { get; set; }

        internal bool AnalysisControlTitterPloted { get; set; }

        internal double? ChartXMax { get; private set; }

        internal double? ChartXMin { get; private set; }

        internal bool ChartContentTitterPloted { get; set; }

        internal string ChartContentId
        {
            get { return _chartContentId; } 
            set
            {
                // The ID can be set only once. A later set is ignored once a non-empty value is
                // stored, while setting null or empty leaves it open.
                if (string.IsNullOrEmpty(_chartContentId)) _chartContentId = value;
            }
        }

        #region Chart Content

        /// <summary>
        /// Collects series across every AddChartContentSeries call; GetChartContent fills in the
        /// remaining fields of this same instance and returns it.
        /// </summary>
        public ChartContent ChartContent { get; } = new ChartContent();

        // ReSharper disable once PossibleMultipleEnumeration
        public static IEnumerable<ITransformData> CreateDoseData(IProcessorData analysisData, int tIndex)
        {
            // A transform of any other class yields no chart data at all.
            if (analysisData.MatrixTransformAnalysis.Transforms.Transform[tIndex].ClassName != ClassName.DRCDoseResponseCurvesTransform)
            {
                return Enumerable.Empty<ITransformData>();
            }

            var transform = analysisData.MatrixTransformAnalysis.Transforms.Transform[tIndex];
            MatrixTransformAnalysisTransformsTransformSettingsDoseResponseCurves doseSettings =
                transform.Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsDoseResponseCurves;

            // All instances created here share this one list by reference, but each keeps its own
            // cursor, so every chart starts from the same first colour.
            List<string> uniqueColors = ColorHelper.UniqueColors(100);

            // A single chart is used only when the flag is both specified and true. For example,
            // with 3 containers this gives one instance with ForPlates {0,1,2}; otherwise it gives
            // three instances with {0}, {1} and {2}.
            if (doseSettings.PlotSingleChartSpecified && doseSettings.PlotSingleChart)
            {
                var doseCurveData = new DoseResponseCurvesData(Enumerable.Range(0, analysisData.Containers.Count))
                    .SetAxisType(doseSettings)
                    .SetColours(uniqueColors)
                    .SetCurves(doseSettings, tIndex)
                    .SetTransforms(transform, analysisData);
                
                return new List<ITransformData> { doseCurveData };
            }

            var doseCurveContainers = new List<ITransformData>();
            for (var index = 0; index < analysisData.Containers.Count; index++)
            {
                var doseCurveData = new DoseResponseCurvesData(index)
                    .SetAxisType(doseSettings)
                    .SetColours(uniqueColors)
                    .SetCurves(doseSettings, tIndex)
                    .SetTransforms(transform, analysisData);

                doseCurveContainers.Add(doseCurveData);
            }

            return doseCurveContainers;
        }

        public IEnumerable<IReportContent> GetReportContentItems()
        {
            // Nothing is yielded until an ID has been assigned. Because GetChartContent returns
            // null when there are no series, the sequence can hold a single null item.
            if (!string.IsNullOrEmpty(_chartContentId))
            {
                yield return GetChartContent(_chartContentId);
            }
        }

        private IReportContent GetChartContent(string id)
        {
            if (ChartContent.Series.Count == 0)
            {
                return null;
            }

            // The threshold line is appended after the data series. The Contains check keeps
            // repeated calls from adding it twice.
            if(_doseSeries != null && !ChartContent.Series.Contains(_doseSeries))
            {
                ChartContent.Series.Add(_doseSeries);
            }

            ChartContent.ID = id;
            // These values come from AddChartContentSeries; reading Value throws if no series ever
            // set the range.
            ChartContent.XMin = ChartXMin.Value;
            ChartContent.XMax = ChartXMax.Value;
            ChartContent.XAxisType = XAxisType;
            ChartContent.YAxisType = YAxisType;
            ChartContent.XAxisTitle = XAxisTitle;
            ChartContent.YAxisTitle = YAxisTitle;
            // Merges the settings' customization, or null when no settings were stored, into the
            // form the helper returns. It is then validated against the 1-based transform number,
            // so tIndex 0 is reported as 1.
            ChartCustomization chartCustomisation = CurveFitHelper.UpdateCustomization(_doseCurveFit?.ChartCustomization, Data.Helpers.CustomizationOriginalTransformType.DoseResponseCurvesTransform, _transform, _processorData);
            CurveFitHelper.ValidateTransformCustomization(chartCustomisation, TransformName, _tIndex + 1);
            ChartContent.ChartCustomization = chartCustomisation;

            return ChartContent;
        }
        #endregion
        
        #region Analysis Control
        public AnalysisControl CreateAnalysisControl(string id)
        {
            // Without any collected series, no control is built and null is returned.
            if (DataSeries.Count < 1) return null;

            ChartCustomization chartCustomisation = CurveFitHelper.UpdateCustomization(_doseCurveFit?.ChartCustomization, Data.Helpers.CustomizationOriginalTransformType.DoseResponseCurvesTransform, _transform, _processorData);

            // A scatter chart with a 4PL fit line and the legend on the west side. Each axis maps
            // Linear to X and any other type to LogX.
            ChartType chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.Scatter,
                LegendPosition = Position.West,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine
                {
                    Type = ChartTypeFitLineType.Value4PLFitLine
                },
                Axis = new[]
                {
                    CurveFitHelper.CreateChartTypeAxis(XAxisType == ChartAxisType.Linear ? ChartTypeAxisType.X : ChartTypeAxisType.LogX, XAxisTitle, chartCustomisation, false, TransformName, _tIndex + 1), 
                    CurveFitHelper.CreateChartTypeAxis(YAxisType == ChartAxisType.Linear ? ChartTypeAxisType.X : ChartTypeAxisType.LogX, YAxisTitle, chartCustomisation, true, TransformName, _tIndex + 1)
                    
                },
                Data = new ChartTypeData { Series = DataSeries.ToArray() }
            };

            // Applied after the chart object exists because the helper works on the built chart.
            CurveFitHelper.AddChartTypeCustomization(chartCustomisation, chart, TransformName, _tIndex + 1);

            return new AnalysisControl
            {
                Chart = chart
            };
        }
        #endregion

        private DoseResponseCurvesData SetAxisType(MatrixTransformAnalysisTransformsTransformSettingsDoseResponseCurves doseSettings)
        {
            // When the settings leave an axis unspecified, X defaults to logarithmic and Y to
            // linear.
            XAxisType = doseSettings.XAxisTypeSpecified ? doseSettings.XAxisType : ChartAxisType.LogX;
            YAxisType = doseSettings.YAxisTypeSpecified ? doseSettings.YAxisType : ChartAxisType.Linear;
            return this;
        }

        private DoseResponseCurvesData SetColours(List<string> colours)
        {
            _uniqueColors = colours;
            return this;
        }

        private DoseResponseCurvesData SetCurves(MatrixTransformAnalysisTransformsTransformSettingsDoseResponseCurves curves, int tIndex)
        {
            _doseCurveFit = curves;
            _tIndex = tIndex;
            return this;
        }

        private DoseResponseCurvesData SetTransforms(MatrixTransformAnalysisTransformsTransform transform,
           IProcessorData processorData)
        {
            _transform = transform;
            _processorData = processorData;
            return this;
        }

        internal string GetNextColour()
        {
            // Pre-increments the cursor, so the calls return indexes 0, 1, 2 in turn. Going past
            // the end of the list throws.
            return _uniqueColors[++_colorIndex];
        }

        #region Analysis Control
        // ReSharper disable once SuggestBaseTypeForParameter
        internal void AddAnalysisControlSeries(List<Point2D<double>> dataPoints, string sampleName)
        {
            // Makes the previously added series visible before the new, hidden one is added. After
            // adding A and then B, A is shown and B stays hidden. This also happens when
            // dataPoints is empty, even though no new series follows.
            if (DataSeries.Count > 0)
            {
                DataSeries.Last().Hidden = false;
                DataSeries.Last().HiddenSpecified = true;
            }
            
            if (dataPoints.Count == 0) return;

            // The name is URL-decoded, so "+" becomes a space and %xx sequences are decoded. The
            // line and the markers share the current colour.
            var series = new ChartTypeDataSeries
            {
                Name = HttpUtility.UrlDecode($"{sampleName}"),
                Type = ChartTypeDataSeriesType.Scatter,
                Hidden = true,
                HiddenSpecified = true,
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Point = dataPoints.Select(point => new ChartTypeDataSeriesPoint
                {
                    X = point.X, Y = point.Y
                }).ToArray(),
                Appearance = new ChartTypeDataSeriesAppearance
                {
                    LineColour = _uniqueColors[_colorIndex],
                    MarkerColour = _uniqueColors[_colorIndex]
                }
            };
            DataSeries.Add(series);
        }

        #endregion
        #region Chart Content
        // ReSharper disable once SuggestBaseTypeForParameter
        internal void AddChartContentSeries(List<Point2D<double>> dataPoints, List<Tuple<double, double>> fitLinePoints, string fitSeriesName, string sampleName)
        {
            // The fit line and the sample's scatter points below both use the current colour, so
            // each curve matches its points. For example, a Y of 0.123456789 is stored as
            // 0.1234568.
            ChartContent.Series.Add(new ReportChartSeries
            {
                Type = ReportChartSeriesType.Line,
                Name = fitSeriesName,
                Hidden = true,
                HiddenSpecified = true,
                Appearance = new ReportChartSeriesAppearance
                {
                    LineColour = _uniqueColors[_colorIndex]
                },
                Point = fitLinePoints.Select(point => new ReportChartSeriesPoint
                {
                    X = point.Item1.SignificantFigures(Decimals),
                    Y = Math.Round(point.Item2, Decimals)
                }).ToArray()
            });

            // The sample name is passed through UnescapeDataString rather than the UrlDecode used
            // for analysis-control series.
            ChartContent.Series.Add(new ReportChartSeries
            {
                Type = ReportChartSeriesType.Scatter,
                Hidden = true,
                HiddenSpecified = true,
                Name = $"{sampleName}".UnescapeDataString(),
                Appearance = new ReportChartSeriesAppearance
                {
                    MarkerColour = _uniqueColors[_colorIndex]
                },
                Point = dataPoints.Select(point => new ReportChartSeriesPoint
                {
                    X = point.X.SignificantFigures(Decimals),
                    Y = Math.Round(point.Y, Decimals)
                }).ToArray()
            });

            // The X range grows over the sample points of every call, and fit-line points are not
            // taken into account. Data spanning 0.1 to 10 followed by data spanning 0.01 to 5
            // leaves a minimum of 0.01 and a maximum of 10. Max and Min throw on an empty
            // dataPoints, which happens after both series have already been added.
            if (!ChartXMax.HasValue || dataPoints.Max(p => p.X) > ChartXMax.Value)
            {
                ChartXMax = dataPoints.Max(p => p.X);
            }

            if (!ChartXMin.HasValue || dataPoints.Min(p => p.X) < ChartXMin.Value)
            {
                ChartXMin = dataPoints.Min(p => p.X);
            }            
        }

        /// <summary>
        /// Draws a flat line at y = titter from ChartXMin to ChartXMax, so at least one
        /// AddChartContentSeries call must come first. Each call replaces the stored line, which
        /// has no colour set and joins ChartContent only in GetChartContent.
        /// </summary>
        internal void AddChartContentHorizontalLine(double titter, string titterName)
        {
            var points = new List<Point2D<double>>
            {
                new Point2D<double>(ChartXMin.Value, titter, false),
                new Point2D<double>(ChartXMax.Value, titter, false)
            };
            _doseSeries = new ReportChartSeries
            {
                Type = ReportChartSeriesType.Line, 
                Name = titterName, 
                Hidden = true, 
                HiddenSpecified = true, 
                Point = points.Select(point => new ReportChartSeriesPoint
                {
                    X = point.X.SignificantFigures(Decimals),
                    Y = Math.Round(point.Y, Decimals)
                }).ToArray()
            };
        }
        #endregion
    }
}
