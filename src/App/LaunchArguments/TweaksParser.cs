/*
 * Reads the value keyed by /import-tweaks: as a tweaks file path with an optional trailing
 * :saveprotocol flag. It records whether the flag was present and stores the quote-trimmed path.
 * Serialize appends the flag after the path and quotes the whole argument, but only when a path is
 * set.
 */
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class TweaksParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private const string SaveProtocolFlag = ":saveprotocol";
        private readonly string key = "/import-tweaks:";
        public TweaksParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // The flag check runs on the raw value before quote trimming, and only the path left
            // after it is stored.
            parameters.TweaksSaveProtocol = this.TrimTrailingFlag(SaveProtocolFlag, ref value);
            parameters.TweaksFilePath = this.TrimSurroundingQuotes(value);
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            if (!string.IsNullOrEmpty(model.TweaksFilePath))
            {
                // Putting the flag after the path mirrors the trailing position ParseValue looks
                // for when reading it back.
                return base.EnQuote(StringConcatenator3.Concatenate(Key, model.TweaksFilePath, GetSaveProtocolPart(model)));
            }
            return "";
        }
        private string GetSaveProtocolPart(AnalysisLaunchParameters model)
        {
            if (!model.TweaksSaveProtocol)
            {
                return "";
            }
            return SaveProtocolFlag;
        }
    }
}
