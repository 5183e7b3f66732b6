using System.Linq;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.LayoutGrid.Helpers;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The doses the Analysis program's dose response curves editor
    /// (DoseResponseCurvesEditor, a WPF screen) shows in its dose grid for a transform doing its doses by containers:
    /// DRCSerializer lays the common doses out on the chosen sample types' groups and puts the saved uncommon
    /// doses back in their positions.
    /// </summary>
    public class AnalysisScreensDosesTests
    {
        // 2 x 2 plates: a standard in one group of two replicates, then an unknown and a blank (not dosed).
        private static LayoutDetails.Layout Plates(int count) => new LayoutDetails.Layout(
            new[]
            {
                new SampleType { Id = 2, Name = "Standard", Colour = "Red" },
                new SampleType { Id = 3, Name = "Blank", Colour = "Gray" },
                new SampleType { Id = 5, Name = "Unknown", Colour = "Blue" },
            },
            2, 2,
            Enumerable.Range(0, count).Select(_ => new LayoutDetails.Container(new[]
            {
                new LayoutDetails.SampleInfo(2, 1), new LayoutDetails.SampleInfo(2, 1),
                new LayoutDetails.SampleInfo(5, 1), new LayoutDetails.SampleInfo(3, 1),
            })).ToArray());

        private static Containers<double> Measured(int count) => new Containers<double>(
            Enumerable.Range(0, count).Select(_ => new Container<double>(
                new Matrix1D<double>(Enumerable.Range(0, 4).Select(p => new Position1D<double>(0.5))))));

        private static UncommonDosesSettingsDataContainer Saved(int num, double value, string positions) =>
            new UncommonDosesSettingsDataContainer
            {
                Num = num,
                Dose = new[] { new UncommonDosesSettingsDataContainerDose { Value = value, Positions = positions } },
            };

        private static double[] Doses(Container<double> container) =>
            ((Matrix1D<double>)container[0]).Select(position => position[0].Value).ToArray();

        [Fact]
        public void TheEditorShowsTheCommonDosesOnTheGroupsWithTheSavedUncommonDosesInTheirPositions()
        {
            // (With more than one plate the shared container comes first, merged by MergeContainers, whose
            // class holds WPF lambdas: not run under Mono.)
            double[] common = { 10, 20 };
            var saved = new UncommonDosesSettingsData
            {
                UseCommonContainer = false,
                Container = new[] { Saved(-1, 5, "1"), Saved(1, 7, "2,4,9"), Saved(2, 9, "1") },
            };

            var doses = DRCSerializer.GetDosesData(Plates(1), Measured(1), saved, new[] { 2 }, common);

            // The standard's replicates take the common doses in turn, other positions 1; one plate reads only Num 1,
            // and a position past the plate is passed over.
            Assert.Equal(new double[] { 10, 7, 1, 7 }, Doses(doses.Containers.Single()));
            Assert.False(doses.UseCommonContainer);
            Assert.Same(common, doses.CommonDoses);
            Assert.Null(DRCSerializer.GetDosesData(null, Measured(1), saved, new[] { 2 }, common));
        }
    }
}
