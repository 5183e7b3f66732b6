// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Words.Replacing;

namespace Aspose.Words
{
    /// <summary>The text of a node (the whole document here), with find and replace.</summary>
    public class Range
    {
        private readonly CompositeNode node;

        internal Range(CompositeNode node)
        {
            this.node = node;
        }

        public string Text
        {
            get { return this.node.GetText(); }
        }

        /// <summary>
        /// Replaces every occurrence of pattern by replacement and returns how many were replaced.
        /// An occurrence may run over several neighbouring runs of a paragraph: the replacement then
        /// goes into the first of them (with its formatting) and the matched text leaves the others.
        /// </summary>
        public int Replace(string pattern, string replacement, FindReplaceOptions options)
        {
            if (string.IsNullOrEmpty(pattern))
                throw new ArgumentException("The pattern must not be empty.", nameof(pattern));
            replacement = replacement ?? string.Empty;
            options = options ?? new FindReplaceOptions();
            var comparison = options.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var count = 0;
            var paragraphs = this.node is Paragraph own
                ? new List<Node> { own }
                : this.node.GetChildNodes(NodeType.Paragraph, true).ToList();
            foreach (Paragraph paragraph in paragraphs)
            {
                foreach (var segment in RunSegments(paragraph))
                    count += ReplaceInSegment(segment, pattern, replacement, comparison, options.FindWholeWordsOnly);
            }

            return count;
        }

        /// <summary>Groups of runs that stand next to each other in the paragraph.</summary>
        private static IEnumerable<List<Run>> RunSegments(Paragraph paragraph)
        {
            var segment = new List<Run>();
            foreach (var child in paragraph.Children.ToList())
            {
                if (child is Run run)
                {
                    segment.Add(run);
                    continue;
                }

                if (segment.Count > 0)
                    yield return segment;
                segment = new List<Run>();
            }

            if (segment.Count > 0)
                yield return segment;
        }

        private static int ReplaceInSegment(List<Run> runs, string pattern, string replacement, StringComparison comparison, bool wholeWords)
        {
            var count = 0;
            var from = 0;
            while (true)
            {
                var text = string.Concat(runs.Select(r => r.Text));
                var index = FindNext(text, pattern, from, comparison, wholeWords);
                if (index < 0)
                    return count;
                ReplaceAt(runs, index, pattern.Length, replacement);
                from = index + replacement.Length;
                count++;
            }
        }

        private static int FindNext(string text, string pattern, int from, StringComparison comparison, bool wholeWords)
        {
            while (from <= text.Length)
            {
                var index = text.IndexOf(pattern, from, comparison);
                if (index < 0)
                    return -1;
                if (!wholeWords || (IsBoundary(text, index - 1) && IsBoundary(text, index + pattern.Length)))
                    return index;
                from = index + 1;
            }

            return -1;
        }

        private static bool IsBoundary(string text, int index)
        {
            return index < 0 || index >= text.Length || !char.IsLetterOrDigit(text[index]);
        }

        private static void ReplaceAt(List<Run> runs, int start, int length, string replacement)
        {
            var end = start + length;
            var offset = 0;
            Run first = null;
            foreach (var run in runs)
            {
                var runStart = offset;
                var runEnd = offset + run.Text.Length;
                offset = runEnd;
                if (runEnd <= start && !(first == null && runEnd == start && length == 0))
                    continue;
                if (runStart >= end && first != null)
                    break;
                var cutFrom = System.Math.Max(start, runStart) - runStart;
                var cutTo = System.Math.Min(end, runEnd) - runStart;
                var kept = run.Text.Substring(0, cutFrom);
                var tail = run.Text.Substring(cutTo);
                if (first == null)
                {
                    first = run;
                    run.Text = kept + replacement + tail;
                }
                else
                {
                    run.Text = kept + tail;
                }
            }
        }
    }
}
