using System;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using NormeRex.Data.Cells;
using NormeRex.Data.Import;
using NormeRex.Data.Roslyn;
using Xunit;

namespace NormeRex.Tests
{
    public class ReportsExportTests
    {
        private const string Config = "A1:C2|Results|;|true|.|2";

        private static Stream Text(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void ParsedInstrumentTextBecomesAWorkbookThatHoldsTheValues()
        {
            var settings = ImportParseSettingsSerializer.Parse(Config);
            var text = "Instrument X\nResults\nheader line\nA1;;12.5;7\nB1;3;4\n";

            using (var xlsx = new ParseCellsConverter().Convert(Text(text), settings))
            using (var copy = new MemoryStream())
            {
                xlsx.CopyTo(copy);
                copy.Position = 0;
                using (var book = new XLWorkbook(copy))
                {
                    var sheet = book.Worksheet(1);
                    Assert.Equal("A1", sheet.Cell(1, 1).GetString());
                    Assert.Equal("12.5", sheet.Cell(1, 2).GetString());
                    Assert.Equal("4", sheet.Cell(2, 3).GetString());
                }

                copy.Position = 0;
                using (var reader = new ExcelReader(copy))
                    Assert.Equal(new[] { "A1", "12.5", "7", "B1", "3", "4" }, reader.ReadCellsData(ImportParseSettingsSerializer.GetSelectionReference(Config)).ToArray());
            }
        }

        [Fact]
        public void ParseSettingsRoundTripAndRejectBadFields()
        {
            var settings = ImportParseSettingsSerializer.Parse(Config);
            Assert.Equal(Config, ImportParseSettingsSerializer.Format("A1:C2", settings));
            Assert.Throws<ArgumentNullException>(() => ImportParseSettingsSerializer.Parse("A1|x||true|.|0"));
            Assert.Throws<ArgumentException>(() => ImportParseSettingsSerializer.Parse("A1|x|;|true|."));
        }

        [Fact]
        public void MissingStartTextIsAParseError()
        {
            var settings = ImportParseSettingsSerializer.Parse(Config);
            Assert.Throws<CellsParseException>(() => new ParseCellsConverter().Convert(Text("no marker here\n1;2"), settings));
        }

        [Fact]
        public void EventConfigRoundTripsAndDefaultsToNoEvent()
        {
            var config = new EventConfig(EventDestinationType.Global, "log.txt", "g", "l", "a");
            var parsed = EventConfig.Parse(config.ToString());
            Assert.Equal(EventDestinationType.Global, parsed.Type);
            Assert.Equal("a", parsed.LocalAssembliesFolder);
            Assert.Equal(EventDestinationType.NoEvent, EventConfig.Parse("").Type);
        }
    }
}
