using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using Xunit;

namespace NormeRex.Tests
{
    // Issue 4 (176): pad text (the plate reader's text pasted into the pad) parsed by PmcExtensions.Parse into PMC
    // containers and formatted back by PmcExtensions.Format; the waiters that read pad text through it.
    public class PmcTextTests
    {
        private static SupportedMeasurements EndpointAndKinetic()
        {
            return new SupportedMeasurements(new[]
            {
                new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint },
                new Matrix { Id = "Raw2", Name = "Kinetic read", Type = MatrixType.Kinetics },
            }, 3, 2);
        }

        private const string TwoPlates =
            "Plate 1\n" +
            "Absorbance\n" +
            "0.125 0.25 0.5\n" +
            "1 - 2.75\n" +
            "Kinetic read\n" +
            "A1 1.5 2.5 3.5\n" +
            "B3 4 5 6\n" +
            "Plate 2\n" +
            "Absorbance\n" +
            "10 20 30\n" +
            "40 50 60\n" +
            "Kinetic read\n" +
            "A2 7 8\n";

        [Fact]
        public void PadTextParsesIntoContainersAndFormatsBack()
        {
            var containers = PmcExtensions.Parse(TwoPlates, EndpointAndKinetic(), (LayoutDetails.BaseLayout)null);

            Assert.Equal(2, containers.Count);
            Assert.Equal(new[] { "Absorbance", "Kinetic read" }, containers.NamesOfMatrices);
            var endpoint = (Matrix1D<double>)containers[0][0];
            Assert.Equal(6, endpoint.NumPositions);
            Assert.Equal(0.25, endpoint[1][0].Value);
            Assert.False(endpoint[4][0].HasValue);
            Assert.Equal(2.75, endpoint[5][0].Value);
            var kinetic = (Matrix1D<double>)containers[0][1];
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, kinetic[0].Select(p => p.Value));
            Assert.Equal(new[] { 4.0, 5, 6 }, kinetic[5].Select(p => p.Value));
            Assert.Empty(kinetic[1]);
            Assert.Equal(new[] { 7.0, 8 }, ((Matrix1D<double>)containers[1][1])[1].Select(p => p.Value));

            var text = containers.Format(EndpointAndKinetic());

            Assert.Equal(TwoPlates.Trim(), text.Replace("\r\n", "\n"));
            var again = PmcExtensions.Parse(text, EndpointAndKinetic(), (LayoutDetails.BaseLayout)null);
            Assert.Equal(containers.NamesOfMatrices, again.NamesOfMatrices);
            Assert.Equal(60.0, ((Matrix1D<double>)again[1][0])[5][0].Value);
        }

        [Fact]
        public void MalformedPadTextIsRefused()
        {
            // A garbled value line is read as the name of a third matrix, which the first plate does not have
            var text = TwoPlates.Replace("10 20 30", "10 2O 30");

            var error = Assert.Throws<PmcParserException>(() => PmcExtensions.Parse(text, EndpointAndKinetic(), (LayoutDetails.BaseLayout)null));

            Assert.Equal("The input does not contain a valid data. Every plate must contain the same count of matrices!", error.Message);
        }
    }
}
