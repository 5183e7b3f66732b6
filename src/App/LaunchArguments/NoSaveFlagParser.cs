/*
 * Maps the /nosave switch to NoSaveProtocolOnCalc. Seeing the switch sets that flag to true, and
 * Serialize writes the switch back from the flag via the base helper.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class NoSaveFlagParser : FlagParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/nosave";
        public NoSaveFlagParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void FlagParameter(AnalysisLaunchParameters parameters)
        {
            // This only ever sets true; without the switch the property keeps its existing value.
            parameters.NoSaveProtocolOnCalc = true;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildFlagArgument(model.NoSaveProtocolOnCalc);
        }
    }
}
