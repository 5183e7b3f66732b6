/*
 * Reads the text keyed by /import-containerids: as the path of a container ID file. Serialize
 * writes the keyed argument back only when that path is non-empty.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class ContainerIdsParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/import-containerids:";
        public ContainerIdsParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // This method does no quote trimming, so the value is stored exactly as it was handed
            // over.
            parameters.ContainerIDsFilePath = value;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildArgumentIfNonEmptyValue(model.ContainerIDsFilePath);
        }
    }
}
