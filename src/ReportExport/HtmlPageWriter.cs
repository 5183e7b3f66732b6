using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using NormeRex.ReportXmlConversion;
using NormeRex.ReportXmlConversion.Exceptions;

namespace ReportExport
{
	/// <summary>
	/// Converter that converts data from the report XML file to a HTML web page file.
	/// </summary>
	class HtmlPageWriter: ConverterEngineBase
	{
		#region data members

			private const Int32 DefaultLeftMargin       = 20;
			private const Int32 DefaultBottomMargin     = 20;
			private readonly ReportElementHolder mReport;


		#endregion

		#region constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="HtmlPageWriter"/> class.
			/// </summary>
			/// <param name="settings">Settings.</param>
			/// <param name="logger">Logger.</param>
			public HtmlPageWriter(ReportExportSettings settings, ILog logger)
				: base(settings, logger)
			{
				// The element list is built once, at construction time, from the settings.
				mReport = new ElementListBuilder(settings).Export();
			}

		#endregion

		#region overridden methods

			/// <summary>
			/// Specifies if this output format is supported.
			/// </summary>
			/// <returns><c>true</c>, if HTMLPage or HTMLBody is specified, <c>false</c> otherwise.</returns>
			public override Boolean CanConvert()
			{
				return Settings.SaveFormat == FileSaveFormat.HTMLPage
					|| Settings.SaveFormat == FileSaveFormat.HTMLBody;
			}

			/// <summary>
			/// Converts the data into the desired output.
			/// </summary>
			public override void Run()
			{
				// check duplicate id's 
				this.CheckForDuplicateIds(mReport.Elements);

				// Only the first HtmlPage element is used. When there is none, htmlPage is null
				// and the head/body snippet writers write nothing.
				var htmlPage = mReport.Elements.OfType<HtmlPage>().FirstOrDefault();
			
				using (StringWriter stringWriter = new StringWriter())
				using (var htmlTextWriter = new HtmlTextWriter(stringWriter))
				{
					this.WriteBeginReport(htmlTextWriter, htmlPage);
					this.WriteEndReport(htmlTextWriter, htmlPage);

					// The whole document is built in memory and then written in one call, which
					// replaces any existing file at the output path.
					File.WriteAllText(Settings.OutputFilePath, stringWriter.ToString());
				}
			}

			/// <summary>
			/// Writes the beginning of the report. Note: the differences between output types.
			/// </summary>
			/// <param name="htmlWriter">HTML text writer.</param>
			/// <param name="htmlPage">HTML page.</param>
			private void WriteBeginReport(HtmlTextWriter htmlWriter, HtmlPage htmlPage)
			{
				using (var inlineStyling = new StringWriter())
				{
					this.WriteReportStyling(inlineStyling);
					var writer = new StringWriter();

					try
					{
						// The content is rendered before the opening markup because rendering adds
						// margin, float and watermark CSS to inlineStyling. The style block in the
						// head is only complete after this call.
						this.WriteContent(writer, inlineStyling, htmlPage);
						this.WriteBodyBegin(htmlWriter, inlineStyling, htmlPage);

						// The buffered content is appended after the opening markup, so the output
						// keeps document order even though it was generated later.
						htmlWriter.Write(writer.ToString());
					}
					finally
					{
						writer?.Dispose();
					}
				}
			}

