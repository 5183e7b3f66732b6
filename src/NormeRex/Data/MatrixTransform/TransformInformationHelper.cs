/*
 * Maps transform kinds, fit methods, peak kinds and sample-type codes to settings types and
 * display text, and builds ids and labels for reports, calculation matrices and table items. The
 * lookup tables are static dictionaries filled once when the class is first used; the methods here
 * only read them. The Get methods return null when a key is absent, except the fit-method lookup,
 * which falls back to an empty name. The id builders turn a zero-based zIndex into a one-based
 * suffix. GenerateReportId takes a base name from GetDefaultReportId, and GenerateId then appends
 * the smallest counter not already in the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Holds no state beyond the read-only tables below, and every member is static.
    /// </summary>
    public static class TransformInformationHelper
    {
        /// <summary>
        /// Shared prefix: GetDefaultReportId returns it alone for TransformContentReport, and
        /// GenerateReportTransformContentId puts it before a display name.
        /// </summary>
        private const string TransformContent = "TransformContent";

        /// <summary>
        /// Pairs each transform ClassName with its settings type and, for some entries, a label
        /// such as "Blank Corrected"; entries without a label pass only the type. Several labels
        /// repeat, for example "Average", "Difference" and "Blank Corrected", so a label does not
        /// identify one transform. Keys must stay distinct, because the collection initializer
        /// calls Add. A duplicate key would throw during type initialization and make every member
        /// of this class unusable.
        /// </summary>
        private static readonly Dictionary<ClassName, TransformInformation> TransformsInfo =
            new Dictionary<ClassName, TransformInformation>
            {
                {ClassName.PercentageCV, new TransformInformation(typeof (TransformSettingsPercentageCV), "%CV")},
                {ClassName.Average, new TransformInformation(typeof (TransformSettingsAverage), "Average")},
                {ClassName.Factor, new TransformInformation(typeof (TransformSettingsFactor), "Factored")},
                {ClassName.MatrixExpression, new TransformInformation(typeof (TransformSettingsMatrixExpression))},
                {
                    ClassName.StandardDeviation,
                    new TransformInformation(typeof (TransformSettingsStandardDeviation), "SD")
                },
                {
                    ClassName.DualMatrixExpression,
                    new TransformInformation(typeof (TransformSettingsDualMatrixExpression))
                },
                {
                    ClassName.MatrixDifference,
                    new TransformInformation(typeof (TransformSettingsMatrixDifference), "Difference")
                },
                {
                    ClassName.ClusterAnalysis,
                    new TransformInformation(typeof (TransformSettingsClusterAnalysis), "Cluster Group")
                },
                {ClassName.Median, new TransformInformation(typeof (TransformSettingsMedian), "Median")},
                {ClassName.Variance, new TransformInformation(typeof (TransformSettingsVariance), "Variance")},
                {
                    ClassName.StandardErrorOfMean,
                    new TransformInformation(typeof (TransformSettingsStandardErrorOfMean), "SEM")
                },
                {ClassName.AutoFlag, new TransformInformation(typeof (TransformSettingsAutoFlag))},
                {
                    ClassName.DilutionFactors,
                    new TransformInformation(typeof (TransformSettingsDilutionFactors),
                        "Concentration (x Dil. Factor)")
                },
                {
                    ClassName.XYReductionTotal,
                    new TransformInformation(typeof (TransformSettingsXYReductionTotal), "Total")
                },
                {
                    ClassName.XYReductionAreaUnderCurve,
                    new TransformInformation(typeof (TransformSettingsXYReductionAreaUnderCurve), "Area")
                },
                {ClassName.XYExpression, new TransformInformation(typeof (TransformSettingsXYExpression))},
                {ClassName.XYDualExpression, new TransformInformation(typeof (TransformSettingsXYDualExpression))},
                {
                    ClassName.XYReductionAverage,
                    new TransformInformation(typeof (TransformSettingsXYReductionAverage), "Average")
                },
                {
                    ClassName.XYReductionMaximumSlope,
                    new TransformInformation(typeof (TransformSettingsXYReductionMaximumSlope), "Maximum Slope")
                },
                {
                    ClassName.XYReductionPeak,
                    new TransformInformation(typeof (TransformSettingsXYReductionPeak), "Peak")
                },
                {
                    ClassName.XYReductionPeakFit,
                    new TransformInformation(typeof (TransformSettingsXYReductionPeakFit), "Peak Fit")
                },
                {
                    ClassName.XYReplicatesAverage,
                    new TransformInformation(typeof (TransformSettingsXYReplicatesAverage), "Average")
                },
                {
                    ClassName.XYReplicatesFunction,
                    new TransformInformation(typeof (TransformSettingsXYReplicatesFunction))
                },
                {ClassName.XYFit, new TransformInformation(typeof (TransformSettingsXYFit))},
                {
                    ClassName.ReplicateOutlierRemoval,
                    new TransformInformation(typeof (TransformSettingsReplicateOutlierRemoval))
                },
                {ClassName.XYOutlierRemoval, new TransformInformation(typeof (TransformSettingsXYOutlierRemoval))},
                {
                    ClassName.XYOutlierRemovalForHorizontal,
                    new TransformInformation(typeof (TransformSettingsXYOutlierRemovalForHorizontal))
                },
                {
                    ClassName.StandardCurveFit,
                    new TransformInformation(typeof (StandardCurveFitSettings), "Concentration")
                },
                {ClassName.GeneralCurveFit, new TransformInformation(typeof (GeneralCurveFitSettings))},
                {
                    ClassName.StandardCurveFitFromLibrary,
                    new TransformInformation(typeof (TransformSettingsStandardCurveFitFromLibrary), "Concentration")
                },
                {
                    ClassName.BlankCorrection,
                    new TransformInformation(typeof (TransformSettingsBlankCorrection), "Blank Corrected")
                },
                {ClassName.XYReductionXAtY, new TransformInformation(typeof (TransformSettingsXYReductionXAtY), "X")},
                {
                    ClassName.XYReductionXBetweenY,
                    new TransformInformation(typeof (TransformSettingsXYReductionXBetweenY), "Difference")
                },
                {ClassName.XYReductionYAtX, new TransformInformation(typeof (TransformSettingsXYReductionYAtX), "Y")},
                {
                    ClassName.XYReductionFunction,
                    new TransformInformation(typeof (TransformSettingsXYReductionFunction))
                },
                {
                    ClassName.XYBlankCorrection,
                    new TransformInformation(typeof (TransformSettingsXYBlankCorrection), "Blank Corrected")
                },
                {ClassName.Percentage, new TransformInformation(typeof (TransformSettingsPercentage), "%")},
                {
                    ClassName.XYReductionFitParameter,
                    new TransformInformation(typeof (TransformSettingsXYReductionFitParameter))
                },
                {ClassName.DoseResponseCurves, new TransformInformation(typeof (DoseResponseCurvesSettings), "Dose")},
                {ClassName.PositionExpression, new TransformInformation(typeof (PositionExpressionSettingsData))},
                {ClassName.XYJoin, new TransformInformation(typeof (TransformSettingsXYJoin))},
                {
                    ClassName.XYBaselineCorrection,
                    new TransformInformation(typeof (TransformSettingsXYBaselineCorrection), "Corrected")
                },
                {
                    ClassName.ExpressionBySampleType,
                    new TransformInformation(typeof (TransformSettingsExpressionBySampleType))
                },
                {
                    ClassName.ExpressionBySampleGroup,
                    new TransformInformation(typeof (MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup))
                },
                {
                    ClassName.ExpressionBySampleReplicates,
                    new TransformInformation(typeof (TransformSettingsExpressionBySampleReplicates))
                },
                {ClassName.ScanFlag, new TransformInformation(typeof (TransformSettingsScanFlag))},
                {
                    ClassName.ScanBlankCorrection,
                    new TransformInformation(typeof (TransformSettingsScanBlankCorrection), "Blank Corrected")
                },
                {
                    ClassName.ScanReductionAverage,
                    new TransformInformation(typeof (TransformSettingsScanReductionAverage), "Average")
                },
                {
                    ClassName.ScanReductionMedian,
                    new TransformInformation(typeof (TransformSettingsScanReductionMedian), "Median")
                },
                {
                    ClassName.ScanReductionCount,
                    new TransformInformation(typeof (TransformSettingsScanReductionCount), "Count")
                },
                {
                    ClassName.ScanReductionPeak,
                    new TransformInformation(typeof (TransformSettingsScanReductionPeak), "Peak")
                },
                {
                    ClassName.ScanReductionPercentageCV,
                    new TransformInformation(typeof (TransformSettingsScanReductionPercentageCV), "%CV")
                },
                {
                    ClassName.ScanReductionStandardDeviation,
                    new TransformInformation(typeof (TransformSettingsScanReductionStandardDeviation), "SD")
                }
            };

        /// <summary>
        /// Readable names for FitMethod values, read by GetFitMethodDescription. A value missing
        /// here gives an empty name rather than an error.
        /// </summary>
        private static readonly Dictionary<FitMethod, string> FitMethodDescriptions = new Dictionary<FitMethod, string>
        {
            {FitMethod.AutoSmoothedSpline, "Auto Smoothed Spline"},
            {FitMethod.BoilingCurve, "Boiling Curve"},
            {FitMethod.CubicRegression, "Cubic Regression"},
            {FitMethod.CubicSplineAkima, "Cubic Spline Akima"},
            {FitMethod.CubicSplineNatural, "Cubic Spline Natural"},
            {FitMethod.CubicSplineSmoothed, "Cubic Spline Smoothed"},
            {FitMethod.CubicSplineSmoothing, "Cubic Spline Smoothing"},
            {FitMethod.Exponential, "Exponential"},
            {FitMethod.ExponentialBasic, "Exponential Basic"},
            {FitMethod.ExponentialDecay, "Exponential Decay"},
            {FitMethod.ExponentialHalfLife, "Exponential Half Life"},
            {FitMethod.FallingExponential, "Falling Exponential"},
            {FitMethod.Gaussian, "Gaussian"},
            {FitMethod.Item4PL, "4PL"},
            {FitMethod.Item5PL, "5PL"},
            {FitMethod.LangmuirAdsorptionIsotherm, "Langmuir Adsorption Isotherm"},
            {FitMethod.LinearRegression, "Linear Regression"},
            {FitMethod.MichaelisMenten, "Michaelis-Menten"},
            {FitMethod.PointToPoint, "Point-to-Point"},
            {FitMethod.PolynomialOrder4Regression, "Polynomial Order 4 Regression"},
            {FitMethod.PolynomialOrder5Regression, "Polynomial Order 5 Regression"},
            {FitMethod.Power, "Power"},
            {FitMethod.PowerCurveWithIntercept, "Power Curve With Intercept"},
            {FitMethod.QuadraticRegression, "Quadratic Regression"},
            {FitMethod.QuarticRegression, "Quartic Regression"},
            {FitMethod.QuinticRegression, "Quintic Regression"},
            {FitMethod.BestFit, "Best Fit"},
            {FitMethod.Custom, "Custom Fit"}
        };

        /// <summary>
        /// Lower-case words for the two peak kinds, which suits use in the middle of a sentence.
        /// GetPeakDescription returns null for any other ReductionPeaks value.
        /// </summary>
        private static readonly Dictionary<ReductionPeaks, string> PeakDescription = new Dictionary<ReductionPeaks, string>
        {
            {ReductionPeaks.Max, "maximum"},
            {ReductionPeaks.Min, "minimum"}
        };

        /// <summary>
        /// Sample types keyed by integer code, starting at 2. Any code outside 2 to 5 has no
        /// default name.
        /// </summary>
        private static readonly Dictionary<int, string> DefaultSampleTypesList = 
            new Dictionary<int, string>()
            {

                { 2, "Standard" },
                { 3, "Blank" },
                { 4, "Control" },
                { 5, "Unknown" }
            };

        public static Dictionary<int, string> DefaultSampleTypes
        {
            // Hands out the same dictionary instance that GetDefaultSampleTypeName reads.
            get { return DefaultSampleTypesList; }
        }

        public static TransformInformation GetTransformInformation(ClassName className)
        {
            TransformInformation transformInformation;
            // TryGetValue avoids the KeyNotFoundException an indexer would raise, so an unmapped
            // ClassName yields null and callers must check for it.
            return TransformsInfo.TryGetValue(className, out transformInformation) ? transformInformation : null;
        }

        public static string GetDefaultSampleTypeName(int value)
        {
            string name;
            // For example, 3 gives "Blank", while 1 or 6 give null.
            return DefaultSampleTypes.TryGetValue(value, out name) ? name : null;
        }


        public static string GetFitMethodDescription(FitMethod fitMethod, Method method = null)
        {
            string fitMethodName;
            // A fit method absent from the table falls back to an empty string, and the switch
            // below still wraps that empty name for BestFit and Custom.
            var name = FitMethodDescriptions.TryGetValue(fitMethod, out fitMethodName)
                ? fitMethodName
                : string.Empty;

            switch (fitMethod)
            {
                // For example, BestFit gives "the Best Fit curve", while other listed methods
                // return their table name unchanged.
                case FitMethod.BestFit:
                    return $"the {name} curve";
                case FitMethod.Custom:
                    // The null-conditional lets method be null. With no method or an empty
                    // Expression the result is just "Custom Fit"; with an Expression of "a*x+b" it
                    // is "Custom Fit (a*x+b)".
                    return string.IsNullOrEmpty(method?.Expression) ? name : $"{name} ({method.Expression})";
                default:
                    return name;
            }

        }

        public static string GetPeakDescription(ReductionPeaks peak)
        {
            // ContainsKey is checked first, so an unknown value returns null instead of throwing.
            // For example, Max gives "maximum".
            return !PeakDescription.ContainsKey(peak) ? null : PeakDescription[peak];
        }

        public static string GetDefaultReportId<T>()
        {
            // Two report types get fixed ids instead of the name-derived id built below.
            if (typeof (T) == typeof (TransformContentReport))
            {
                return TransformContent;
            }

            if (typeof (T) == typeof (CurveOverlayReport))
            {
                return "CurveOverlay";
            }

            var typeName = typeof (T).Name;
            var reportKey = "Report";

            // Strips a trailing "Report" from the type name, so a type named SummaryReport gives
            // "Summary". A name without that suffix is returned unchanged.
            return !typeName.EndsWith(reportKey) ? typeName : typeName.Substring(0, typeName.Length - reportKey.Length);
        }

        public static string GenerateReportTransformContentId(ClassName className, int zIndex)
        {
            // Reads DisplayName from TransformsInformation.DictionaryInfo, not from TransformsInfo
            // above. It removes spaces and en dashes, then appends the one-based position. For
            // example, a display name of "Blank Corrected" with zIndex 0 gives
            // "TransformContentBlankCorrected1".
            return
                $"{TransformContent}{TransformsInformation.DictionaryInfo[className].DisplayName.Replace(" ", "").Replace("–", "")}{zIndex + 1}";                
        }

        public static string GenerateCalcMatrixId(int zIndex)
        {
            // For example, zIndex 0 gives "Calc1". The + 1 makes the id one-based, like the other
            // generators here.
            return $"Calc{zIndex + 1}";
        }

        public static string GenerateReportId<T>(IList<string> ids)
        {
            // Only exact matches of the base name plus a number are skipped, so ids for other
            // report types in the list do not move this counter.
            var reportId = GetDefaultReportId<T>();
            return GenerateId(ids, reportId);
        }

        public static string GenerateTableItemDescription(string tableItemType, int? zIndex)
        {
            // A null zIndex counts as 0. So ("Table", null) gives "Table #1" and ("Table", 2)
            // gives "Table #3".
            return $"{tableItemType} #{zIndex.GetValueOrDefault() + 1}";
        }

        public static int GetLayoutSampleTypeValueOrDefault(IReadOnlyList<int> typeValues, int currentType)
        {
            // FirstOrDefault returns currentType when the list holds it and 0 otherwise, so 0
            // serves as the not-found marker.
            var value = typeValues.FirstOrDefault(t => t == currentType);
            // When there is no match, the first listed type is used. For example, with the list
            // [2, 4], a currentType of 5 gives 2 and a currentType of 4 gives 4. A currentType of
            // 0 also lands here, and an empty list leaves the result at 0.
            if (value == 0)
            {
                if (typeValues.Count > 0)
                {
                    value = typeValues[0];
                }
            }
            return value;
        }

        private static string GenerateId(IList<string> ids, string text)
        {
            // The counter starts at 0 and is raised before the first test, so numbering begins at
            // 1.
            var item = 0;
            string s;
            // Tries text1, text2 and so on until a candidate is not in ids. For example, with ids
            // "Report1" and "Report3" the result is "Report2", so gaps are filled before higher
            // numbers. The list is only read here, so calling again with the same list returns the
            // same id until the caller adds it.
            do
            {
                item++;
                s = $"{text}{item}";
            } while (ids.Contains(s));

            return s;
        }
    }
}
