/*
 * Maps the /notopmost switch to the NoTopmost setting. The switch sets it to true, and Serialize
 * regenerates the switch from the flag through the base helper.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class NoTopmostFlagParser : FlagParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/notopmost";
        public NoTopmostFlagParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void FlagParameter(AnalysisLaunchParameters parameters)
        {
            // This only ever sets true; an absent switch leaves NoTopmost untouched.
            parameters.NoTopmost = true;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildFlagArgument(model.NoTopmost);
        }
    }
}
