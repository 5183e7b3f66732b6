/*
 * Reads the text keyed by /import-sampleids: as the path of a sample ID file. Serialize writes the
 * keyed argument back only when that path is non-empty.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class SampleIdsParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/import-sampleids:";
        public SampleIdsParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // This method does no quote trimming; the value is kept as given.
            parameters.SampleIDsFilePath = value;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildArgumentIfNonEmptyValue(model.SampleIDsFilePath);
        }
    }
}
