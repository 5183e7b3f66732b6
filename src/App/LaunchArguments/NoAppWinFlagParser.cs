/*
 * Maps the /noappwin switch to the NoAppWin setting. The switch sets it to true, and Serialize
 * rebuilds the switch from the flag through the base helper.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class NoAppWinFlagParser : FlagParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/noappwin";
        public NoAppWinFlagParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void FlagParameter(AnalysisLaunchParameters parameters)
        {
            // This only ever sets true, so leaving out the switch never clears the setting.
            parameters.NoAppWin = true;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildFlagArgument(model.NoAppWin);
        }
    }
}
