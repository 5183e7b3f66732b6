using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.ViewModels;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The positions a transform editor's selected table row flashes on the Analysis
    /// program's plate preview (the previewer over the plate control and the plate canvas, WPF): the row's group where
    /// the table counts layout groups, the row's replicate in each group where it counts replicates.
    /// </summary>
    public class PlatePreviewTests
    {
        [Fact]
        public void A_row_flashes_its_group_or_its_replicate_in_each_group()
        {
            // 4 x 2: standard groups 1 and 2 (two replicates each), a blank group, two unused wells.
            var layout = new LayoutDetails.Layout(
                new[] { new SampleType { Id = 3, Name = "Standard" }, new SampleType { Id = 4, Name = "Blank" } },
                4, 2,
                new[]
                {
                    new LayoutDetails.Container(new[]
                    {
                        new LayoutDetails.SampleInfo(3, 1), new LayoutDetails.SampleInfo(3, 1),
                        new LayoutDetails.SampleInfo(3, 2), new LayoutDetails.SampleInfo(3, 2),
                        new LayoutDetails.SampleInfo(4, 1), new LayoutDetails.SampleInfo(4, 1),
                        new LayoutDetails.SampleInfo(1, 0), new LayoutDetails.SampleInfo(1, 0),
                    }),
                });

            Assert.Equal(new uint[] { 3, 4 },
                PlatePreviewPositions.OfType(layout, 0, 3, 2, LayoutRowCountMeaning.LayoutGroups, 1).ToArray());
            Assert.Equal(new uint[] { 2, 4 },
                PlatePreviewPositions.OfType(layout, 0, 3, 2, LayoutRowCountMeaning.LayoutMaxReplicates, 1).ToArray());
            Assert.Empty(PlatePreviewPositions.OfType(layout, 0, 3, -1, LayoutRowCountMeaning.LayoutGroups, 1));
        }
    }
}
