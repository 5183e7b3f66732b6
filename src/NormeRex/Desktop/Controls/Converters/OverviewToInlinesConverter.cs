/*
 * Turns a multi-binding of raw overview text, a font size and an optional video link into WPF
 * inlines. The text goes through one lazily created markup parser at that font size, and when a
 * link is given, a space and a play-video button sized to the font are appended after the parsed
 * inlines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Documents;
using App;

namespace NormeRex.Desktop.Controls.Converters
{
    public class OverviewToInlinesConverter : IMultiValueConverter
    {
        /// <summary>
        /// One parser per converter instance, built on first use with its parameterless
        /// constructor; its FontSize is state shared across every call.
        /// </summary>
        private readonly Lazy<InlineMarkupParser> _lazyFormatter = new Lazy<InlineMarkupParser>();

        private InlineMarkupParser Formatter => _lazyFormatter.Value;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                throw  new ArgumentException("At least two arguments expected.");
            }

            var rawText = values[0] as string;
            // A boxed double unboxes here, while any other value, a boxed int included, gives
            // null, and the conversion then returns null.
            var fontSize = values[1] as double?;

            if (rawText == null || fontSize == null)
            {
                return null;
            }

            return GetInlines(
                rawText: rawText,
                fontSize: fontSize.Value,
                videoLink: values.ElementAtOrDefault(2) as string);
        }

        private IEnumerable<Inline> GetInlines(string rawText, double fontSize, string videoLink = null)
        {
            // Set before Parse on every call, since the single shared parser otherwise keeps the
            // size from the previous call.
            Formatter.FontSize = fontSize;

            var inlines = Formatter.Parse(rawText);

            return inlines.Concat(GetVideoPlayButtonInline(videoLink, fontSize));
        }

        private IEnumerable<Inline> GetVideoPlayButtonInline(string videoLink, double fontSize)
        {
            // A null or empty link yields no inlines, so Concat adds nothing after the text.
            if (string.IsNullOrEmpty(videoLink))
            {
                yield break;
            }

            yield return new Run(" ");

            var playButton = new PlayVideoButton
            {
                WebLink = videoLink,
                Height = fontSize,
            };

            yield return new InlineUIContainer(playButton);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
