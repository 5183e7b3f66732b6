/*
 * Splits the value keyed by /import-field: into a field index and a file path, and stores both on
 * the launch parameters. Serialize joins them again as key, index, colon and path, and quotes the
 * whole argument.
 */
using System.Text.RegularExpressions;
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class FieldDataParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/import-field:";
        public FieldDataParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            // The index must be all letters or all digits. With "B:C:\f.csv", the index is B and
            // the path is C:\f.csv, because the path group takes the rest, colons included. A
            // mixed index such as A1 does not match, and a failed match gives empty group values.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(value, "^(?<index>([a-zA-Z]+|\\d+))\\:(?<path>[\\w\\W]+)$");
            parameters.FieldDataFilePath = base.TrimSurroundingQuotes(match.Groups["path"].Value);
            parameters.FieldDataIndex = match.Groups["index"].Value;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            if (!string.IsNullOrEmpty(model.FieldDataFilePath))
            {
                // Only the whole argument is quoted here; the path itself is written without its
                // own quotes.
                return base.EnQuote(StringConcatenator4.Concatenate(Key, model.FieldDataIndex, ":", model.FieldDataFilePath));
            }
            return "";
        }
    }
}
