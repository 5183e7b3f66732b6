/*
 * A TextBlock that turns text containing <a>…</a> markers into plain runs and clickable
 * hyperlinks. Setting NotMatchedText splits the string into alternating plain and anchor pieces
 * and rebuilds Inlines, numbering each hyperlink by its order among the anchors. Clicking a link
 * looks up the action at that number in LinkActions and calls it with the link's inner text.
 */
using NormeRex.Common.Desktop.Saam.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NormeRex.Common.Desktop.Saam.UserControls
{
    public class SaamTextBlock : TextBlock
    {
        /// <summary>
        /// The lazy .*? ends each anchor at the first closing tag, so "&lt;a&gt;x&lt;/a&gt;
        /// &lt;a&gt;y&lt;/a&gt;" gives two anchors rather than one spanning both.
        /// </summary>
        private readonly Regex actionsRegex = new Regex(@"<a>(?<text>.*?)</a>", RegexOptions.Compiled);

        /// <summary>
        /// Actions are matched to links by position: the first anchor in the text invokes element
        /// 0, the second element 1, and so on.
        /// </summary>
        public static readonly DependencyProperty LinkActionsProperty = DependencyProperty.Register(
            "LinkActions",
            typeof(IEnumerable<Action<string>>),
            typeof(SaamTextBlock));

        public static readonly DependencyProperty NotMatchedTextProperty =
            DependencyProperty.Register("NotMatchedText",
                                        typeof(string),
                                        typeof(SaamTextBlock),
                                        new PropertyMetadata(string.Empty, OnNotMatchedTextChanged));

        public IEnumerable<Action<string>> LinkActions
        {
            get => (IEnumerable<Action<string>>)GetValue(LinkActionsProperty);
            set => SetValue(LinkActionsProperty, value);
        }

        public string NotMatchedText
        {
            get => (string)GetValue(NotMatchedTextProperty);
            set => SetValue(NotMatchedTextProperty, value);
        }

        private static void OnNotMatchedTextChanged(DependencyObject d,
                                                    DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SaamTextBlock block))
            {
                return;
            }

            var newValue = e.NewValue as string;
            // Null or empty text returns early, leaving the current Inlines untouched.
            if (string.IsNullOrEmpty(newValue))
            {
                return;
            }

            var matchEnumeration = Match(block.actionsRegex, newValue).ToList();

            block.ApplyMatchedGroups(matchEnumeration);
        }

        /// <summary>
        /// Each GetMatch call moves start past the piece it returned, so the loop ends once start
        /// reaches the text length; empty text yields no pieces.
        /// </summary>
        private static IEnumerable<MatchInfo> Match(Regex re, string text)
        {
            var start = 0;
            while (start < text.Length)
            {
                yield return GetMatch(re, text, ref start);
            }
        }

        private static MatchInfo GetMatch(Regex re,
                                          string text,
                                          ref int start)
        {
            var matchStart = start;
            var match = re.Match(text, start);
            if (match.Success)
            {
                // Text before the next anchor is returned first, without consuming the anchor: for
                // "ab<a>x</a>" the first call returns "ab" and sets start to 2, and the next call
                // returns "x" with start 10.
                if (match.Index > start)
                {
                    start = match.Index;
                    return new MatchInfo(text.Substring(matchStart, match.Index - matchStart), MatchType.NonAnchor);
                }

                start = match.Index + match.Length;
                return new MatchInfo(match.Groups["text"].Value, MatchType.Anchor);
            }

            // With no anchor left, the whole remainder becomes one final plain piece.
            start = text.Length;
            return new MatchInfo(text.Substring(matchStart), MatchType.NonAnchor);
        }

        private void OnActionInvoke(object sender, RoutedEventArgs args)
        {
            var linkText = (Hyperlink)sender;
            // Tag holds the anchor number set in ApplyMatchedGroups; a non-numeric tag gives -1
            // and nothing runs.
            var linkTextsCount = int.TryParse(linkText.Tag.ToString(), out var linkIdx) ? linkIdx : -1;
            if (linkTextsCount < 0)
            {
                return;
            }

            // A missing LinkActions or a number past its end yields null, so the click does
            // nothing.
            var action = LinkActions?.ElementAtOrDefault(linkTextsCount);
            action?.Invoke(linkText.DataContext?.ToString());
        }

        private void ApplyMatchedGroups(IEnumerable<MatchInfo> matchEnumeration)
        {
            Inlines.Clear();

            // Only anchors advance this counter, so plain pieces don't shift link numbers.
            var actionInfoCounter = 0;
            foreach (var matchInfo in matchEnumeration)
            {
                switch (matchInfo.Type)
                {
                    case MatchType.NonAnchor:
                        Inlines.Add(matchInfo.Info);
                        break;
                    case MatchType.Anchor:
                        var hyperlink = new Hyperlink {Tag = actionInfoCounter};
                        hyperlink.Click += OnActionInvoke;
                        // Detaches the click handler when the link unloads.
                        hyperlink.Unloaded += (sender,
                                               args) => hyperlink.Click -= OnActionInvoke;
                        hyperlink.Inlines.Add(matchInfo.Info);
                        // DataContext keeps the anchor text that OnActionInvoke passes to the
                        // action.
                        hyperlink.DataContext = matchInfo.Info;
                        Inlines.Add(hyperlink);
                        actionInfoCounter++;
                        break;
                }
            }
        }
    }
}