			/// <summary>
			/// Writes the body with the report elements.
			/// </summary>
			/// <param name="writer">Writer.</param>
			/// <param name="reportStylingWriter">Inline styling writer.</param>
			/// <param name="htmlPage">HTML page.</param>
			private void WriteContent(StringWriter writer, StringWriter reportStylingWriter, HtmlPage htmlPage)
			{
				using (var htmlWriter = new HtmlTextWriter(writer))
				{
					htmlWriter.RenderBeginTag(HtmlTextWriterTag.Body);

					this.WriteBodyHtml(htmlWriter, htmlPage, InsertLocation.Before);

					var elementDispatcher = new ReportElementDispatcher(htmlWriter, reportStylingWriter, Settings.OutputFilePath, mReport);

					// Content
					Boolean floatingOpen = false;
					Boolean floatStyleWritten = false;

					for (var i = 0; i < this.mReport.Elements.Count; i++)
					{
						// This looks one element ahead. Element i opens the floating table when
						// the next element floats, so the element just before a run of floated
						// ones becomes the first cell of the row.
						var elementStartsFloating = ((i + 1) < this.mReport.Elements.Count &&
						                             this.mReport.Elements[i + 1] is BaseReportElementWithId
						                             && ((((BaseReportElementWithId) this.mReport.Elements[i + 1]).HtmlFloatSpecified
						                                  && ((BaseReportElementWithId) this.mReport.Elements[i + 1]).HtmlFloat == true)));

						// Elements without an id are skipped for rendering. They still count as
						// the "next" element in the look-ahead, so a non-id element breaks a
						// floating run.
						if (!(this.mReport.Elements[i] is BaseReportElementWithId))
						{
							continue;
						}

						var element = (BaseReportElementWithId) this.mReport.Elements[i];

						this.WriteFloatingTable(
							element: element,
							htmlWriter: htmlWriter,
							nextElementFloats: elementStartsFloating,
							floatingOpen: ref floatingOpen);

						// The first element never counts as floating, because no preceding element
						// exists to open a table for it.
						var elementIsFloating = element.HtmlFloatSpecified && element.HtmlFloat && i != 0;

						this.WriteElementHtmlFloat(
							element: element,
							htmlWriter: htmlWriter,
							styleBody: reportStylingWriter,
							elementDispatcher: elementDispatcher,
							elementIsFloating: elementIsFloating,
							elementStartsFloating: elementStartsFloating,
							floatStyleWritten: ref floatStyleWritten);
					}

					if (floatingOpen)
					{
						htmlWriter.RenderEndTag();
						htmlWriter.RenderEndTag();
					}

					this.WriteWatermark(htmlWriter, reportStylingWriter);

					this.WriteBodyHtml(htmlWriter, htmlPage, InsertLocation.After);

					// write end body
					htmlWriter.RenderEndTag();
				}
			}


			/// <summary>
			/// Writes the start of the body.
			/// </summary>
			/// <param name="htmlWriter">HTML text writer.</param>
			/// <param name="inlineStyling">Inline styling.</param>
			/// <param name="htmlPage">HTML page.</param>
			private void WriteBodyBegin(HtmlTextWriter htmlWriter, StringWriter inlineStyling, HtmlPage htmlPage)
			{
				switch (Settings.SaveFormat)
				{
					// just add a div, this means the renderer cannot handle css nor javascript.
					case FileSaveFormat.HTMLBody:
						// A body fragment gets only a wrapping div. No head or style block is
						// emitted, so collected CSS is not written in this format.
						htmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
						break;
					case FileSaveFormat.HTMLPage:
						htmlWriter.RenderBeginTag(HtmlTextWriterTag.Html);
						htmlWriter.RenderBeginTag(HtmlTextWriterTag.Head);

						// Head snippets marked Before go ahead of the generated style block, and
						// those marked After go behind it, so they can override it.
						this.WriteHtml(htmlWriter, htmlPage, InsertLocation.Before);

						string styling = inlineStyling.ToString();
						// The style tag is written only when some table style, margin or watermark
						// CSS was collected.
						if (!string.IsNullOrEmpty(styling))
						{
							htmlWriter.RenderBeginTag(HtmlTextWriterTag.Style);
							htmlWriter.Write(styling);
							htmlWriter.RenderEndTag();
						}

						this.WriteHtml(htmlWriter, htmlPage, InsertLocation.After);

						htmlWriter.RenderEndTag();
						break;
				}
			}


			/// <summary>
			/// Writes the end of the report.
			/// </summary>
			/// <param name="htmlWriter">HTML writer.</param>
			/// <param name="htmlPage">HTML page.</param>
			private void WriteEndReport(HtmlTextWriter htmlWriter, HtmlPage htmlPage)
			{
				htmlWriter.RenderEndTag();
			}


			/// <summary>
			/// Writes the head items of the page for the given insert location.
			/// </summary>
			/// <param name="htmlWriter">Html writer.</param>
			/// <param name="htmlPage">Html page.</param>
			/// <param name="insertLocation">Insert location.</param>
			private void WriteHtml(HtmlTextWriter htmlWriter, HtmlPage htmlPage, InsertLocation insertLocation)
			{
				if (htmlPage?.Head == null)
				{
					return;
				}

				// Only snippets whose Insert matches the requested location are written, in their
				// stored order, as raw XML.
				var renderableHeadItems = htmlPage.Head.Where(h => h.Insert == insertLocation)
					.Select(w => w.Item);

				foreach (var headPart in renderableHeadItems)
				{
					htmlWriter.Write(headPart.OuterXml);
				}
			}

