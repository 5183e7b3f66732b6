/*
 * Builds the small LINQ to XML pieces (Col, Rep, Text, Series, table cells and their attributes)
 * that report plug-ins put together into a Report document. Many builders return null, or leave an
 * attribute out, when an option is off or an input is empty. XElement ignores null content, so
 * callers can pass these results straight into a parent element without checking them. Attributes
 * meant for the report renderer go through NewAttributeXNamespaceExr, which puts them in the exr
 * namespace, while NewAttribute(name, value) leaves them unqualified. Before attaching them, the
 * exr overloads turn ints, doubles and bools into strings, and bools are lowered to "true" or
 * "false".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayRun;

namespace AssayPlugIns.ReportElements
{
    public static partial class ReportElementHelpers
    {
        /// <summary>
        /// Default header text that both GetTextForRaw overloads fall back to when the caller gives
        /// null or an empty string.
        /// </summary>
        const string RawText = "Raw";

        /// <summary>
        /// Namespace for attributes read by the report renderer. It is exposed through
        /// XNamespaceExr so other classes can build names in it, as CreateTwoPointLineSeries does.
        /// </summary>
        static readonly XNamespace exr = "http://www.normerex.com/ReportExcelRender";
        public static XNamespace XNamespaceExr => exr;

        /// <summary>
        /// ("Conc", "ng/mL") gives "Conc (ng/mL)", and with unitsOnNewLine it gives
        /// "Conc\n(ng/mL)". Null or empty units return the title unchanged, and a null title then
        /// comes back as null.
        /// </summary>
        public static string CreateTitleWithOptionalUnits(string title, string units, bool unitsOnNewLine = false)
        {
            if (!string.IsNullOrEmpty(units))
            {
                if (unitsOnNewLine)
                {
                    return $"{title}\n({units})";
                }
                else
                {
                    return string.Format("{0} ({1})", title, units);
                }
            }
            else
            {
                return title;
            }
        }

        /// <summary>
        /// Returns null when there is no sheet name, so the attribute drops out of the element. All
        /// Text builders here call this with their default "" sheet name.
        /// </summary>
        public static XAttribute NewAttributeSheetNameIfSpecified(string targetSheetName)
        {
            return string.IsNullOrEmpty(targetSheetName) ? null : NewAttributeSheetName(targetSheetName);
        }

        public static XAttribute NewAttributeSheetName(string targetSheetName)
        {
            return NewAttributeXNamespaceExr("SheetName", targetSheetName);
        }

        /// <summary>
        /// When autoFit is false the attribute argument is null and the Col holds only the text.
        /// </summary>
        public static XElement CreateWellsColumn(string wellsText, bool autoFit = false)
        {
            return new XElement("Col", wellsText, autoFit ? NewAttributeAutoFit(true) : null);
        }

        /// <summary>
        /// Gives a Col with no content at all, which serializes as a self-closed element.
        /// NewColEmptyString gives one holding an empty string, which serializes with separate open
        /// and close tags.
        /// </summary>
        public static XElement NewColEmpty()
        {
            return new XElement("Col");
        }

        public static XElement NewColEmptyString()
        {
            return NewCol("");
        }

        /// <summary>
        /// Fills the cell with the shared NA marker that ResultEndpoint defines.
        /// </summary>
        public static XElement NewColNA()
        {
            return NewCol(ResultEndpoint.NATEXT);
        }

        public static XElement NewCol(double d, NumberFormattingOptions numberFormattingOptions)
        {
            // The number is formatted to text first, so the Col holds the same string the
            // formatting options give elsewhere.
            var s = NumberFormattingHelpers.Format(d, numberFormattingOptions);
            return NewCol(s);
        }

        public static XElement NewCol(string s)
        {
            return new XElement("Col", s);
        }

        /// <summary>
        /// Null reps still give an empty Col rather than null, so the cell keeps its place in the
        /// row. Otherwise there is one Rep child for each position, in order.
        /// </summary>
        public static XElement NewColReps(IEnumerable<string> reps)
        {
            if (reps == null)
                return NewColEmpty();
            return new XElement("Col", from pos in reps
                                       select NewRep(pos));
        }

        /// <summary>
        /// Unlike NewColReps, a null list returns null, so the whole Col drops out of the row. A
        /// row outside the list throws ArgumentOutOfRangeException from the List indexer.
        /// </summary>
        public static XElement NewColRepsForRow(List<IEnumerable<string>> positionsForEachRow, int row)
        {
            if (positionsForEachRow == null)
                return null;
            var reps = positionsForEachRow[row];
            return NewColReps(reps);
        }

        public static XElement NewRep(string pos)
        {
            return new XElement("Rep", pos);
        }

        /// <summary>
        /// Yields two Cols when the icon is included: a Shape filled with the colour, then the
        /// name. Otherwise it yields only the name Col. The iterator runs lazily, when the sequence
        /// is enumerated, for example when it is added to a parent XElement.
        /// </summary>
        public static IEnumerable<XElement> NewColsSampleName(bool includeSampleIcon, string sampleName, string colour)
        {
            if (includeSampleIcon)
            {
                yield return new XElement("Col",
                                          new XElement("Shape",
                                                        new XAttribute("FillColour", colour)));
            }
            yield return new XElement("Col", sampleName);
        }

        public static XElement NewColAutoFit(string text)
        {
            return new XElement("Col", text, NewAttributeAutoFit(true));
        }

        public static XAttribute NewAttributeAutoFit(bool autoFit = true)
        {
            return NewAttributeXNamespaceExr("AutoFit", autoFit);
        }

        /// <summary>
        /// Returns null when the condition is false, so the column is simply left out of its
        /// parent.
        /// </summary>
        public static XElement NewColAutoFit(bool condition, string text)
        {
            return condition ? NewColAutoFit(text) : null;
        }

        public static XAttribute NewAttributeAlignmentBodyCentre()
        {
            return NewAttribute("AlignmentBody", "Centre");
        }

        /// <summary>
        /// Header text is the title with optional units from CreateTitleWithOptionalUnits, and the
        /// body cells under it are centred.
        /// </summary>
        public static XElement NewColConc(string concentrationText, string concUnitsXAxis, bool concUnitsOnNewLine)
        {
            var col = new XElement("Col", CreateTitleWithOptionalUnits(concentrationText, concUnitsXAxis, concUnitsOnNewLine),
                                          NewAttributeAlignmentBodyCentre());
            return col;
        }

        public static string GetTextForRaw(string rawText)
        {
            return string.IsNullOrEmpty(rawText) ? RawText : rawText;
        }

        /// <summary>
        /// A non-empty rawText is returned as given, whatever addBlankCorrected is. Otherwise the
        /// result is "Raw", or "Raw\n(Corrected)" when addBlankCorrected is true.
        /// </summary>
        public static string GetTextForRaw(string rawText, bool addBlankCorrected)
        {
            if (!string.IsNullOrEmpty(rawText))
                return rawText;
            var s = RawText;
            if (addBlankCorrected)
            {
                s += "\n(Corrected)";
            }
            return s;
        }

        public static string FormatWithAverageOnNewLine(string rawText)
        {
            // A null or empty rawText is not replaced, so the result is then just "\n(Average)".
            return $"{rawText}\n(Average)";
        }

        public static XAttribute NewAttribute(string attributeName, string value)
        {
            return new XAttribute(attributeName, value);
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", so it is lowered to match the "true"/"false" used
        /// elsewhere in the report XML.
        /// </summary>
        /// <summary>
        /// An attribute in the namespace of the prefix given ("ss": the spreadsheet's, else the report renderer's).
        /// </summary>
        public static XAttribute NewAttribute(string namespacePrefix, string attributeName, string value)
        {
            // The prefix "ss" selects the spreadsheet schema namespace. Any other prefix,
            // including null, falls back to the exr namespace.
            XNamespace ns = namespacePrefix == "ss" ? "urn:schemas-microsoft-com:office:spreadsheet" : exr;
            return new XAttribute(ns + attributeName, value);
        }

        public static XElement NewElement(XNamespace xNamespace, string name, params object[] content)
        {
            return new XElement(xNamespace + name, content);
        }

        public static XAttribute NewAttribute(string attributeName, bool value)
        {
            // bool.ToString gives "True" or "False", which is lowered here, so true becomes
            // "true".
            return new XAttribute(attributeName, value.ToString().ToLower());
        }

        public static XAttribute NewAttributeId(string id)
        {
            return NewAttribute("Id", id);
        }

        public static XAttribute NewAttributeXNamespaceExr(string attributeName, string value)
        {
            return new XAttribute(exr + attributeName, value);
        }

        public static XAttribute NewAttributeXNamespaceExr(string attributeName, int value)
        {
            // The int is written with ToString, for example 8 becomes "8".
            return NewAttributeXNamespaceExr(attributeName, value.ToString());
        }

        public static XAttribute NewAttributeXNamespaceExr(string attributeName, double value)
        {
            // double.ToString formats with the thread's current culture, so the decimal separator
            // follows that culture.
            return NewAttributeXNamespaceExr(attributeName, value.ToString());
        }

        public static XAttribute NewAttributeXNamespaceExr(string attributeName, bool value)
        {
            return NewAttributeXNamespaceExr(attributeName, value.ToString().ToLower());
        }

        public static XAttribute NewAttributeFloat(bool @float = true)
        {
            return NewAttributeXNamespaceExr("Float", @float);
        }

        public static XAttribute NewAttributeColumnWidth(int columnWidth)
        {
            return NewAttributeXNamespaceExr("ColumnWidth", columnWidth);
        }

        public static XAttribute NewAttributeRowHeight(int height)
        {
            return NewAttributeXNamespaceExr("RowHeight", height);
        }

        public static XAttribute NewAttributeRowHeight(double height)
        {
            return NewAttributeXNamespaceExr("RowHeight", height);
        }

        public static XAttribute NewAttributeBorderRight(bool b)
        {
            return NewAttribute("BorderRight", b);
        }

        public static XAttribute NewAttributeBorderLeft(bool b)
        {
            return NewAttribute("BorderLeft", b);
        }

        public static XAttribute NewAttributeAlignmentBody(ReportResults.ColumnHeader.Alignment alignment)
        {
            return NewAttribute("AlignmentBody", alignment.ToString());
        }

        public static XAttribute NewAttributeAlignmentHeader(ReportResults.ColumnHeader.Alignment alignment)
        {
            return NewAttribute("AlignmentHeader", alignment.ToString());
        }

        public static XAttribute NewAttributeRepOrientation(ReportResults.Orientation replicateOrienatation)
        {
            return NewAttribute("RepOrientation", replicateOrienatation.ToString());
        }

        public static XAttribute NewGroupSeparatorStyle(ReportResults.SeparatorStyle separatorStyle)
        {
            return NewAttribute("GroupSeparatorStyle", separatorStyle.ToString());
        }

        public static XElement NewColHeaderForSampleTypeGraphic()
        {
            // Header column for the sample-type graphic: empty text, a fixed width of 2, no
            // auto-fit, centred body and no right border.
            return new XElement("Col", "", NewAttributeAutoFit(false),
                NewAttributeColumnWidth(2), NewAttributeAlignmentBodyCentre(), NewAttributeBorderRight(false));
        }

        public static IEnumerable<XAttribute> NewAttributesReplicateOrienatationSettings(ReportResults.Orientation replicateOrienatation, ReportResults.SeparatorStyle separatorStyle)
        {
            // RepOrientation is always written. The separator style is added only for
            // OneGroupPerRow and is left out for every other orientation.
            yield return NewAttributeRepOrientation(replicateOrienatation);
            if (replicateOrienatation == ReportResults.Orientation.OneGroupPerRow)
            {
                yield return NewGroupSeparatorStyle(separatorStyle);
            }
        }

        /// <summary>
        /// Each option is added only when it is set: merge when numMergeColumns &gt; 0, wrap when
        /// wrapText is true, and height when rowHeight &gt; 0. For example, (id, text, 0, false, 0)
        /// gives just the Id attribute and the text.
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

        public static XElement NewTextElement(string id, string text, int numMergeColumns = 0, string targetSheetName = "")
        {
            // Fills in no wrapping and a row height of 0, so neither attribute is written.
            return NewTextElement(id, text, numMergeColumns, false, 0, targetSheetName);
        }

        public static XElement NewTextElementTableHeader(string text, bool @float = false, string targetSheetName = "", int mergeColumns = 3)
        {
            // Null or empty text returns null, so no table title appears. Every title gets the
            // fixed Id "TableTitle", bold text, no spacing after it, and a merge over 3 columns
            // unless another count is given.
            if (string.IsNullOrEmpty(text))
                return null;
            return new XElement("Text", NewAttributeId("TableTitle"),
                NewAttribute("Bold", "true"),
                @float ? NewAttributeFloat() : null,
                NewAttributeSheetNameIfSpecified(targetSheetName),
                NewAttributeXNamespaceExr("RowSpacingAfter", 0),
                NewAttributeXNamespaceExr("MergeColumns", mergeColumns),
                                text);
        }

        public static XElement NewTextElementHighlightKey(string id, string colour, string text, string targetSheetName = "")
        {
            // The Id is "Text" followed by id, so "1" becomes "Text1".
            return new XElement("Text",
                                NewAttributeId("Text" + id),
                NewAttributeSheetNameIfSpecified(targetSheetName),
                                text);
        }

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
        /// Yields two Text elements with no spacing between them, so they read as one block. Their
        /// ids are id + 1 and id + 2 by string concatenation, so "Text1" gives "Text11" and
        /// "Text12".
        /// </summary>
        public static IEnumerable<XElement> NewTextElement(string id, string text1, string text2, string targetSheetName = "")
        {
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

        public static XElement CreateTwoPointLineSeries(double x1, double y1, double x2, double y2, string name, string colour)
        {
            // This local shadows the field of the same name and holds the same namespace.
            XNamespace exr = ReportElementHelpers.XNamespaceExr;

            // A series of exactly two points, drawn as a line in the given colour with no markers.
            // The doubles go straight to XAttribute, which writes them in XML number format.
            return new XElement("Series",
                                new XAttribute(exr + "Orientation", "Horizontal"),
                                new XAttribute("Name", name),
                                new XAttribute("Type", "General"),
                                new XElement("Appearance", new XAttribute("LineShow", "true"), new XAttribute("LineColour", colour), new XAttribute("Marker", "None")),
                                new XElement("Point", new XAttribute("X", x1), new XAttribute("Y", y1)),
                                new XElement("Point", new XAttribute("X", x2), new XAttribute("Y", y2)));
        }
    
        /// <summary>
        /// A title cell of an HTML-like table (tr/td rows), spanning numColumns columns and rowSpan rows.
        /// </summary>
        public static XElement CreateXmlCellForTableTitle(string tag, int numColumns, int rowSpan, string text)
        {
            // colspan and rowspan are written only when the value is above 1, because a span of 1
            // is the default.
            return new XElement(tag,
                                numColumns > 1 ? new XAttribute("colspan", numColumns) : null,
                                rowSpan > 1 ? new XAttribute("rowspan", rowSpan) : null,
                                new XAttribute("class", "title"),
                                text);
        }

        /// <summary>
        /// A cell of an HTML-like table holding a result as reported, with its colours.
        /// </summary>
        public static XElement CreateXmlCellForResultEndpoint(string tag, ResultEndpoint resultEndpoint)
        {
            // Back and fore colours are added only when they are non-empty, and the cell text is
            // the result as reported.
            return new XElement(tag,
                                string.IsNullOrEmpty(resultEndpoint.BackColour) ? null : new XAttribute("BackColour", resultEndpoint.BackColour),
                                string.IsNullOrEmpty(resultEndpoint.Colour) ? null : new XAttribute("ForeColour", resultEndpoint.Colour),
                                resultEndpoint.ReportedResult);
        }
    }
}
