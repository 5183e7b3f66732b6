/*
 * Reads the text keyed by /error-log: as the error log file path. Serialize rebuilds the keyed
 * argument only when that path is non-empty, so an unset path produces nothing.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class ErrorLogParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/error-log:";
        public ErrorLogParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // This method does no quote trimming; the value is kept as received.
            parameters.ErrorLogFilePath = value;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildArgumentIfNonEmptyValue(model.ErrorLogFilePath);
        }
    }
}
