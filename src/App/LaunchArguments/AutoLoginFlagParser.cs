/*
 * Maps the /autologin switch to the AutoLogin setting. Its presence sets the flag to true, and
 * Serialize rebuilds the switch from the flag through the base helper.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class AutoLoginFlagParser : FlagParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/autologin";
        public AutoLoginFlagParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void FlagParameter(AnalysisLaunchParameters parameters)
        {
            // This only ever sets true, so an absent switch leaves the property as it was.
            parameters.AutoLogin = true;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildFlagArgument(model.AutoLogin);
        }
    }
}
