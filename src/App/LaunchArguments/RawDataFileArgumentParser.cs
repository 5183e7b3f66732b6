/*
 * Maps the "/import-raw:" launch argument onto the raw data file path of the analysis launch
 * parameters, and turns that path back into an argument when serializing.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;

namespace App.LaunchArguments
{
    internal class RawDataFileArgumentParser : 
        StringValueParserBase<AnalysisLaunchParameters>, 
        IKeyedArgumentParser,
        IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string prefix = "/import-raw:";
        protected override string Key => this.prefix;

        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // The value is stored as given, with no check on the path.
            parameters.RawDataFilePath = value;
        }

        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildArgumentIfNonEmptyValue(model.RawDataFilePath);
        }
    }
}
