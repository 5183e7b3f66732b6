/*
 * Reads the text keyed by /performance-report: as the performance report file path. Serialize
 * emits the keyed argument again only when that path is non-empty.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class PerformanceReportParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/performance-report:";
        public PerformanceReportParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // This method does no quote trimming, so the value is stored exactly as received.
            parameters.PerformanceReportFilePath = value;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildArgumentIfNonEmptyValue(model.PerformanceReportFilePath);
        }
    }
}
