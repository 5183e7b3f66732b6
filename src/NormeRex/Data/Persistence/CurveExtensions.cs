/*
 * Turns one transform of a matrix transform analysis into a Curve by checking what kind of
 * settings item the transform carries. Standard curve fit settings and general curve fit settings
 * each build a new Curve: settings are copied across, enums are translated by the nested mapper,
 * and calibration points are taken from the chart's series. Library settings instead load a
 * finished Curve from the file path they hold. Any other settings item gives null. The transform
 * index is one-based, and the fit method must be given before any of these paths is taken.
 */
using System;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence
{
    public static class CurveExtensions
    {
        /// <summary>
        /// Name of the chart series that holds the calibrator points for a general curve fit. The
        /// same text is also stored as the curve's standard sample name, so the general curve
        /// refers to that series by name.
        /// </summary>
        public const string GeneralCurveFitCalibratorsSeriesName = "Calibrators";

        /// <summary>
        /// Entry point of the file. The uTransformIndex argument counts from one, and
        /// factoryFitMethod is checked for every settings kind, including the library-file path
        /// that never uses it.
        /// </summary>
        public static Curve CreateCurve(
            this ChartType chart,
            MatrixTransformAnalysis mta,
            NormeRex.Data.Layout.LayoutDetails.Layout layout,
            int uTransformIndex,
            string factoryFitMethod,
            string factoryWeightMethod,
            string fitMethodDisplayName,
            string equationInverse)
        {
            // With three transforms, index 3 passes this check and reads Transform[2], while index
            // 4 throws here.
            if (mta.Transforms.Transform.Count() < uTransformIndex)
            {
                throw new ArgumentException(string.Format("Transform with index `{0}` is missing.", uTransformIndex));
            }
            // This check runs before the settings kind is known, so a curve loaded from a library
            // file still needs a non-empty fit method.
            if (string.IsNullOrEmpty(factoryFitMethod))
            {
                throw new ArgumentException("FitMethod is missing.");
            }

            // Converts the one-based index to the zero-based position in the list.
            var transform = mta.Transforms.Transform[uTransformIndex - 1];
            var item = transform.Settings.Item;
            var standardCurveFromSettings = item as StandardCurveFitSettings;
            if (standardCurveFromSettings != null)
            {
                return CreateStandardCurve(transform, layout, chart, factoryFitMethod, factoryWeightMethod, fitMethodDisplayName, equationInverse);
            }
            // A library item does not build a curve from settings. The whole Curve comes from the
            // serialized file, and the factory and display arguments play no part.
            var standardCurveFileFromSettings = item as TransformSettingsStandardCurveFitFromLibrary;
            if (standardCurveFileFromSettings != null)
            {
                // The file name was specified, so open the file.
                return ModelSerializer.DeserializeFile<Curve>(standardCurveFileFromSettings.CurveFilePath);
            }
            var generalCurveFitSettings = item as GeneralCurveFitSettings;
            if (generalCurveFitSettings != null)
            {
                return CreateGeneralCurve(transform, chart, factoryFitMethod, factoryWeightMethod, fitMethodDisplayName, equationInverse);
            }
            // Reached when the settings item matches none of the three kinds handled above,
            // including when it is null.
            return null;
        }

        /// <summary>
        /// Builds a curve for a standard curve fit. The item is cast again here and null is
        /// returned on a mismatch, so the method also holds up when called without the dispatch in
        /// CreateCurve.
        /// </summary>
        private static Curve CreateStandardCurve(Transform transform, NormeRex.Data.Layout.LayoutDetails.Layout layout, ChartType chart, string factoryFitMethod, string factoryWeightMethod, string fitMethodDisplayName, string equationInverse)
        {
            var standardCurveFromSettings = transform.Settings.Item as StandardCurveFitSettings;
            if (standardCurveFromSettings == null)
            {
                return null;
            }

            var curve = new Curve();

            // Get standard sample name.
            var standardSampleName = layout.SampleTypes.First(d => d.Id == standardCurveFromSettings.StandardType).Name;
            // Find the relevant chart settings.
            var averageSeries = chart.Data.Series.FirstOrDefault(c => c.Name == "Average");
            // The calibrator series is found by the standard sample type's name from the layout,
            // so a chart without such a series leaves both the colour and the calibrator points
            // empty instead of throwing. By contrast, the First lookup on the layout throws when
            // no sample type has the configured id.
            var calibratorSeries = chart.Data.Series.FirstOrDefault(c => c.Name == standardSampleName);
            var calibratorSeriesColour = calibratorSeries?.Appearance?.MarkerColour;
            // Build the curve from the template form and project settings.
            curve.TransformSettings = new CurveTransformSettings
            {
                // The original settings.
                Units = transform.Settings.Units,
                CalculateFrom = CurveEnumMapper.ToCalculateFrom(standardCurveFromSettings.CalculateFrom),
                FactoryFitMethod = factoryFitMethod,
                FactoryWeightMethod = factoryWeightMethod,
                FitMethodDisplayName = fitMethodDisplayName,
                EquationInverse = equationInverse,
                // Standard settings.
                FitToStandard = CurveEnumMapper.ToFitToStandard(standardCurveFromSettings.FitToStandard),
                WeightInfinityReplacementFiniteMaxFactorSpecified = standardCurveFromSettings.WeightInfinityReplacementFiniteMaxFactorSpecified,
                WeightInfinityReplacementFiniteMaxFactor = standardCurveFromSettings.WeightInfinityReplacementFiniteMaxFactor,
                WeightInfinityResolutionSpecified = standardCurveFromSettings.WeightInfinityResolutionSpecified,
                WeightInfinityResolution = CurveEnumMapper.ToWeightInfinityResolution(standardCurveFromSettings.WeightInfinityResolution),
                // Curve.
                XAxisTitle = standardCurveFromSettings.XAxisTitle,
                XAxisTypeSpecified = standardCurveFromSettings.XAxisTypeSpecified,
                XAxisType = CurveEnumMapper.ToLibraryAxisType(standardCurveFromSettings.XAxisType),
                XTransformSpecified = true,
                XTransform = CurveEnumMapper.ToLibraryFitLogType(standardCurveFromSettings.XTransform),
                YAxisTitle = standardCurveFromSettings.YAxisTitle,
                YAxisTypeSpecified = standardCurveFromSettings.YAxisTypeSpecified,
                YAxisType = CurveEnumMapper.ToLibraryAxisType(standardCurveFromSettings.YAxisType),
                YTransformSpecified = true,
                YTransform = CurveEnumMapper.ToLibraryFitLogType(standardCurveFromSettings.YTransform),
                StandardSampleName = standardSampleName,
                StandardSampleColour = calibratorSeriesColour,
                FitConstraints = standardCurveFromSettings.FitConstraints,
                TransformType = ClassName.StandardCurveFit
            };
            // The calibrator points come from the series named after the standard sample, and the
            // averages come from the series named "Average". Either one may be missing, and then
            // it gives an empty array.
            InitCalibratorPointsData(curve, calibratorSeries, averageSeries);
            return curve;
        }

        /// <summary>
        /// Builds a curve for a general curve fit. It has no standard sample type, so it relies on
        /// the fixed calibrators series, and FitToStandard is always set to Average whatever the
        /// settings say.
        /// </summary>
        private static Curve CreateGeneralCurve(Transform transform, ChartType chart, string factoryFitMethod, string factoryWeightMethod, string fitMethodDisplayName, string equationInverse)
        {
            var generalCurveFitSettings = transform.Settings.Item as GeneralCurveFitSettings;
            if (generalCurveFitSettings == null)
            {
                return null;
            }

            var curve = new Curve();

            // Find the relevant chart settings.
            var calibratorSeries = chart.Data.Series.First(c => c.Name == CurveExtensions.GeneralCurveFitCalibratorsSeriesName);
            // Only one series exists for a general fit, so the same points fill both the
            // calibrator list and the average list.
            var averageSeries = calibratorSeries;
            // No null-conditional is used here. The calibrators series must exist, since First
            // throws otherwise, and it must carry an Appearance.
            var calibratorSeriesColour = averageSeries.Appearance.MarkerColour;
            // Build the curve from the template form and project settings.
            curve.TransformSettings = new CurveTransformSettings
            {
                // The original settings.
                Units = transform.Settings.Units,
                CalculateFrom = CurveEnumMapper.ToCalculateFrom(generalCurveFitSettings.CalculateFrom),
                FactoryFitMethod = factoryFitMethod,
                FactoryWeightMethod = factoryWeightMethod,
                FitMethodDisplayName = fitMethodDisplayName,
                EquationInverse = equationInverse,
                // Standard settings.
                FitToStandard = CurveTransformSettingsFitToStandard.Average,
                WeightInfinityReplacementFiniteMaxFactorSpecified = generalCurveFitSettings.WeightInfinityReplacementFiniteMaxFactorSpecified,
                WeightInfinityReplacementFiniteMaxFactor = generalCurveFitSettings.WeightInfinityReplacementFiniteMaxFactor,
                WeightInfinityResolutionSpecified = generalCurveFitSettings.WeightInfinityResolutionSpecified,
                WeightInfinityResolution = CurveEnumMapper.ToWeightInfinityResolution(generalCurveFitSettings.WeightInfinityResolution),
                // Curve.
                XAxisTitle = generalCurveFitSettings.XAxisTitle,
                XAxisTypeSpecified = generalCurveFitSettings.XAxisTypeSpecified,
                XAxisType = CurveEnumMapper.ToLibraryAxisType(generalCurveFitSettings.XAxisType),
                XTransformSpecified = true,
                XTransform = CurveEnumMapper.ToLibraryFitLogType(generalCurveFitSettings.XTransform),
                YAxisTitle = generalCurveFitSettings.YAxisTitle,
                YAxisTypeSpecified = generalCurveFitSettings.YAxisTypeSpecified,
                YAxisType = CurveEnumMapper.ToLibraryAxisType(generalCurveFitSettings.YAxisType),
                YTransformSpecified = true,
                YTransform = CurveEnumMapper.ToLibraryFitLogType(generalCurveFitSettings.YTransform),
                StandardSampleName = CurveExtensions.GeneralCurveFitCalibratorsSeriesName,
                StandardSampleColour = calibratorSeriesColour,
                FitConstraints = generalCurveFitSettings.FitConstraints,
                TransformType = ClassName.GeneralCurveFit
            };
            // Since both arguments are the same series, Points and AveragePoints hold the same X
            // and Y values. Only AveragePoints also carries the error values.
            InitCalibratorPointsData(curve, calibratorSeries, averageSeries);
            return curve;
        }

        /// <summary>
        /// Replaces the curve's calibration data. A null series or a null point array gives an
        /// empty array, so neither list is ever null.
        /// </summary>
        private static void InitCalibratorPointsData(Curve curve, ChartTypeDataSeries calibratorSeries, ChartTypeDataSeries averageSeries)
        {
            // Each point is copied into a new library data point and not shared with the chart.
            // The error is flagged as present only when it is non-zero. For example, a point with
            // Error 0.25 gets ErrorSpecified true, while Error 0 gets false, so a real zero error
            // cannot be told apart from a missing one.
            curve.CalibrationData = new CurveCalibrationData
            {
                Points = calibratorSeries?.Point?.Select(c => new CurveLibraryDataPoint { X = c.X, Y = c.Y }).ToArray() ?? new CurveLibraryDataPoint[0],
                AveragePoints = averageSeries?.Point?.Select(c => new CurveLibraryDataPoint { X = c.X, Y = c.Y, Error = c.Error, ErrorSpecified = c.Error != 0 }).ToArray() ?? new CurveLibraryDataPoint[0],
            };
        }

        /// <summary>
        /// Translates the analysis-side enums into the curve library's enums. Each mapping tests
        /// for one or a few named values and sends every other value to a fixed fallback, so a
        /// newly added source value maps silently instead of throwing.
        /// </summary>
        private static class CurveEnumMapper
        {
            /// <summary>
            /// Only Average stays Average. Every other source value, whatever it is, becomes
            /// Replicates.
            /// </summary>
            public static CurveTransformSettingsCalculateFrom ToCalculateFrom(CurveFitCalculateFrom calculateFrom)
            {
                if (calculateFrom != CurveFitCalculateFrom.Average)
                {
                    return CurveTransformSettingsCalculateFrom.Replicates;
                }
                return CurveTransformSettingsCalculateFrom.Average;
            }

            /// <summary>
            /// Only a fit to the replicate points is kept as is. Every other value falls back to the
            /// calibrators' averages.
            /// </summary>
            public static CurveTransformSettingsFitToStandard ToFitToStandard(MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard fitToStandard)
            {
                if (fitToStandard != MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points)
                {
                    return CurveTransformSettingsFitToStandard.Average;
                }
                return CurveTransformSettingsFitToStandard.Replicates;
            }

            /// <summary>
            /// Only MaxFiniteMultipliedByFactor becomes ReplaceWithFiniteMax. Every other
            /// resolution becomes Ignore, whatever the replacement factor fields hold.
            /// </summary>
            public static CurveTransformSettingsWeightInfinityResolution ToWeightInfinityResolution(CurveFitWeightInfinityResolution resolution)
            {
                if (resolution != CurveFitWeightInfinityResolution.MaxFiniteMultipliedByFactor)
                {
                    return CurveTransformSettingsWeightInfinityResolution.Ignore;
                }
                return CurveTransformSettingsWeightInfinityResolution.ReplaceWithFiniteMax;
            }

            /// <summary>
            /// Linear is the only value kept as it is. Any other axis type becomes Logarithmic.
            /// </summary>
            public static CurveLibraryChartAxisType ToLibraryAxisType(ChartAxisType axisType)
            {
                if (axisType != ChartAxisType.Linear)
                {
                    return CurveLibraryChartAxisType.Logarithmic;
                }
                return CurveLibraryChartAxisType.Linear;
            }

            /// <summary>
            /// Log10, Log2 and LogN map one to one. Any other log type becomes None, meaning no
            /// transform.
            /// </summary>
            public static CurveLibraryFitLogType ToLibraryFitLogType(CurveFitLogType logType)
            {
                // The three log bases are tested one after another. The order does not matter,
                // since each test is an exact equality check.
                if (logType == CurveFitLogType.Log10)
                {
                    return CurveLibraryFitLogType.Log10;
                }
                if (logType == CurveFitLogType.Log2)
                {
                    return CurveLibraryFitLogType.Log2;
                }
                if (logType == CurveFitLogType.LogN)
                {
                    return CurveLibraryFitLogType.LogN;
                }
                return CurveLibraryFitLogType.None;
            }
        }
    }
}
