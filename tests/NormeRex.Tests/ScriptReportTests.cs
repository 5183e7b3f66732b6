using System;
using System.IO;
using NormeRex.PlugIns.Scripts;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// A report script's output (ReportOut): what it writes is collected in call order, its log goes to the script log file.
    /// </summary>
    public class ScriptReportTests
    {
        [Fact]
        public void ReportScriptOutputIsCollectedInCallOrder()
        {
            var logFile = Path.Combine(Path.GetTempPath(), "nrx-script-" + Guid.NewGuid().ToString("N"), "script.log");
            IReportScriptOut output = new ReportOut(logFile);

            output.WriteTextElement("Plate 1", 1, 2);
            output.WriteXml("<Table Id=\"T\"/>");
            output.WriteTextElement("Done");
            output.Log.Script.Write("report written", LogLevel.Summary);

            Assert.Equal(new[]
            {
                "<Text Id=\"Text0\" exr:RowSpacingBefore=\"1\" exr:RowSpacingAfter=\"2\">Plate 1</Text>",
                "<Table Id=\"T\"/>",
                "<Text Id=\"Text1\" exr:RowSpacingBefore=\"0\" exr:RowSpacingAfter=\"0\">Done</Text>"
            }, output.OutStrings);
            Assert.Contains("[Summary] ReportScript Event: report written", File.ReadAllText(logFile));
            Assert.Null(output.Error);
        }

        [Fact]
        public void OnlyTheLastScriptErrorIsKept()
        {
            IReportScriptOut output = new ReportOut(null);

            output.LogError(new InvalidOperationException("first"));
            output.LogError(new InvalidOperationException("second"));

            Assert.StartsWith("Exception: second", output.Error);
        }
    }
}
