/*
 * Adds text watermark shapes to a Word document's pages when the report definition has watermark
 * text. AddWatermarks walks every paragraph in document order, uses a LayoutCollector to find each
 * paragraph's start page, and appends one watermark to the first eligible paragraph on a page.
 * CreateWatermark builds that shape from the definition's text, transparency and outline settings.
 */
namespace ReportExport
{
	using NormeRex.Data.Xml;
	using Aspose.Words;
	using Aspose.Words.Drawing;
	using System.Drawing;
	using System;
	using NodeType = Aspose.Words.NodeType;
	using BaseReportElement = NormeRex.Data.Xml.BaseReportElement;
	using Aspose.Words.Layout;

	internal class WatermarkApplier
	{
		private readonly WordReportDefinition wordFileInfo;

		public WatermarkApplier(WordReportDefinition wordFileInfo)
		{
			this.wordFileInfo = wordFileInfo;
		}

		private WordReportDefinition WordFileInfo
		{
			get { return this.wordFileInfo; }
		}

		public void AddWatermarks(Document doc)
		{
			if (string.IsNullOrEmpty(this.WordFileInfo.WatermarkText)) return;

			NodeCollection paragraphs = doc.GetChildNodes(NodeType.Paragraph, true);
			LayoutCollector layoutCollector = new LayoutCollector(doc);
			int pageNumber = 1;
			foreach (Node node in paragraphs)
			{
				Paragraph para = ParagraphCast.Convert(node);
				// Only the first paragraph that starts on a page not yet watermarked gets a watermark,
				// so each such page receives exactly one; later paragraphs on that page no longer
				// reach pageNumber.
				if (layoutCollector.GetStartPageIndex(para) >= pageNumber)
				{
					// Paragraphs inside a group shape are skipped, so the page's watermark goes to
					// a later paragraph that starts there, if any.
					if (para.GetAncestor(NodeType.GroupShape) == null)
					{
						doc.CompatibilityOptions.OptimizeFor(Aspose.Words.Settings.MsWordVersion.Word2002);
						// Re-reading the start page skips pages where no paragraph starts; for
						// example, a paragraph starting on page 4 while pageNumber is 2 watermarks
						// page 4 and then sets pageNumber to 5.
						pageNumber = layoutCollector.GetStartPageIndex(para);
						Shape watermark = this.CreateWatermark(doc, pageNumber);
						para.AppendChild(watermark);
						pageNumber++;
					}
				}
			}
		}

		private Shape CreateWatermark(Document doc, int pageNumber)
		{
			// GetPageInfo takes a zero-based index, hence pageNumber - 1; Top is a quarter of that
			// page's height, e.g. 198 points on a 792-point page.
			var shape = new Shape(doc, ShapeType.TextPlainText)
			{
				Name = $"WaterMark_{Guid.NewGuid()}",
				WrapType = WrapType.None,
				TextPath =
				{
					Text = this.WordFileInfo.WatermarkText,
					FontFamily = WatermarkSettingsBase.WatermarkFontName,
				},
				Width = 500,
				Height = 130,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				Rotation = 340,
				Fill =
				{
					Opacity = 1 - this.WordFileInfo.EffectiveWatermarkTransparency,
					Color = Color.Black
				},
				StrokeColor = Color.Transparent,
				Top = doc.GetPageInfo(pageNumber - 1).HeightInPoints / 4
			};
			Shape ret = shape;

			// To add an outline to the watermark
			if (this.WordFileInfo.WatermarkOutline)
			{
				// Replaces the transparent stroke set in the initializer.
				ret.StrokeColor = this.WordFileInfo.WatermarkOutlineColor;
			}

			return ret;
		}
	}
}
