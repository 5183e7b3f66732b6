namespace NormeRex.Tests
{
    using System.Linq;
    using NormeRex.Analysis.Transforms;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The analysis engine's transforms (NormeRex.Analysis.Transforms): the output matrix a transform starts from,
    /// with the samples it leaves out handled as the protocol's transform settings say.
    /// </summary>
    public class AnalysisTransformsTests
    {
        // A 3 x 2 plate: samples (type 3) at 1 and 3, standards (type 2) at 2 and 5, 4 and 6 unused.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"4\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"1\" />" +
            "<LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        [Theory]
        [InlineData(" ExcludedResults=\"FlaggedWithValue\"", true, true)]
        [InlineData(" ExcludedResults=\"EqualInput\"", true, false)]
        [InlineData("", false, true)]
        public void TransformOutputKeepsExcludedSamplesAsTheSettingsSay(string excludedAttribute, bool keepsValue, bool flagged)
        {
            var layout = (LayoutDetails.Layout)ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout).ToLayoutDetailsBase();
            // The transform's settings as a protocol file holds them: it works on the samples only.
            var settings = ModelSerializer.DeserializeString<TransformSettings>(
                "<TransformSettings Types=\"3\"" + excludedAttribute + " />");
            var excluded = settings.ExcludedResultsSpecified ? settings.ExcludedResults : TransformSettingsExcludedResults.Both;
            var input = new Matrix1D<double>(new[] { 1.0, 2.0, 3.0, 4.0, 5.0, 6.0 }.Select(v => new Position1D<double>(v)));

            var factory = new OutputMatrixFactory(layout, 0, layout.ResolveSampleTypes(settings.Types).ToArray(), excluded);
            var output = factory.Create(input);

            // The samples are left for the transform to calculate.
            Assert.False(output[0][0].HasValue);
            Assert.False(output[2][0].HasValue);
            // The standards, left out, follow ExcludedResults.
            foreach (var standard in new[] { 1, 4 })
            {
                Assert.Equal(keepsValue, output[standard][0].HasValue);
                Assert.Equal(flagged, output[standard][0].IsFlagged);
                if (keepsValue)
                {
                    Assert.Equal(input[standard][0].Value, output[standard][0].Value);
                }
            }
            // Unused positions are flagged with no value whatever the setting.
            Assert.True(output[3][0].IsFlagged);
            Assert.False(output[5][0].HasValue);
        }
    }
}
