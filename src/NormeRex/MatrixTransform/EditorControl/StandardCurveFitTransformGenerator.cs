/*
 * Supplies the starting settings and report layout for a curve fit built from the standards placed
 * on the plate. The constructor passes its inputs and ClassName.StandardCurveFit to
 * TransformGeneratorBase. The settings override takes the standard sample type from the layout
 * lookup, and the concentrations and best-fit search from the shared common settings. It adds
 * per-container multiplex concentrations from GeneratePlexConcentrations only when the supported
 * measurements use plex containers. The report override fixes ten report items in display order.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    /// <summary>
    /// Builds a standard-curve fit using the layout's standards and the shared concentrations.
    /// </summary>
    internal class StandardCurveFitTransformGenerator : TransformGeneratorBase
    {
        public StandardCurveFitTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.StandardCurveFit)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // StandardType comes from GetLayoutSampleTypeValueOrDefault with
            // KnownSampleTypes.Standard as its default argument. When UsePlexContainers is false,
            // Item is null; when it is true, Item holds the MultiplexSettings from
            // GeneratePlexConcentrations. Only the X axis gets a title here.
            return new StandardCurveFitSettings
            {
                FitMethod = FitMethod.Item4PL,
                StandardType = TransformInformationHelper.GetLayoutSampleTypeValueOrDefault(SampleTypes, KnownSampleTypes.Standard),
                Concentrations = CommonSettings.DefaultConcentrations,
                XAxisTitle = "Concentration",
                Item = SupportedMeasurements.UsePlexContainers ? GeneratePlexConcentrations() : null,
                CalculateFrom = CurveFitCalculateFrom.Average,
                BestFitSearch = CommonSettings.BestFitSearch,
                OutOfRange = TransformGenerationUtility.GetDefaultOutOfRangeSettings()
            };
        }

        /// <summary>
        /// These ten items set both what the report shows and the order it shows them in; each name
        /// must match an item the renderer knows.
        /// </summary>
        protected override TransformReportContent CreateTransformReportContent()
        {
            // Each entry pairs a Name with a TransformContentItemType. The general fit and the fit
            // from library list the same names in the same order, so a change here needs the same
            // change there to keep the reports alike.
            return new TransformReportContent
            {
                Item = new[]
                {
                    new TransformContentItem
                    {
                        // The order is chart, evaluation table, four equation forms (plain and
                        // inverse, each with and without values), coefficients, goodness measures,
                        // curve data and best-fit results.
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
        /// Builds one container entry per container, each starting at the shared start
        /// concentration, with successive values divided by the shared factor.
        /// </summary>
        private object GeneratePlexConcentrations()
        {
            // This is called from CreateTransformSettingsItem only when plex containers are in
            // use. Repeat(0, n) fixes the length: with 4 containers, Select yields four entries,
            // each with StartConcentration set to DefaultStartConcentration. Factor and Divide are
            // stored once for the whole set, not per container. Zero containers give an empty
            // array, and a negative count makes Repeat throw ArgumentOutOfRangeException.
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
