/*
 * Builds DoseResponseCurves transforms. The settings factory combines fixed choices, a sample type
 * mapped from the layout and concentrations taken from the shared common settings, and the report
 * override declares four output items.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class DoseResponseCurvesTransformGenerator : TransformGeneratorBase
    {
        public DoseResponseCurvesTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
            : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.DoseResponseCurves)
        {
        }

        protected override object CreateTransformSettingsItem()
        {
            // Every call builds a new settings object; only Type and Doses depend on state, read
            // from the inherited SampleTypes and CommonSettings.
            return new DoseResponseCurvesSettings
            {
                FitMethod = FitMethod.Item4PL,
                Type = $"{TransformInformationHelper.GetLayoutSampleTypeValueOrDefault(SampleTypes, KnownSampleTypes.Unknown)}",
                Doses = CommonSettings.DefaultConcentrations,
                ResponseForDoseCalculation = "1",
                TableSampleIcons = TableSampleIcons.Colors
            };
        }

        protected override TransformReportContent CreateTransformReportContent()
        {
            return new TransformReportContent
            {
                Item = new[]
                {
                    new TransformContentItem
                    {
                        // Four items are declared in this order: the curves table, the fit table,
                        // the curves chart and the DoseResponseCurveDataTables table, so three are
                        // tables and one is a chart.
                        Name = "DoseResponseCurvesTable",
                        Type = TransformContentItemType.Table
                    },
                    new TransformContentItem
                    {
                        Name = "DoseResponseCurvesFitTable",
                        Type = TransformContentItemType.Table
                    },
                    new TransformContentItem
                    {
                        Name = "DoseResponseCurves",
                        Type = TransformContentItemType.Chart
                    },
                    new TransformContentItem
                    {
                        Name = "DoseResponseCurveDataTables",
                        Type = TransformContentItemType.Table
                    }
                }
            };
        }
    }
}
