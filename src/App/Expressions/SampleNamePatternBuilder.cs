/*
 * Builds regular-expression text for parsing position ids and sample-group references, using the
 * layout's sample type names, the layout dimensions and the locale list separator. The constructor
 * escapes the names and builds the trailing modifier once. CreatePositionPattern then derives the
 * type pattern, the single-group pattern from the type pattern, and the bracketed list from the
 * group pattern. It packages these together with the position regex.
 */
namespace App.Expressions
{
    using NormeRex.Data;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Expressions;
    using System;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Builder that returns a <see cref="PositionPatterns"/> instance.
    /// </summary>
    internal class SampleNamePatternBuilder
    {
        private readonly Layout layout;
        private readonly ILocale locale;
        private readonly string[] usedSampleNames;
        private readonly string contextModifier;

        public SampleNamePatternBuilder(Layout layout, ILocale locale)
        {
            this.layout = layout;
            this.locale = locale;
            // The names as regular-expression text, so names with special characters match as written.
            this.usedSampleNames = layout.SampleTypes.Select(sampleType => System.Text.RegularExpressions.Regex.Escape(sampleType.Name)).ToArray();
            // The trailing modifier is built once and appended to both the position regex and the
            // sample group pattern.
            this.contextModifier = BuildTrailingParameters();
        }

        private Layout Layout
        {
            get { return this.layout; }
        }

        private ILocale Locale
        {
            get { return this.locale; }
        }

        private string[] UsedSampleNames
        {
            get { return this.usedSampleNames; }
        }

        private string ContextModifier
        {
            get { return this.contextModifier; }
        }

        public PositionPatterns CreatePositionPattern()
        {
            string sampleTypePattern = this.BuildSampleTypePattern();
            string sampleGroupRegexString = this.BuildSampleGroupRegexString(sampleTypePattern);
            string sampleGroupListRegexString = this.BuildSampleGroupListRegex(sampleGroupRegexString);

            return new PositionPatterns(
                this.BuildPositionRegex(),
                sampleTypePattern,
                sampleGroupRegexString,
                sampleGroupListRegexString);
        }

        private string BuildPositionRegex()
        {
            return PositionHelpers.BuildPositionIdRegularExpression(this.Layout.Height, this.Layout.Width, this.ContextModifier);
        }

        private string BuildSampleGroupListRegex(string sampleGroupRegexString)
        {
            // Matches '[', one group, zero or more further groups each preceded by the separator,
            // then ']', with whitespace allowed around each part. The separator gets one backslash
            // prefix; with ";" this produces "\;", which matches a literal semicolon. For example,
            // with a type named "std" it matches "[std1; std2]".
            return @"\[\s*" + sampleGroupRegexString + @"\s*(\" + Locale.ListSeparator + @"\s*" + sampleGroupRegexString + @")*\s*\]";
        }

        private string BuildSampleGroupRegexString(string sampleTypePattern)
        {
            // [\p{L}\d_] -> atomic to catch compound sample_type names (that are constructed with '_' or alphanumerical characters)
            return @"(?<![\p{L}\d_\.])" + this.BuildSampleGroupParameter(sampleTypePattern) + @"(?![\p{L}\d_])";
        }

        private string BuildSampleGroupParameter(string sampleTypePattern)
        {
            string groupNumberParameter = BuildGroupNumberParameter();

            return @"(?<ContextualSampleGroup>" + sampleTypePattern + groupNumberParameter + this.ContextModifier + @")";
        }

        private string BuildSampleTypePattern()
        {
            // used to ensure longest matches are met first
            Func<string, string> p = x => x;
            // In descending order, a name that is a prefix of another sorts after it, so "std2"
            // comes before "std". The alternation therefore tries the longer name first.
            string temp = string.Join(@"|", this.UsedSampleNames.OrderByDescending(p));
            // The escaped names are lowercased with the current culture before being placed in the
            // TypeName group.
            return @"(?<TypeName>" + temp.ToLower(CultureInfo.CurrentCulture) + @")";
        }

        private static string BuildGroupNumberParameter()
        {
            // supports any number except zero
            return @"(?<GroupNumber>[1-9]\d*)*";
        }

        private string BuildTrailingParameters()
        {
            // An optional suffix made of ".digits" (MatrixNum), ".word" (FieldId) or a bare dot,
            // followed by any number of ".digits" or ".all" parts (ContainerNum). For example,
            // "std1.2.3" gives MatrixNum ".2" and ContainerNum ".3".
            return @"(((?<MatrixNum>\.\d+)|(?<FieldId>\.\w+)|\.)(?<ContainerNum>\.(\d+|all))*)?";
        }
    }
}
