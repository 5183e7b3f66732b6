using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NormeRex.AnalysisPlugins.Pla;
using NormeRex.AnalysisPlugins.Pla.ReportElementBuilders;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data.Rack;
using NormeRex.Data.Rack.Exceptions;
using NormeRex.Data.Xml;
using Xunit;

namespace NormeRex.Tests
{
    // Parallel-line analysis report over fits made by the curve-fit factory; rack layouts.
    public class AnalysisEngineTests
    {
        public AnalysisEngineTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        private static FitResultInfo FitSample(string name, double ec50)
        {
            double[] dilutions = { 1, 3, 10, 30, 100, 300, 1000 };
            var data = new CurveFitData(dilutions.Select(x =>
                new CurveFitData.CurveFitDataPoint(x, 0.1 + (2.0 - 0.1) / (1 + Math.Pow(x / ec50, -1.2)))));
            var result = CurveFitFactory.Create("4PL", "", data).Fit();
            Assert.True(result.Success, result.ErrorMessage);
            return new FitResultInfo(result, name, "Blue");
        }

        [Fact]
        public void ParallelLineReportOverlaysTheFitsAndTabulatesTheirParameters()
        {
            var elements = MultipleCurveFit.Build(new[] { FitSample("Standard", 50), FitSample("Test", 100) }, "PLA", "Sheet1").ToArray();

            var chart = elements[0];
            Assert.Equal("PLAChart", (string)chart.Attribute("Id"));
            Assert.Equal(1.0, (double)chart.Elements("Axis").First().Attribute("Min"));
            Assert.Equal(4, chart.Element("Data").Elements().Count());

            var table = elements[1];
            Assert.Equal(new[] { "", "Standard", "Test" }, table.Element("Header").Elements("Col").Select(c => c.Value));
            var ec50Row = table.Elements("Row").Single(r => r.Elements("Col").First().Value == "c");
            var reps = ec50Row.Elements("Col").Skip(1).Select(c => c.Elements("Rep").First().Value).ToArray();
            Assert.Equal(50.0, double.Parse(reps[0], CultureInfo.InvariantCulture), 1);
            Assert.Equal(100.0, double.Parse(reps[1], CultureInfo.InvariantCulture), 1);
        }

        [Fact]
        public void ParallelLineReportWithoutFitsFailsWhenBuilt()
        {
            var elements = MultipleCurveFit.Build(new FitResultInfo[0], "PLA");
            Assert.Throws<InvalidOperationException>(() => elements.ToArray());
        }
        private static UserLayoutType Rack(int width, params int[] groups)
        {
            return new UserLayoutType
            {
                Type = LayoutType.Rack,
                TypeSpecified = true,
                LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = width, Height = 1 },
                SampleTypes = new[] { new SampleType { Id = 1, Name = "Sample" }, new SampleType { Id = 2, Name = "Unused" } },
                GroupSequence = new UserLayoutTypeGroupSequence
                {
                    Items = new[] { new SampleGroupSequence { Sample = groups.Select(g => new SampleGroupSequenceSample { TypeId = 1, Group = g, Replicates = 2 }).ToArray() } },
                    ItemsElementName = new[] { ItemsChoiceType.Sample },
                },
            };
        }

        [Fact]
        public void RackLayoutIsSequencedForNoMoreSamplesThanItsGroupsHold()
        {
            var rack = Rack(4, 1, 2, 3);
            rack.SequenceRackLayout(10);
            // three groups of two replicates need 6 vials: two rows of a rack 4 wide
            Assert.Equal(2, rack.LayoutDimensions.Height);
            Assert.Equal(8, rack.SingleLayoutLight.NumPositions);
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 2, 2 }, rack.SingleLayoutLight.LayoutPositions.Select(p => p.TypeId));
        }

        [Fact]
        public void RackLayoutRulesAreEnforced()
        {
            Assert.Throws<InvalidRackException>(() => Rack(4, 1, 3).SequenceRackLayout(4));
            var plate = Rack(4, 1, 2);
            plate.Type = LayoutType.Plate;
            Assert.Throws<ArgumentException>(() => plate.SequenceRackLayout(4));
            Assert.Throws<ArgumentException>(() => Rack(4, 1, 2).SequenceRackLayout(0));
        }
    }
}
