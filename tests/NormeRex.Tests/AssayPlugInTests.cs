using System.Linq;
using AssayPlugIns.ReportElements;
using AssayRun;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The assay plug-ins' report elements on the AssayRun results model.
    /// </summary>
    public class AssayPlugInTests
    {
        [Fact]
        public void PercentageCvColumnLeavesFlaggedReplicatesOutAndShowsADashForOneValue()
        {
            var nfo = NumberFormattingOptions.SigFigs(3);
            // Two wells read 10 and 12, the third is flagged (NaN): CV = 100 * 1.414 / 11.
            var group = new ResultEndpointGroup(11, new[] { 10, 12, double.NaN }, new[] { 0, 1, 2 }, 0, nfo);
            var single = new ResultEndpointGroup(10, new[] { 10, double.NaN }, new[] { 3, 4 }, 0, nfo);

            Assert.Equal("12.9", (string)EndpointDataTable.CreateResultEndpointGroupColPCV(group, nfo));
            Assert.Equal("-", (string)EndpointDataTable.CreateResultEndpointGroupColPCV(single, nfo));
        }

        [Fact]
        public void ResultColumnListsEachReplicateOrTheGroupsOwnLabel()
        {
            var nfo = NumberFormattingOptions.DecimalPlaces(1);
            var group = new ResultEndpointGroup(1.25, new[] { 1.5, double.NaN }, new[] { 0, 1 }, 0, nfo);

            var reps = EndpointDataTable.CreateResultEndpointGroupColWithAnyReps(group).Elements("Rep").Select(x => x.Value);
            var label = EndpointDataTable.CreateResultEndpointGroupColWithAnyReps(ResultEndpointGroup.CreateFlagged());

            Assert.Equal(new[] { "1.5", ResultEndpoint.NATEXT }, reps);
            Assert.Equal(ResultEndpoint.FLAGGEDTEXT, label.Value);
            Assert.Empty(label.Elements("Rep"));
        }
    }
}
