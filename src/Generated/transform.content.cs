/*
 * Builds a report table column whose cells show precomputed values from a transform content item,
 * one value per sample group of the column's Z container. The constructor resolves the content
 * model first: it looks for a report content item whose ID matches the column's transform content
 * ID and whose Z plate index matches the container index. It throws a configuration exception if
 * there is no such item or if that ID is not among the included report content items. It then
 * takes the column's default name from the model and keeps a snapshot of the container's sample
 * groups. BuildCell finds a sample's index in that snapshot and reads the model value at the same
 * index.
 */
using System;
using System.Collections.Generic;
using NormeRex.Analysis.SampleTable;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Linq;
using NormeRex.Data.Layout;

namespace Generated
{
    class TransformReportColumn : ContainerColumnBuilderBase<TransformContentColumn>
    {
        private readonly string _defaultColumnName;

        //The column data model
        private readonly TransformReportContentColumn _columnData;

        private readonly List<SampleInfo> _sampleGroups;

        public TransformReportColumn(
                                ColumnBuilderContext builderContext,
                                TransformContentColumn columnData,
                                int zContainerIndex)
            : base(builderContext, columnData, zContainerIndex)
        {

            // This must run before the next line, because ColumnData reads the field set here. A
            // throw here stops construction.
            _columnData = GetColumnDataModel();

            _defaultColumnName = ColumnData.Name;

            // BuildCell maps a sample to a value by its index in this list, so this order pairs
            // each sample group with an entry of ColumnData.Values.
            _sampleGroups = GeneratorContext
                                            .GetLayout()
                                            .SampleGroups(ZContainerIndex)
                                            .ToList();
        }

        protected override string DefaultColumnName
        {
            get { return _defaultColumnName; }
        }

        private TransformReportContentColumn ColumnData
        {
            get { return _columnData; }
        }

        private List<SampleInfo> SampleGroups
        {
            get { return _sampleGroups; }
        }

        //From a runtime perspective, we cannot proceed if there is no valid calculation
        private TransformReportContentColumn GetColumnDataModel()
        {
            // Both the ID and the Z plate index must match. The as-cast gives null when the
            // matching item is not a TransformReportContentColumn, and that case is handled the
            // same as no match.
            var model = BuilderContext.ReportContent.FirstOrDefault(
                cd => cd.ID == Column.TransformContentId && cd.ZPlateIndex == ZContainerIndex) as TransformReportContentColumn;

            if (model == null)
                throw GetInvalidConfigurationException(
                    $"{Column.TransformContentId} is not a valid transform content ID." );

            // The inclusion check compares item IDs while ignoring case.
            if (!HasIncludedReportReference())
                throw GetInvalidConfigurationException(
                    $"{Column.TransformContentId} transform content item is not included in the report.");

            return model;
        }

        private bool HasIncludedReportReference()
        {
            var config = GeneratorContext.GetConfig();

            var data =
                config.EnumerateIncludedReportContentItems().Any(ri =>
                                string.Equals(ri.ItemId, Column.TransformContentId, StringComparison.OrdinalIgnoreCase));

            return data;
        }

        private InvalidReportContentConfigurationException GetInvalidConfigurationException(string errorMessage)
        {
            // The message gets guidance appended, and the exception carries ReportItemId as its
            // ReportElementId.
            var exception = new InvalidReportContentConfigurationException($"{errorMessage} Please specify the ID of an included transform content item.")
            {
                ReportElementId = ReportItemId
            };

            return exception;
        }

        public override CellProperties BuildCell(ISampleReference sample)
        {
            if (sample == null)
                throw new ArgumentNullException("sample");

            // The index comes from the sample-group snapshot taken at construction, matched
            // against the reference's SampleInfo. It selects the entry of ColumnData.Values at the
            // same position.
            var index = SampleGroups.IndexOf(sample.Sample);

            var data = new Cell(ColumnData.Values[index], false);

            // The cell is marked as calculated, not predefined or raw.
            return CellProperties.GetCalculated(data);
        }
    }
}
