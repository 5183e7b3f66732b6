/*
 * Static helpers that build report XML elements and attributes. They put spreadsheet-rendering
 * attributes in the Exr namespace and format numbers to four significant figures.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NormeRex.CurveFits.Data;

namespace Pla.ReportElementBuilders
{
	public static class Common
	{
		public static readonly XNamespace Exr = (XNamespace) "http://www.normerex.com/ReportExcelRender";
		
		/// <summary>
		/// Yields two Rep elements in order: the value, then the bracketed error. Because the
		/// iterator is lazy, ByParameter runs only when enumeration starts.
		/// </summary>
		public static IEnumerable<XElement> BuildCoeffReps(FitParameters fitParameters, string parameter)
		{
			FitParameter fitParameter = fitParameters.ByParameter(parameter);
			yield return new XElement("Rep", ResultValue(fitParameter.Value));
			yield return new XElement("Rep", PlusMinusErrorValue(fitParameter.ErrorValue));
		}

		public static XElement TableTitle(string title)
		{
			return new XElement("Text",
				new XAttribute("Id", title + "TitleText"),
				new XAttribute(Exr + "RowSpacingBefore", 0),
				new XAttribute(Exr + "RowSpacingAfter", 0),
				new XAttribute("Bold", true),
				title);
		}

		public static string PlusMinusErrorValue(this double errorValue)
		{
			return string.Format("(±{0})", ResultValue(errorValue));
		}

		public static string ResultValue(this double value)
		{
			return NormeRex.Data.NumericalFormatting.SignificantFigures(value, 4, null); 
		}

		/// <summary>
		/// Returning null lets callers pass the result straight into XElement content. LINQ to XML
		/// ignores null content, so no SheetName attribute is written.
		/// </summary>
		public static XAttribute TargetSheetNameOrNull(this string targetSheetName)
		{
			if (string.IsNullOrEmpty(targetSheetName)) return null;
			return new XAttribute(Exr + "SheetName", targetSheetName);
		}
	}
}
