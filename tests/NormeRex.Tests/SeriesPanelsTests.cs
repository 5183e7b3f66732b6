using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Layout;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The rules beneath the series panels (sample data, plate concentrations, expression by sample group;
    /// WPF, found by the property editor through a property's CustomControlClass) and the series table editor's
    /// extensions that lay their table out: the rows the layout context builds for a panel's settings, and the
    /// expressions the group expression panel stores through EBSGSerializer and MtaSerializer, as the
    /// expression-by-sample-group transform reads them.
    /// </summary>
    public class SeriesPanelsTests
    {
        // Two 2 x 2 plates: a standard (calibrator) in two groups on both, two unknowns on the first, one unknown and a
        // blank on the second.
        private static LayoutDetails.Layout TwoPlates() => new LayoutDetails.Layout(
            new[]
            {
                new SampleType { Id = 2, Name = "Standard", Colour = "Red" },
                new SampleType { Id = 3, Name = "Blank", Colour = "Gray" },
                new SampleType { Id = 5, Name = "Unknown", Colour = "Blue" },
            },
            2, 2,
            new[]
            {
                new LayoutDetails.Container(new[] { Sample(2, 1), Sample(2, 2), Sample(5, 1), Sample(5, 2) }),
                new LayoutDetails.Container(new[] { Sample(2, 1), Sample(2, 2), Sample(5, 1), Sample(3, 1) }),
            });

        private static LayoutDetails.SampleInfo Sample(int typeId, int group) => new LayoutDetails.SampleInfo(typeId, group);

        [Fact]
        public void GroupExpressionsStoredByThePanelReadBackOnePerSampleGroupNamedAsTheTransformNamesThem()
        {
            var layout = TwoPlates();
            var serializer = new EBSGSerializer(layout, 2, "2,5");

            // Standards keep their names on both plates; the unknown of the second plate goes on from the first's.
            Assert.Equal(new[] { "Standard1", "Standard2", "Unknown1", "Unknown2", "Unknown3" }, serializer.SampleNames);
            Assert.Equal(new[] { "Red", "Red", "Blue", "Blue", "Blue" }, serializer.SampleColors);
            Assert.Equal("Unknown3", layout.GetSampleName(Sample(5, 1), 1, false, null));

            string[] expressions = { "x", "x*2", "x/2", "x+1", "log(x)" };
            string stored = MtaSerializer.SerializeItems(serializer.Serialize(expressions).ToArray(), "Expression");

            Assert.Contains("SampleGroup=\"Unknown3\"", stored);
            var read = MtaSerializer.DeserializeItems<TransformSettingsExpressionBySampleGroupExpression>(stored);
            Assert.Equal(expressions, new EBSGSerializer(layout, 2, "2,5").Deserialize(read));
        }

        [Fact]
        public void StoredExpressionsAreReadAsTheTransformReadsThemAndGroupsWithoutOneGetX()
        {
            var serializer = new EBSGSerializer(TwoPlates(), 2, null);
            var stored = new[]
            {
                new TransformSettingsExpressionBySampleGroupExpression { SampleGroup = "Standard1,Unknown3", Value = "x*10" },
                new TransformSettingsExpressionBySampleGroupExpression { SampleGroup = "Standard1", Value = "" },
                new TransformSettingsExpressionBySampleGroupExpression { SampleGroup = "Unknown1", Value = "x+5" },
                new TransformSettingsExpressionBySampleGroupExpression { SampleGroup = "Unknown3", Value = "x-1" },
            };

            // No types named: all the used types of the layout, in its order.
            Assert.Equal(new[] { "Standard1", "Standard2", "Blank1", "Unknown1", "Unknown2", "Unknown3" }, serializer.SampleNames);
            Assert.Equal(new[] { "x*10", "x", "x", "x+5", "x", "x-1" }, serializer.Deserialize(stored));
            Assert.Equal(Enumerable.Repeat("x", 6), serializer.Deserialize(null));
            Assert.Empty(new EBSGSerializer(null, 1, null).SampleNames);
        }

        [Fact]
        public void PanelSettingsGiveTheEditorOneRowPerLayoutGroupAndTheDoseReplicateOptions()
        {
            var details = ParamTableDetails.Parse("NameTitle=Sample;DataTitle=Dose;DataType=DoseReplicateSampleTableData;SampleTypes=5;RowCount=LayoutGroups");

            // The rows the editor's layout context builds with no current values (StringArrayHolder.Names unset).
            var rows = new TableDataBuilder().Build(new SampleDataContextSlim(TwoPlates(), 2), details, null);

            Assert.Equal(assaySectionParamTableDataType.DoseReplicateSampleTableData, details.Type);
            Assert.Equal(3, rows.Values.Length);
            Assert.Null(rows.Name);
        }
    }
}
