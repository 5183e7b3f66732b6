/*
 * Turns a string with a small tag markup into WPF inline elements. Parse hands the text to
 * ParseLines, which splits it into lines. Each line then passes through three SplitByPattern
 * stages: subscript first, then bold, then italic. Each stage hands the untagged gaps to the next
 * stage, and the text left over becomes Runs with whitespace collapsed. Bold, italic and hyperlink
 * contents go back through ParseSubscript, so they can hold markup. Every stage is a lazy
 * iterator, so the work, including the read of FontSize, happens only when the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Windows.Markup;

namespace App
{
    class InlineMarkupParser 
    {
		private double fontSize;
        /// <summary>
        /// Subscript runs get FontSize times this factor, so 16 becomes 12.
        /// </summary>
        private double subscriptScale = 0.75; // smaller by a quarter

        /// <summary>
        /// The lazy .*? ends each match at the nearest closing tag, so a tag nested inside the same
        /// tag closes early; matching is case-sensitive.
        /// </summary>
        private static readonly Regex BoldPattern = new Regex("<b>(.*?)</b>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
        private static readonly Regex ItalicPattern = new Regex("<i>(.*?)</i>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
        private static readonly Regex SubscriptPattern = new Regex("<sub>(.*?)</sub>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
        private static readonly Regex UrlPattern = new Regex("<url>(.*?)</url>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
        private static readonly Regex WhitespacePattern = new Regex("\\s+");

        public double FontSize
        {
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }

        public IEnumerable<Inline> Parse(string text)
        {
            return this.ParseText(text);
        }

        private IEnumerable<Inline> ParseText(string text) 
        {
            if (text == null)
                return Enumerable.Empty<Inline>();

            return this.ParseLines(text);
        }

        IEnumerable<Inline> ParseLines(string text)
        {
            // split to lines, use empty line as line break
            foreach(var line in text.Split(new string[]{Environment.NewLine}, StringSplitOptions.None)) {
                foreach(var i in this.ParseSubscript(line))
                    yield return i;

                // Non-empty lines are joined with no break or space, so consecutive lines "a" and
                // "b" render as "ab". Only an empty line inserts two LineBreaks, which gives a
                // paragraph gap.
                if (string.IsNullOrEmpty(line)) {
                    yield return new LineBreak();
                    yield return new LineBreak();
                }
            }
        }

        private IEnumerable<Inline> ParseSubscript(string text) 
        {
            if (text == null)
                return Enumerable.Empty<Inline>();

            // Subscripts are matched over the whole line first, so bold and italic are found only
            // in the text between subscripts or inside bold and italic content.
            return this.SplitByPattern(text, SubscriptPattern, CreateSubscript, ParseBold);
        }

        Inline CreateHyperlink(Match match) 
        {
            if (match == null) 
                throw new ArgumentNullException("match");

            string text = match.Groups[1].Value;
            string url = match.Groups[1].Value;
            // Link content is parsed like bold content, so it can hold markup.
            var hyperlink = this.CreateContainer<Hyperlink, Inline>(ParseSubscript(text));

            hyperlink.NavigateUri = new Uri(url, UriKind.RelativeOrAbsolute);

            hyperlink.RequestNavigate += (sender, e) =>
            {
                try {
                    var process = Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                    e.Handled = true;
                } catch {
                }
            };

            return hyperlink;
        }

        Inline CreateSubscript(Match match) 
        {
            // Subscript text is used as written, with no nested tags and no whitespace collapse.
            return new Run(match.Groups[1].Value) {
                BaselineAlignment = BaselineAlignment.Subscript,
                FontSize = this.FontSize * this.subscriptScale,
            };
        }

        Inline CreateBold(Match match) 
        {
            string text = match.Groups[1].Value;

            return this.CreateContainer<Bold, Inline>(this.ParseSubscript(text));
        }

        Inline CreateItalic(Match match) 
        {
            string text = match.Groups[1].Value;

            return this.CreateContainer<Italic, Inline>(this.ParseSubscript(text));
        }

        public IEnumerable<Inline> NormalizeWhitespace(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            // trim excess white space
            string c = WhitespacePattern.Replace(text, " ");

            // Every run of whitespace, newlines included, becomes one space, so "a \t b" gives "a
            // b". Because this is an iterator, the null check runs only when the sequence is
            // enumerated.
            yield return new Run(c);
        }

        private IEnumerable<T> SplitByPattern<T>(string text, Regex pattern, Func<Match, T> createMatch, Func<string, IEnumerable<T>> parseUnmatched)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            var matches = pattern.Matches(text);
            // done marks the end of the last consumed match. The gap before each match and the
            // tail after the last match go to parseUnmatched, so "x<b>y</b>z" yields x, Bold(y), z
            // in that order.
            int done = 0;

            foreach(Match match in matches) {
                if (match.Index > done) {
                    var d = text.Substring(done, match.Index - done);

                    foreach(var i in parseUnmatched(d)) {
                        yield return i;
                    }
                }

                yield return createMatch(match);

                done = match.Index + match.Length;
            }

            // Empty text, or a match that ends the string, leaves no tail, so nothing more is
            // yielded.
            if (done < text.Length) {
                var d = text.Substring(done, text.Length - done);

                foreach(var i in parseUnmatched(d)) {
                    yield return i;
                }
            }
        }

        T CreateContainer<T, TChild>(IEnumerable<TChild> children) where T : IAddChild, new()
        {
            var result = new T();
            
            // Children are added in sequence order, and this loop is where the lazy child parse
            // actually runs.
            foreach(var i in children)
                result.AddChild(i);
            
            return result;
        }

        private IEnumerable<Inline> ParseBold(string text)
        {
            return this.SplitByPattern(text, BoldPattern, CreateBold, ParseItalic);
        }

        private IEnumerable<Inline> ParseItalic(string text)
        {
            // This is the last stage, where text with no tags becomes a single
            // whitespace-collapsed Run.
            return this.SplitByPattern(text, ItalicPattern, CreateItalic, NormalizeWhitespace);
        }
    }
}
