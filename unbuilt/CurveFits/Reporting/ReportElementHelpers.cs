/*
 * Static builders for the XML pieces of a report layout: "Col" cells, "Rep" entries, "Text"
 * paragraphs and "Shape" icons, plus formatted captions. Layout hints such as AutoFit,
 * MergeColumns, RowSpacing, RowHeight and SheetName go in the namespace exposed by XNamespaceExr,
 * while Id, Bold, borders and AlignmentBody are plain attributes. Many builders return null for an
 * absent option, and LINQ to XML skips null content, so results can go straight into an XElement
 * constructor. Booleans are written as lowercase "true"/"false".
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CurveFits.Reporting
{
    public static class ReportElementHelpers
    {
        /// <summary>
        /// Every NewAttributeXNamespaceExr overload prefixes its attribute name with this
        /// namespace.
        /// </summary>
        public static XNamespace XNamespaceExr { get { return exr; } }
        private static readonly XNamespace exr = "http://www.normerex.com/ReportExcelRender";
		/// <summary>
		/// Default caption that GetTextForRaw uses when no raw text is supplied.
		/// </summary>
		private const string RawText = "Raw";

		/// <summary>
		/// Units go in parentheses on the same line or after a newline, e.g. ("Conc", "nM") gives
		/// "Conc (nM)", or "Conc\n(nM)" with unitsOnNewLine; null or empty units return the title
		/// unchanged.
		/// </summary>
		public static string CreateTitleWithOptionalUnits(string title, string units, bool unitsOnNewLine = false) {
			if (!string.IsNullOrEmpty(units)) {
				if (unitsOnNewLine) {
					return string.Format("{0}\n({1})", title, units);
				} else {
					return string.Format("{0} ({1})", title, units);
				}
			}
			return title;
		}

		/// <summary>
		/// A null or empty name gives null, so the SheetName attribute is simply left off the
		/// enclosing element.
		/// </summary>
		public static XAttribute NewAttributeSheetNameIfSpecified(string targetSheetName)
        {
            return string.IsNullOrEmpty(targetSheetName) ? null : NewAttributeSheetName(targetSheetName);
        }

		public static XAttribute NewAttributeSheetName(string targetSheetName) {
			return NewAttributeXNamespaceExr("SheetName", targetSheetName);
		}

        /// <summary>
        /// AutoFit is added only when autoFit is true; otherwise the null argument adds nothing.
        /// </summary>
        public static XElement CreateWellsColumn(string wellsText, bool autoFit=false)
        {
            return new XElement("Col", wellsText, autoFit ? NewAttributeAutoFit() : null);
        }

        /// <summary>
        /// With no content this serializes as &lt;Col /&gt;, whereas NewColEmptyString's
        /// empty-string content gives &lt;Col&gt;&lt;/Col&gt;.
        /// </summary>
        public static XElement NewColEmpty()
        {
            return new XElement("Col");
        }

        public static XElement NewColEmptyString()
        {
            return NewCol("");
        }

        public static XElement NewCol(string s)
        {
            return new XElement("Col", s);
        }

        /// <summary>
        /// A null list yields an empty Col; otherwise each position becomes a child Rep, e.g.
        /// ["A1","A2"] gives
        /// &lt;Col&gt;&lt;Rep&gt;A1&lt;/Rep&gt;&lt;Rep&gt;A2&lt;/Rep&gt;&lt;/Col&gt;.
        /// </summary>
        public static XElement NewColReps(IEnumerable<string> reps)
        {
            if (reps == null)
            {
                return NewColEmpty();
            }
            return new XElement("Col", reps.Select(pos => NewRep(pos)));
        }

        /// <summary>
        /// A null list returns null, so no column is added at all, unlike NewColReps' empty Col.
        /// row must be a valid index, or List indexing throws ArgumentOutOfRangeException. A null
        /// entry at that row still yields an empty Col.
        /// </summary>
        public static XElement NewColRepsForRow(List<IEnumerable<string>> positionsForEachRow, int row)
        {
            if (positionsForEachRow == null)
            {
                return null;
            }
            return NewColReps(positionsForEachRow[row]);
        }

        public static XElement NewRep(string pos)
        {
            return new XElement("Rep", pos);
        }

		/// <summary>
		/// Yields one or two Col elements, an optional Shape cell filled with colour and then the
		/// sample name, so callers add the whole sequence as content.
		/// </summary>
		public static IEnumerable<XElement> NewColsSampleName(bool includeSampleIcon, string sampleName, string colour) {
			if (includeSampleIcon) {
				yield return new XElement("Col", new XElement("Shape", new XAttribute("FillColour", colour)));
			}
			yield return new XElement("Col", sampleName);
		}

		public static XElement NewColAutoFit(string text)
        {
            return new XElement("Col", text, NewAttributeAutoFit());
        }

        /// <summary>
        /// Passing false writes an explicit AutoFit="false" rather than leaving the attribute out.
        /// </summary>
        public static XAttribute NewAttributeAutoFit(bool autoFit=true)
        {
            return NewAttributeXNamespaceExr("AutoFit", autoFit);
        }

        /// <summary>
        /// Returns null when condition is false, so the column drops out of its row.
        /// </summary>
        public static XElement NewColAutoFit(bool condition, string text)
        {
            return condition ? NewColAutoFit(text) : null;
        }

		public static XAttribute NewAttributeAlignmentBodyCentre() {
			return NewAttribute("AlignmentBody", "Centre");
		}

		public static XElement NewColConc(string concentrationText, string concUnitsXAxis, bool concUnitsOnNewLine) {
			return new XElement("Col",
				CreateTitleWithOptionalUnits(concentrationText, concUnitsXAxis, concUnitsOnNewLine),
				NewAttributeAlignmentBodyCentre()
				);
		}

        public static string GetTextForRaw(string rawText)
        {
            return string.IsNullOrEmpty(rawText) ? RawText : rawText;
        }

		/// <summary>
		/// Supplied raw text is returned as is, whatever the flag; only the default "Raw" gets
		/// "(Corrected)" on a new line when addBlankCorrected is set.
		/// </summary>
		public static string GetTextForRaw(string rawText, bool addBlankCorrected) {
			if (!string.IsNullOrEmpty(rawText)) {
				return rawText;
			} else {
				var result = RawText;
				if (addBlankCorrected) {
					result += "\n(Corrected)";
				}
				return result;
			}
		}

		/// <summary>
		/// For example, "Raw" becomes "Raw\n(Average)".
		/// </summary>
		public static string FormatWithAverageOnNewLine(string rawText) {
			return string.Format("{0}\n(Average)", rawText);
		}

		public static XAttribute NewAttribute(string attributeName, string value) {
			return new XAttribute(attributeName, value);
		}

		/// <summary>
		/// bool.ToString gives "True"/"False", so it is lowercased before being written.
		/// </summary>
		public static XAttribute NewAttribute(string attributeName, bool value) {
			return new XAttribute(attributeName, value.ToString().ToLower());
		}

		public static XAttribute NewAttributeId(string id) {
			return NewAttribute("Id", id);
		}

		public static XAttribute NewAttributeXNamespaceExr(string attributeName, string value)
        {
            return new XAttribute(XNamespaceExr + attributeName, value);
        }

        public static XAttribute NewAttributeXNamespaceExr(string attributeName, int value)
        {
            return ReportElementHelpers.NewAttributeXNamespaceExr(attributeName, value.ToString());
        }

        public static XAttribute NewAttributeXNamespaceExr(string attributeName, double value)
        {
            return ReportElementHelpers.NewAttributeXNamespaceExr(attributeName, value.ToString());
        }

        public static XAttribute NewAttributeXNamespaceExr(string attributeName, bool value)
        {
            return ReportElementHelpers.NewAttributeXNamespaceExr(attributeName, value.ToString().ToLower());
        }

		public static XAttribute NewAttributeFloat(bool @float = true) {
			return NewAttributeXNamespaceExr("Float", @float);
		}

		public static XAttribute NewAttributeColumnWidth(int columnWidth) {
			return NewAttributeXNamespaceExr("ColumnWidth", columnWidth);
		}

		public static XAttribute NewAttributeRowHeight(int height) {
			return NewAttributeXNamespaceExr("RowHeight", height);
		}

		public static XAttribute NewAttributeRowHeight(double height) {
			return NewAttributeXNamespaceExr("RowHeight", height);
		}

		public static XAttribute NewAttributeBorderRight(bool b) {
			return NewAttribute("BorderRight", b);
		}

		public static XAttribute NewAttributeBorderLeft(bool b) {
			return NewAttribute("BorderLeft", b);
		}

		public static XElement NewColHeaderForSampleTypeGraphic() {
			return new XElement("Col",
				"",
				NewAttributeAutoFit(false),
				NewAttributeColumnWidth(2),
				NewAttributeAlignmentBodyCentre(),
				NewAttributeBorderRight(false)); }

        /// <summary>
        /// Each option is written only when it is active: MergeColumns when above 0, WrapText when
        /// true, RowHeight when above 0, SheetName when not empty. The text follows the attributes
        /// as content.
        /// </summary>
        public static XElement NewTextElement(string id, string text, int numMergeColumns, bool wrapText, double rowHeight, string targetSheetName = "")
        {
            return new XElement("Text",
                NewAttributeId(id), 
                NewAttributeSheetNameIfSpecified(targetSheetName),
                numMergeColumns > 0 ? NewAttributeXNamespaceExr("MergeColumns", numMergeColumns) : null, 
                wrapText ? NewAttributeXNamespaceExr("WrapText", "true") : null, 
                rowHeight > 0 ? NewAttributeRowHeight(rowHeight) : null, 
                text);
        }

        /// <summary>
        /// A rowHeight of 0 means the full overload leaves out RowHeight, and wrapping is off.
        /// </summary>
        public static XElement NewTextElement(string id, string text, int numMergeColumns = 0, string targetSheetName = "")
        {
            return NewTextElement(id, text, numMergeColumns, wrapText: false, rowHeight: 0, targetSheetName: targetSheetName);
        }

		/// <summary>
		/// Null or empty text returns null, so no title is added. Otherwise the element is a bold
		/// "TableTitle" merged across mergeColumns (default 3), with RowSpacingAfter set to 0.
		/// </summary>
		public static XElement NewTextElementTableHeader(string text, string targetSheetName = "", int mergeColumns = 3)
        {
			if (string.IsNullOrEmpty(text)) return null;
			return new XElement("Text", 
				NewAttributeId("TableTitle"), 
				NewAttribute("Bold", "true"), 
				NewAttributeSheetNameIfSpecified(targetSheetName),
				NewAttributeXNamespaceExr("RowSpacingAfter", 0), 
				NewAttributeXNamespaceExr("MergeColumns", mergeColumns), 
				text);
        }

        /// <summary>
        /// The Id gets a "Text" prefix, e.g. id "1" gives "Text1".
        /// </summary>
        public static XElement NewTextElementHighlightKey(string id, string colour, string text, string targetSheetName = "")
        {
            return new XElement("Text", 
                NewAttributeId("Text" + id), 
                NewAttributeSheetNameIfSpecified(targetSheetName),
                text);
        }
      
        /// <summary>
        /// This variant and the two after it differ only in which of RowSpacingBefore and
        /// RowSpacingAfter they set to 0.
        /// </summary>
        public static XElement NewTextElementNoRowSpacingAfter(string id, string text, string targetSheetName = "")
        {
            return new XElement("Text",
                NewAttributeId(id), 
                NewAttributeSheetNameIfSpecified(targetSheetName),
                NewAttributeXNamespaceExr("RowSpacingAfter", 0), 
                text);
        }

        public static XElement NewTextElementNoRowSpacingBefore(string id, string text, string targetSheetName = "")
        {
            return new XElement("Text", 
                NewAttributeId(id),
                NewAttributeSheetNameIfSpecified(targetSheetName),
                NewAttributeXNamespaceExr("RowSpacingBefore", 0), 
                text);
        }

        public static XElement NewTextElementNoRowSpacingBeforeOrAfter(string id, string text, string targetSheetName = "")
        {
            return new XElement("Text",
                NewAttributeId(id),
                NewAttributeSheetNameIfSpecified(targetSheetName),
                NewAttributeXNamespaceExr("RowSpacingBefore", 0),
                NewAttributeXNamespaceExr("RowSpacingAfter", 0), 
                text);
        }

		/// <summary>
		/// Yields two Text elements whose Ids append 1 and 2, e.g. "Note" gives "Note1" and
		/// "Note2". The first sets RowSpacingAfter to 0 and the second sets RowSpacingBefore to 0,
		/// so no spacing is added between them.
		/// </summary>
		public static IEnumerable<XElement> NewTextElement(string id, string text1, string text2, string targetSheetName = "") {
			yield return new XElement("Text",
				NewAttributeId(id + 1), 
				NewAttributeSheetNameIfSpecified(targetSheetName),
				NewAttributeXNamespaceExr("RowSpacingAfter", 0), 
				text1);
			yield return new XElement("Text",
				NewAttributeId(id + 2), 
				NewAttributeSheetNameIfSpecified(targetSheetName),
				NewAttributeXNamespaceExr("RowSpacingBefore", 0), 
				text2);
		}
    }
}