			/// <summary>
			/// Writes the body items of the page for the given insert location.
			/// </summary>
			/// <param name="htmlWriter">Html writer.</param>
			/// <param name="htmlPage">Html page.</param>
			/// <param name="insertLocation">Insert location.</param>
			private void WriteBodyHtml(HtmlTextWriter htmlWriter, HtmlPage htmlPage, InsertLocation insertLocation)
			{
				if (htmlPage?.Body == null)
				{
					return;
				}

				var renderableBodyItems = htmlPage.Body.Where(b => b.Insert == insertLocation)
					.Select(b => b.Item);

				foreach (var bodyPart in renderableBodyItems)
				{
					htmlWriter.Write(bodyPart.OuterXml);
				}
			}

			/// <summary>
			/// Writes the element, wrapped in a floated cell when it takes part in floating.
			/// </summary>
			/// <param name="element">Element.</param>
			/// <param name="htmlWriter">HTML writer.</param>
			/// <param name="styleBody">Inline body style.</param>
			/// <param name="elementDispatcher">Element renderer.</param>
			/// <param name="elementIsFloating">Element is floating.</param>
			/// <param name="elementStartsFloating">Element starts floating.</param>
			/// <param name="floatStyleWritten">Float style written.</param>
			private void WriteElementHtmlFloat(BaseReportElementWithId element,
													HtmlTextWriter htmlWriter,
													StringWriter styleBody,
													ReportElementDispatcher elementDispatcher,
													bool elementIsFloating,
													bool elementStartsFloating, 
													ref bool floatStyleWritten)
			{
				var open = false;

				// An element gets its own cell either when it opens a floating run or when it is
				// part of one.
				if (elementStartsFloating | elementIsFloating)
				{
					open = true;
					htmlWriter.AddAttribute(HtmlTextWriterAttribute.Class, "dtFloated");

					// The shared class rule is emitted at most once per report, however many
					// elements float.
					if (!floatStyleWritten)
					{
						floatStyleWritten = true;
						styleBody.Write(".dtFloated{vertical-align: top;}");
					}

					htmlWriter.RenderBeginTag(HtmlTextWriterTag.Td);
				}

				this.WriteBeginElementHtml(element, htmlWriter, styleBody);

				elementDispatcher.Render(element);

				// The break is left out when the next element floats, so the two stay on one line
				// inside the table row instead of stacking.
				if (!elementStartsFloating)
				{
					htmlWriter.WriteBreak();
				}

				if (open)
				{
					htmlWriter.RenderEndTag();
				}
			}


			/// <summary>
			/// Closes the table of floated elements or opens a new one.
			/// </summary>
			/// <param name="element">Element.</param>
			/// <param name="htmlWriter">HTML writer.</param>
			/// <param name="nextElementFloats">The next element floats.</param>
			/// <param name="floatingOpen">Floating table is open.</param>
			private void WriteFloatingTable(BaseReportElementWithId element,
												HtmlTextWriter htmlWriter, 
												bool nextElementFloats, 
												ref bool floatingOpen)
			{
				if (floatingOpen)
				{
					// The row is closed at the first element that does not float. The two end tags
					// close the Tr and the Table opened below.
					if (!element.HtmlFloat)
					{
						htmlWriter.RenderEndTag();
						htmlWriter.RenderEndTag();
						floatingOpen = false;
					}
				}

				// A new table is opened only when none is open. This keeps consecutive floated
				// elements in a single row.
				if (!floatingOpen & nextElementFloats)
				{
					floatingOpen = true;
					// The -3px left margin is applied to the table through the style attribute.
					htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, "-3px");
					htmlWriter.RenderBeginTag(HtmlTextWriterTag.Table);
					htmlWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
				}
			}


