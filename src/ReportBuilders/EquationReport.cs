/*
 * Turns a MathML string into a report equation element by parsing it into an XML element that is
 * embedded in the equation. Blank or whitespace-only markup yields nothing. Malformed markup is
 * logged and rethrown as an ArgumentException.
 */
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ReportBuilders
{
	internal class EquationReport : ReportConverterBase<EquationData>
	{
		private readonly ILog mrLog;

		public EquationReport(ILog rLog)
		{
			mrLog = rLog;
		}

		private ILog Log { get { return mrLog; } }

		protected override IEnumerable<BaseReportElement> BuildElements(EquationData rTableData)
		{
			if (string.IsNullOrWhiteSpace(rTableData.MathMLString))
				yield break;

			var equation = new ReportEquation()
			{
				Id = rTableData.Id,
				Any = CreateMathMLNode(rTableData.MathMLString),
				SheetName = rTableData.SheetName
			};
			// Float and FloatSpecified keep their defaults unless a value was supplied.
			if (rTableData.Float.HasValue)
			{
				equation.Float = rTableData.Float.Value;
				equation.FloatSpecified = true;
			}
			yield return equation;
		}

		private XmlElement CreateMathMLNode(string rStrMathML)
		{
			try
			{
				return UseMathMLString(rStrMathML);
			}
			catch (Exception e)
			{
				Log.Error("Failed to build Equation MathML node.", e);
				// The parse error is kept as the inner exception, so callers see an
				// ArgumentException that still carries its cause.
				throw new ArgumentException("Input MathML is incorrect.", e);
			}
		}

		private XmlElement UseMathMLString(string rStrMathML)
		{
			var xDoc = new XmlDocument();
			// With a null resolver, LoadXml does not fetch external resources, such as DTDs, that
			// the markup references.
			xDoc.XmlResolver = null;
			xDoc.LoadXml(rStrMathML);
			return xDoc.DocumentElement;
		}
	}
}
