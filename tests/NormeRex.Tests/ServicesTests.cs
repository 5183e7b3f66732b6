namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using MisNet;
    using MisNetXponent;
    using NormeRex.Desktop.Performance;
    using Xunit;

    public class ServicesTests
    {
        [Fact]
        public void PerformanceReportHoldsTheApplicationAndTimedMetricsAndIsWrittenAsXml()
        {
            var collector = new PerformanceMetricCollector();
            collector.SetApplication("Analysis", new Version(9, 1));
            collector.SetApplicationArgument("protocol", "assay.xml");
            using (collector.Start("Load"))
            {
            }
            collector.SetMetricValue("Rows", 96);

            var report = collector.Export();
            var xml = new StringWriter();
            new XmlSerializer(typeof(ApplicationPerformanceReport)).Serialize(xml, report);
            var read = (ApplicationPerformanceReport)new XmlSerializer(typeof(ApplicationPerformanceReport)).Deserialize(new StringReader(xml.ToString()));

            Assert.Equal("Analysis", read.Application.Name);
            Assert.Equal("9.1", read.Application.Version);
            Assert.Equal("assay.xml", read.Application.Argument.Single(a => a.Name == "protocol").Value);
            Assert.Equal(new[] { "Load", "Rows" }, read.Metrics.Select(m => m.Id).OrderBy(x => x));
            Assert.Equal(96, read.Metrics.Single(m => m.Id == "Rows").Value);
            Assert.True(read.TimestampSpecified);
        }

        [Fact]
        public void PerformanceMetricWithoutIdIsRefusedWhenItsTimingEnds()
        {
            var collector = new PerformanceMetricCollector();
            var timing = collector.Start("");
            Assert.Throws<ArgumentException>(() => timing.Dispose());
            Assert.Throws<ArgumentException>(() => collector.SetApplication(""));
        }

        [Fact]
        public void XponentReaderGivesTheLayoutOfA384WellPlate()
        {
            var file = Path.Combine(Path.GetTempPath(), "xponent-" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                File.WriteAllLines(file, new[]
                {
                    "\"Program\",\"xPONENT\"",
                    "\"ProtocolPlate\",\"Name\",\"384\"",
                    "\"DataType:\",\"Median\"",
                    "\"Location\",\"Sample\",\"IL-6\",\"Total Events\"",
                    "",
                });

                Assert.True(new ImportMultiplex().IsCompatible(file, "", out ImportInfo info));
                Assert.Equal(24, info.PlateWidth);
                Assert.Equal(16, info.PlateHeight);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void XponentReaderReadsTheAnalytesOfAMedianBlockAndRefusesOtherFiles()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xponent-" + Guid.NewGuid().ToString("N")));
            try
            {
                var file = Path.Combine(dir.FullName, "run.csv");
                File.WriteAllLines(file, new[]
                {
                    "\"Program\",\"xPONENT\"",
                    "\"ProtocolPlate\",\"Name\",\"96\"",
                    "\"DataType:\",\"Median\"",
                    "\"Location\",\"Sample\",\"IL-6\",\"TNF\",\"Total Events\"",
                    "\"1(1,A1)\",\"S1\",\"12.5\",\"40\",\"100\"",
                    "",
                });
                var other = Path.Combine(dir.FullName, "other.csv");
                File.WriteAllLines(other, new[] { "\"Program\",\"Other\"", "" });

                ImportInfo info;
                Assert.True(new ImportMultiplex().IsCompatible(file, "", out info));
                Assert.Equal(2, info.NumPlates);
                Assert.Equal(12, info.PlateWidth);
                Assert.True(info.IsReadingTypeEndpoint);

                Assert.False(new ImportMultiplex().IsCompatible(other, "", out info));
                Assert.Null(info);
            }
            finally
            {
                dir.Delete(true);
            }
        }
    }
}
