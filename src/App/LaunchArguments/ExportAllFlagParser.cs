/*
 * Maps the /export-all switch to PerformAllExistingExports. The switch sets that flag to true, and
 * Serialize rebuilds the switch from the flag using the shared flag helper.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class ExportAllFlagParser : FlagParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/export-all";
        public ExportAllFlagParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void FlagParameter(AnalysisLaunchParameters parameters)
        {
            // This only ever sets true, so without the switch the property keeps its prior value.
            parameters.PerformAllExistingExports = true;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildFlagArgument(model.PerformAllExistingExports);
        }
    }
}
