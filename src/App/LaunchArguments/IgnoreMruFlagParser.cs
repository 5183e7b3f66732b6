/*
 * Maps the /ignoremru switch to IgnoreMruUpdates. The switch sets that flag to true, and Serialize
 * recreates the switch from the flag via the base flag helper.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class IgnoreMruFlagParser : FlagParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/ignoremru";
        public IgnoreMruFlagParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void FlagParameter(AnalysisLaunchParameters parameters)
        {
            // This only ever sets true; an absent switch leaves the property unchanged.
            parameters.IgnoreMruUpdates = true;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildFlagArgument(model.IgnoreMruUpdates);
        }
    }
}
