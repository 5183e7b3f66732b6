/*
 * Supplies the starting settings and report layout for a fit step whose curve is read from a file
 * instead of fitted from the layout. The constructor passes its inputs and
 * ClassName.StandardCurveFitFromLibrary to TransformGeneratorBase. The settings override sets only
 * an empty file path, and the report override lists the same ten items as the other fit
 * generators. A private helper can build per-container multiplex concentrations from the shared
 * common settings.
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
    /// Builds a fit that loads its curve from a library file chosen by the user.
    /// </summary>
    internal class StandardCurveFitFromLibraryTransformGenerator : TransformGeneratorBase
    {
        /// <summary>
        /// All inputs are forwarded unchanged; this class looks up no sample type of its own, since
        /// the curve comes from the chosen file.
        /// </summary>
        public StandardCurveFitFromLibraryTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.StandardCurveFitFromLibrary)
        {
        }

        /// <summary>
        /// Unlike the other two fit generators, this sets no fit method, concentrations, axis
        /// titles or out-of-range defaults, so those members keep whatever defaults the settings
        /// class gives them.
        /// </summary>
        protected override object CreateTransformSettingsItem()
        {
            // The path starts empty, so no curve is loaded until the user picks a file.
            return new TransformSettingsStandardCurveFitFromLibrary
            {
                CurveFilePath = string.Empty
            };
        }

        /// <summary>
        /// Uses the same ten report items, in the same order, as the fits computed in place, so the
        /// reports look alike.
        /// </summary>
        protected override TransformReportContent CreateTransformReportContent()
        {
            // Each entry pairs a Name with a TransformContentItemType. Editing a name or moving an
            // entry here without the same change in the other fit generators would make their
            // reports differ.
            return new TransformReportContent
            {
                Item = new[]
                {
                    new TransformContentItem
                    {
                        // The order is the chart, then the evaluation table, then four equation
                        // forms (plain and inverse, each with and without values), then four
                        // tables.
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
        /// Builds one multiplex entry per container, each at the shared start concentration, with
        /// dilution by division by the shared factor.
        /// </summary>
        private object GeneratePlexConcentrations()
        {
            // With n containers, Repeat(0, n) only sets the length, and each Select call builds a
            // new container at DefaultStartConcentration. Zero containers give an empty array, and
            // a negative count makes Repeat throw ArgumentOutOfRangeException.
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
