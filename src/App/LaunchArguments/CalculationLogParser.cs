/*
 * Reads the text keyed by /calc-log: as the calculation log file path and stores it as given.
 * Serialize emits the keyed argument again only when that path is non-empty.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class CalculationLogParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/calc-log:";
        public CalculationLogParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // This method does no quote trimming, unlike the assay package and tweaks parsers.
            parameters.CalculationLogFilePath = value;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildArgumentIfNonEmptyValue(model.CalculationLogFilePath);
        }
    }
}
