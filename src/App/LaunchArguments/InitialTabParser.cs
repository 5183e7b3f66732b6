/*
 * Reads the value keyed by /tab: as the initial tab number. Text that does not parse leaves
 * InitialTab in the reset state produced by NullableIntUtilities. Serialize emits the key plus the
 * number only when InitialTab has a value.
 */
using System;
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class InitialTabParser : StringValueParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string key = "/tab:";
        public InitialTabParser()
        {
        }
        protected override string Key
        {
            get { return key; }
        }
        protected override void ParseValue(string value, AnalysisLaunchParameters parameters)
        {
            AnalysisLaunchParameters target = parameters;
            int tab;
            System.Nullable<int> noTab = default, initialTab;
            // Under the invariant culture, surrounding whitespace and a leading sign are accepted.
            // "3" gives 3, while "abc" or a number beyond the range of int fails and takes the
            // reset branch.
            if (!int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out tab))
            {
                NullableIntUtilities.ResetNullableInt(ref noTab);
                initialTab = noTab;
            }
            else
            {
                initialTab = new System.Nullable<int>(tab);
            }
            target.InitialTab = initialTab;
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            // No value means no argument at all, so an unset tab is simply omitted.
            if (!model.InitialTab.HasValue)
            {
                return "";
            }
            // Example: an InitialTab of 3 yields /tab:3.
            return string.Format("{0}{1}", Key, model.InitialTab);
        }
    }
}
