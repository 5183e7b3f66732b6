/*
 * Converts overview text between assaySectionP arrays, one line per paragraph, and single strings
 * for viewing or editing. The joined strings are HTML-decoded.
 */
using System;
using System.Linq;
using System.Web;
using NormeRex.Data.Xml;
namespace NormeRex.Common.Desktop.ApplicationHelpers
{
  public static class OverviewSectionFormatter
  {
    public static assaySectionP[] Format(string[] text)
    {
      // Null or empty input yields an empty array rather than null.
      if (text == null || text.Length == 0)
      {
        return Array.Empty<assaySectionP>();
      }
      return text.Select(line => new assaySectionP
      {
        Text = new string[1]
        {
          line
        }
      }).ToArray();
    }

    public static assaySectionP[] Format(string text)
    {
      if (string.IsNullOrEmpty(text))
      {
        return Array.Empty<assaySectionP>();
      }
      // Splitting is left to OverviewSectionParser.ExtractText, and each extracted line becomes
      // its own paragraph.
      return OverviewSectionParser.ExtractText(text).Select(line => new assaySectionP
      {
        Text = new string[1]
        {
          line
        }
      }).ToArray();
    }

    public static string FormatToViewOverview(string[] text)
    {
      if (text == null)
      {
        return null;
      }
      // Each line is followed by two newlines, so lines are separated by a blank line. Null input
      // gives null.
      return (text.Aggregate("", (string accumulated, string line) => accumulated + line + Environment.NewLine + Environment.NewLine)).Trim('\n').Decode();
    }

    public static string FormatToEditOverview(string[] text)
    {
      // Same as the view form, but each line is followed by a single newline.
      return (text.Aggregate("", (string accumulated, string line) => accumulated + line + Environment.NewLine)).Trim('\n').Decode();
    }

    public static string Decode(this string text)
    {
      return HttpUtility.HtmlDecode(text);
    }
  }
}
