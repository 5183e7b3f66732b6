/*
 * Supplies the starting settings and report layout for a curve-fit step whose calibrator points
 * are entered by hand instead of read from the plate layout. The constructor forwards its inputs
 * and ClassName.GeneralCurveFit to TransformGeneratorBase. The two overrides build new objects on
 * every call. Fit-wide values such as BestFitSearch come from the shared common settings, and
 * out-of-range handling comes from TransformGenerationUtility. A private helper can also build
 * per-container multiplex concentrations from the same shared settings.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    /// <summary>
    /// Builds a curve fit from calibrator points typed in by the user rather than taken from the
    /// layout.
    /// </summary>
    internal class GeneralCurveFitTransformGenerator : TransformGeneratorBase
    {
        /// <summary>
        /// The sample types list goes to the base as it is, and this class's own code never looks
        /// up a layout sample type, because its calibrators are literal values.
        /// </summary>
        public GeneralCurveFitTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.GeneralCurveFit)
        {
        }

        /// <summary>
        /// Starts with a four-parameter logistic fit and computes results from Y, with generic axis
        /// titles.
        /// </summary>
        protected override object CreateTransformSettingsItem()
        {
            // The five placeholder points run from (1, 1) to (5, 5) and all lie on the line y = x.
            // X and Y are held as strings. CalculateFrom is set to Average. Unlike the standard
            // fit, no sample type, concentrations or multiplex item are set.
            return new GeneralCurveFitSettings
            {
                FitMethod = FitMethod.Item4PL,
                XAxisTitle = "X",
                YAxisTitle = "Y",
                CalculateFrom = CurveFitCalculateFrom.Average,
                Calibrators = new[]
                {
                    new GeneralCurveFitCalibratorsData
                    {
                        // Each pair holds X then Y; the user replaces these placeholder values.
                        X = "1",
                        Y = "1"
                    },
                    new GeneralCurveFitCalibratorsData
                    {
                        X = "2",
                        Y = "2"
                    },
                    new GeneralCurveFitCalibratorsData
                    {
                        X = "3",
                        Y = "3"
                    },
                    new GeneralCurveFitCalibratorsData
                    {
                        X = "4",
                        Y = "4"
                    },
                    new GeneralCurveFitCalibratorsData
                    {
                        X = "5",
                        Y = "5"
                    },
                },
                BestFitSearch = CommonSettings.BestFitSearch,
                OutOfRange = TransformGenerationUtility.GetDefaultOutOfRangeSettings()
            };
        }

        /// <summary>
        /// The same ten report items as the standard curve fit, in the same order, so both fit
        /// kinds produce reports laid out alike.
        /// </summary>
        protected override TransformReportContent CreateTransformReportContent()
        {
            // Each entry pairs a Name string with a TransformContentItemType. Renaming or moving
            // an entry here without the same change in the other two fit generators would make
            // their reports differ.
            return new TransformReportContent
            {
                Item = new[]
                {
                    new TransformContentItem
                    {
                        // The chart comes first, then one evaluation table, then four equation
                        // forms (plain and inverse, each with and without values), then four
                        // tables ending with best-fit results.
                        Name = "Chart",
                        Type = TransformContentItemType.Chart
                    },
                    new TransformContentItem
                    {
                        Name = "FitEvaluationTable",
                        Type = TransformContentItemType.Table
                    },
                    new TransformContentItem
                    {
                        Name = "FitEquation",
                        Type = TransformContentItemType.Equation
                    },
                    new TransformContentItem
                    {
                        Name = "FitEquationWithValues",
                        Type = TransformContentItemType.Equation
                    },
                    new TransformContentItem
                    {
                        Name = "FitEquationInverse",
                        Type = TransformContentItemType.Equation
                    },
                    new TransformContentItem
                    {
                        Name = "FitEquationInverseWithValues",
                        Type = TransformContentItemType.Equation
                    },
                    new TransformContentItem
                    {
                        Name = "CoefficientsTable",
                        Type = TransformContentItemType.Table
                    },
                    new TransformContentItem
                    {
                        Name = "GoodnessMeasuresTable",
                        Type = TransformContentItemType.Table
                    },
                    new TransformContentItem
                    {
                        Name = "CurveDataTable",
                        Type = TransformContentItemType.Table
                    },
                    new TransformContentItem
                    {
                        Name = "BestFitResultsTable",
                        Type = TransformContentItemType.Table
                    }
                }
            };
        }

        /// <summary>
        /// Builds one multiplex entry per container, each with the shared start concentration,
        /// diluted by dividing by the shared factor.
        /// </summary>
        private object GeneratePlexConcentrations()
        {
            // Enumerable.Repeat only supplies a count. With 3 containers it yields three zeros,
            // and Select turns each one into a container at DefaultStartConcentration, so all
            // three start equal while Factor and Operation are set once for the whole set. A count
            // of zero gives an empty Container array, and a negative count makes Repeat throw
            // ArgumentOutOfRangeException.
            return new MultiplexSettings
            {
                FactorSpecified = true,
                Factor = CommonSettings.DefaultFactor,
                OperationSpecified = true,
                Operation = PlexesOperation.Divide,
                Container = Enumerable.Repeat(0, GetCurrentNumberOfContainers())
                    .Select(_ => new MultiplexSettingsContainer
                    {
                        StartConcentrationSpecified = true,
                        StartConcentration = CommonSettings.DefaultStartConcentration
                    })
                    .ToArray()
            };
        }
    }
}