			/// <summary>
			/// Writes the margin css of the element and adds its id attribute.
			/// </summary>
			/// <param name="element">Element.</param>
			/// <param name="htmlWriter">Html writer.</param>
			/// <param name="styleBody">Style body.</param>
			private void WriteBeginElementHtml(BaseReportElementWithId element, HtmlTextWriter htmlWriter, StringWriter styleBody)
			{
				// Spaces become underscores and a leading digit gets an underscore prefix, so the
				// value works as an HTML id and a CSS selector. For example, "3 Results" becomes
				// "_3_Results".
				var elementIdText = element.Id.Replace(" ", "_");

				if (Regex.IsMatch(elementIdText, @"^\d"))
				{
					elementIdText = "_" + elementIdText;
				}

				var styleText = this.GetElementCssMarginText(element, elementIdText);

				// Write css
				if (!string.IsNullOrEmpty(styleText))
				{
					styleBody.Write(styleText);
				}

				// The id attribute is queued here and attaches to the next tag the dispatcher
				// renders for this element.
				htmlWriter.AddAttribute(HtmlTextWriterAttribute.Id, elementIdText);
			}


			/// <summary>
			/// Writes the styling of the group tables.
			/// </summary>
			/// <param name="reportStylingWriter">Report styling writer.</param>
			private void WriteReportStyling(StringWriter reportStylingWriter)
			{
				var dataTables = this.mReport.Elements.Where(e => e is GroupTable).ToArray();

				foreach (var element in dataTables)
				{
					var table = (GroupTable) element;

					// Only group tables with a style template contribute CSS, keyed by their
					// element id.
					if (table.StyleTemplateSpecified)
					{
						reportStylingWriter.Write(TableStyles.GetStyleCss(table.StyleTemplate, table.Id));
					}
				}
			}

			/// <summary>
			/// Writes the watermark to the stream
			/// </summary>
			/// <param name="htmlWriter">Html writer.</param>
			/// <param name="styleBody">Style body.</param>
			private void WriteWatermark(HtmlTextWriter htmlWriter, StringWriter styleBody)
			{
				// The watermark div and its CSS are added only when watermark text is present. It
				// is written after all elements.
				if (!string.IsNullOrEmpty(this.mReport.WatermarkText))
				{
					styleBody.WriteLine(WatermarkStyles.BuildWatermarkCss(this.mReport));

					htmlWriter.AddAttribute(HtmlTextWriterAttribute.Class, "watermark");
					htmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
					htmlWriter.Write(this.mReport.WatermarkText);
					htmlWriter.RenderEndTag();
				}
			}

			/// <summary>
			/// Checks for duplicate element ids and throws when any are found.
			/// </summary>
			/// <param name="elements">Report elements</param>
			private void CheckForDuplicateIds(IEnumerable<BaseReportElement> elements)
			{
				// Ids are compared exactly as stored. Only elements that carry an id take part.
				var duplicates = elements
					.OfType<BaseReportElementWithId>()
					.GroupBy(s => s.Id)
					.Select(s => new { Id = s.Key, Count = s.Count() })
					.Where(s => s.Count > 1)
					.ToArray();

				if (duplicates.Any()) { 
					// All duplicated ids are reported together, not only the first one found.
					throw new DuplicateElementIdException(duplicates.Select(s => s.Id));
				}
			}

			/// <summary>
			/// Gets the generated element css margin text.
			/// </summary>
			/// <returns>The element css margin text.</returns>
			/// <param name="element">Element.</param>
			/// <param name="elementId">Element id used as selector.</param>
			private string GetElementCssMarginText(BaseReportElementWithId element, string elementId)
			{
				// The returned text is never empty; at minimum it is a selector with braces.
				var styleText = "#" + elementId + "{";
				if (!string.IsNullOrEmpty(element.HtmlMargin))
				{
					// HtmlMargin is a comma list of pixel values. "10,0,5,0" becomes "margin: 10px
					// 0px 5px 0px;". When HtmlMargin is set, the individual margin properties are
					// ignored.
					styleText += "margin: " + element.HtmlMargin.Replace(",", "px ") + "px;";
				}
				else
				{
					// Left and bottom margins are always written and fall back to 20px. Top and
					// right margins appear only when specified.
					styleText += "margin-left: " + (element.HtmlMarginLeftSpecified ? element.HtmlMarginLeft : DefaultLeftMargin) + "px;";

					if (element.HtmlMarginTopSpecified)
					{
						styleText += "margin-top: " + element.HtmlMarginTop + "px;";
					}
					if (element.HtmlMarginRightSpecified)
					{
						styleText += "margin-right: " + element.HtmlMarginRight + "px;";
					}

					styleText += "margin-bottom: " + (element.HtmlMarginBottomSpecified ? element.HtmlMarginBottom : DefaultBottomMargin) + "px;";
				}
				styleText += "}";
				return styleText;
			}

		#endregion
	}
}
