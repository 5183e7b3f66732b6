namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Persistence;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Controls;
    using NormeRex.Desktop.LayoutGrid;
    using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
    using Xunit;

    /// <summary>
    /// The logic beneath the measurements editor (MeasurementsEditor; WPF, which Mono cannot load): its pad
    /// view's text in the decimal separator chosen in the editor (the culture override it sets around formatting and
    /// parsing), the size of the plate grid it draws the selected container's matrices in (the layout grid), and the
    /// container IDs tab's list (ContainerCollection over the editor as its IContainerSelector; both internal, so the
    /// test reaches them by name and stands in for the editor with a proxy of the interface).
    /// </summary>
    public class MeasurementsEditorTests
    {
        private static SupportedMeasurements Endpoint()
        {
            return new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, 3, 2);
        }

        [Fact]
        public void PadViewTextTakesTheChosenDecimalSeparatorBothWays()
        {
            // The editor's combo index 2 is ",": its culture copy gets that separator for the pad view's text
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            var containers = PmcExtensions.Parse("Plate 1\nAbsorbance\n0.125 0.25 0.5\n1 2 2.75", Endpoint(), (LayoutDetails.BaseLayout)null);
            try
            {
                PmcExtensions.SetFormatterLocalCultureOverride(culture);
                var text = containers.Format(Endpoint(), false, ExportType.LocalCultureFormatted, false);
                Assert.Contains("0,125", text);
                Assert.DoesNotContain("0.125", text);

                // The text typed back into the pad view is read in the same separator
                PmcExtensions.SetParserLocalCultureOverride(culture);
                var parsed = PmcExtensions.Parse(text.Replace("2,75", "3,5"), Endpoint(), (LayoutDetails.BaseLayout)null, null, false, true);
                var matrix = (Matrix1D<double>)parsed[0][0];
                Assert.Equal(new[] { 0.125, 0.25, 0.5, 1, 2, 3.5 }, matrix.Select(position => position[0].Value));
            }
            finally
            {
                PmcExtensions.SetFormatterLocalCultureOverride(null);
                PmcExtensions.SetParserLocalCultureOverride(null);
            }
        }

        [Fact]
        public void PlateGridPositionsAreAsLargeAsTheShownScanPositions()
        {
            // A scan of 3 x 3 points a well on a 2 x 1 plate: the grid holds one matrix of 2 x 1 positions of 3 x 3 cells
            var scan = new SupportedMeasurements(new[] { new Matrix { Id = "Raw", Name = "Scan", Type = MatrixType.Scan } }, 2, 1);
            var containers = PmcExtensions.Parse("Indices X:3;Y:0.5:+0.5:3;Units:mm\nA1 1 2 3 4 5 6 7 8 9\nA2 1 2 3 4 5 6 7 8 9", scan, (LayoutDetails.BaseLayout)null);
            var shown = new LayoutVisualDataSelector<double>(containers).SelectData(0, null).ToArray();

            var size = GridContentSizeExtensions.CreateContentSize<double>(containers, shown, 2, 1);

            Assert.Equal(new[] { 1, 2, 1, 2, 3, 3 }, new[] { size.MatricesCount, size.MatrixWidth, size.MatrixHeight, size.PositionsCount, size.PositionWidth, size.PositionHeight });

            // Endpoint values take one cell a position
            var endpoint = PmcExtensions.Parse("Absorbance\n1 2 3\n4 5 6", Endpoint(), (LayoutDetails.BaseLayout)null);
            var endpointSize = GridContentSizeExtensions.CreateContentSize<double>(endpoint, new LayoutVisualDataSelector<double>(endpoint).SelectData(0, null).ToArray(), 3, 2);
            Assert.Equal(new[] { 1, 6, 1, 1 }, new[] { endpointSize.MatricesCount, endpointSize.PositionsCount, endpointSize.PositionWidth, endpointSize.PositionHeight });
        }

        /// <summary>The editor's side of the container IDs tab: its IDs, its subset text and what the list selects back.</summary>
        private sealed class EditorSide : RealProxy
        {
            public SupportedMeasurements Measurements;
            public IEnumerable<string> ContainerIds;
            public string ContainerSubset;

            public EditorSide(Type selectorType) : base(selectorType)
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                object result = null;
                switch (call.MethodName)
                {
                    case "get_SupportedMeasurements": result = Measurements; break;
                    case "get_ContainerIDs": result = ContainerIds; break;
                    case "get_ContainerSubset": result = ContainerSubset; break;
                    case "SelectContainers":
                        ContainerIds = (IEnumerable<string>)call.Args[0];
                        ContainerSubset = (string)call.Args[1];
                        break;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ContainerIdsListFollowsTheSubsetAndWritesItBack()
        {
            var library = typeof(SupportedMeasurements).Assembly;
            var editor = new EditorSide(library.GetType("Charting.IContainerSelector", true))
            {
                Measurements = Endpoint(),
                ContainerIds = new[] { "P-001", null, "P-003" },
                ContainerSubset = "1,3",
            };
            var list = (IContainerCollection)Activator.CreateInstance(library.GetType("Charting.ContainerCollection", true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { editor.GetTransparentProxy() }, null);

            // One entry a container ID; a container without an ID takes its name; the subset's 1-based positions are included
            Assert.Equal(new[] { "Plate 1", "Plate 2", "Plate 3" }, list.Containers.Select(c => c.Name));
            Assert.Equal(new[] { "P-001", "Plate 2", "P-003" }, list.Containers.Select(c => c.Value));
            Assert.Equal(new[] { true, false, true }, list.Containers.Select(c => c.IsIncluded));

            // Every container included: no subset; one left out: the positions of the others
            list.Containers[1].IsIncluded = true;
            list.RaiseDataChanged();
            Assert.Null(editor.ContainerSubset);
            Assert.Equal(new[] { "P-001", "Plate 2", "P-003" }, editor.ContainerIds);
            list.Containers[0].IsIncluded = false;
            list.RaiseDataChanged();
            Assert.Equal("2,3", editor.ContainerSubset);
        }
    }
}
