/*
 * Turns report XML text into report elements. Comments are stripped, a Report root with the known
 * namespaces is added when missing, and the XML is then migrated, validated against the schema and
 * deserialized. Failures come back through the out message instead of being thrown.
 */
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace NormeRex.Analysis.Core.Helpers
{
    internal static class ReportXmlParser
	{
		internal static bool TryParse(string reportText, out string reportXmlErrorMessage,
			out BaseReportElement[] parsedElements)
		{
			parsedElements = null;
			try
			{
				var xmlReport = CleanComments(reportText);
				xmlReport = AddRootReportTag(xmlReport);
				xmlReport = XmlMigrator.MigrateXml(xmlReport);
				// A schema failure returns false with the validator's message and leaves
				// parsedElements null.
				if (!XmlSchemaValidator.Validate(XDocument.Parse(xmlReport), out reportXmlErrorMessage))
				{
					return false;
				}

				var report = ModelSerializer.DeserializeString<Report>(xmlReport);
				parsedElements = report?.Items;
				return true;
			}
			catch (XmlException xmlException)
			{
				// Keeps only the text before the first period of the XML error message.
				reportXmlErrorMessage = xmlException.Message.Split('.').First();
				return false;
			}
			catch (Exception exception)
			{
				reportXmlErrorMessage = exception.Message;
				return false;
			}
		}

		private static string AddRootReportTag(string report)
		{
			// Only the start of the text after leading whitespace is checked, so bare element
			// fragments get wrapped into a full Report document.
			return !report.TrimStart().StartsWith("<" + ReportTag)
				? GetOpeningTag() + report + GetClosingTag()
				: report;
		}

		private static string GetOpeningTag()
		{
			return $"<{ReportTag} {string.Join(" ", EnumerateNamespaces())}>\r\n";
		}

		private static string GetClosingTag()
		{
			return $"\r\n</{ReportTag}>";
		}

		private static string ReportTag => "Report";

		private static IEnumerable<string> EnumerateNamespaces()
		{
			yield return "xmlns=\"http://www.normerex.com/ReportSchema\"";
			yield return "xmlns:rb=\"http://www.normerex.com/ReportBaseSchema\"";

			yield return "xmlns:exr=\"http://www.normerex.com/ReportExcelRender\"";
			yield return "xmlns:wor=\"http://www.normerex.com/ReportWordRender\"";
			yield return "xmlns:slr=\"http://www.normerex.com/ReportSlidesRender\"";
			yield return "xmlns:html=\"http://www.normerex.com/ReportHtmlRender\"";
		}

		private static string CleanComments(string report)
		{
			// The (\n|.) group lets a comment span lines, since . does not match a newline by
			// default; the lazy *? stops at the first -->.
			return Regex.Replace(report, @"<!--(\n|.)*?-->", string.Empty);
		}
	}
}
