/*
 * Maps the /calc switch to the Calculate setting. Seeing the switch sets the flag to true, and
 * Serialize turns the flag back into the switch through the base helper.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class CalculateFlagParser : FlagParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/calc";
        public CalculateFlagParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void FlagParameter(AnalysisLaunchParameters parameters)
        {
            // This only ever sets true, so an absent switch leaves Calculate as it was.
            parameters.Calculate = true;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildFlagArgument(model.Calculate);
        }
    }
}
