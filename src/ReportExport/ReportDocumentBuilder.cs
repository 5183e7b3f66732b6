/*
 * Builds a Word document from a report definition with Aspose.Words and saves it to the output
 * path. Run normalizes text line breaks, then picks one of three ways to build the body: render
 * each element into a blank document, fill a loaded template's macros, or fill the template once
 * per analyte and append the copies. After that it adds the header, footer, watermarks and, only
 * without a template, 1-inch margins, then saves in the format whose name matches the setting. The
 * constructor fixes the definition, the template flag and the helper objects once, and every later
 * step reads them.
 */
namespace ReportExport
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Aspose.Words;
    using Aspose.Words.Drawing;
    using Aspose.Words.Fields;
    using Aspose.Words.Saving;
    using NormeRex.Data;
    using NormeRex.Data.MatrixTransform;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Logging;
    using NormeRex.ReportXmlConversion;
    using PageBreakOrientation = NormeRex.Data.Xml.PageBreakOrientation;

    /// <summary>Report conversion to Word.</summary>
    internal class ReportDocumentBuilder : ConverterEngineBase
    {
        private readonly ReportPlaceholdersData reportPlaceholdersData;
        private readonly WordReportDefinition wordFileInfo;
        private readonly bool wordTemplatePresent;
        private readonly WatermarkApplier watermarkBuilder;
        private readonly WordReportBuilder macroReplacer;

        /// <summary>
        /// Runs once, before the first use of the type, so the Aspose license is set before any
        /// instance creates or loads a document.
        /// </summary>
        static ReportDocumentBuilder()
        {
            var license = new License();
            license.SetLicense("Aspose.Total.lic");
        }

        public ReportDocumentBuilder(ReportExportSettings settings, ILog log) : this(settings, null, log) {}

        public ReportDocumentBuilder(ReportExportSettings settings, WordReportDefinition wordReportDefinition, ILog log) : base(settings, log)
        {
            reportPlaceholdersData = new ReportPlaceholdersData(settings.Report);
            // When no definition is passed in, it is exported from the settings. This must come
            // before the next lines, which read WordFileInfo through its property.
            wordFileInfo = wordReportDefinition ?? new WordReportWriter(settings).Export();
            // A template path of only whitespace counts as no template and selects the
            // template-free path.
            wordTemplatePresent = !string.IsNullOrWhiteSpace(WordFileInfo.WordTemplate);
            watermarkBuilder = new WatermarkApplier(WordFileInfo);
            macroReplacer = new WordReportBuilder(WordFileInfo, Settings, log);
        }

        private ReportPlaceholdersData ReportPlaceholdersData => reportPlaceholdersData;
        private WordReportDefinition WordFileInfo => wordFileInfo;
        private bool WordTemplatePresent => wordTemplatePresent;
        private WatermarkApplier WatermarkBuilder => watermarkBuilder;
        private WordReportBuilder MacroReplacer => macroReplacer;

        /// <summary>
        /// Valid only when some Aspose SaveFormat member has the same name as the FileSaveFormat
        /// value, because the check parses the enum name text.
        /// </summary>
        public static bool IsSaveFormatValid(FileSaveFormat saveFormat)
        {
            SaveFormat wordsSaveFormat;
            return Enum.TryParse(saveFormat.ToString(), out wordsSaveFormat);
        }

        public override bool CanConvert() => IsSaveFormatValid(Settings.SaveFormat);

        /// <summary>Convert stated XML file into Word and save it to the output file path.</summary>
        public override void Run()
        {
            NormalizeLineBreaks(WordFileInfo.Elements);

            var document = CreateDocument();

            AddHeader(document, WordFileInfo.ReportHeader);
            AddFooter(document, WordFileInfo.ReportFooter);

            // Parses by name, like IsSaveFormatValid. A name with no matching SaveFormat member
            // makes Enum.Parse throw, so CanConvert is the check to call first.
            var saveFormat =
                (SaveFormat) Enum.Parse(typeof (SaveFormat), $"{Settings.SaveFormat}");

            WatermarkBuilder.AddWatermarks(document);

            SetDefaultMargins(document);

            var saveOutput =
                document.Save(Settings.OutputFilePath, saveFormat);
        }

        private void NormalizeLineBreaks(IReadOnlyList<BaseReportElement> elements)
        {
            // Only ReportText elements have their line breaks normalized. Other element types pass
            // through as they are.
            var texts = elements
                .OfType<ReportText>();

            foreach (var text in texts) ReportWriter.NormalizeLineBreaks(text);
        }

        private Document CreateDocument()
        {
            // Template plus analytes builds one filled copy per analyte. Template alone builds a
            // single filled copy. No template renders the elements into a new blank document.
            return WordTemplatePresent && ReportPlaceholdersData.HasAnalytes
                ? CreateDocumentPerAnalyte()
                : WordTemplatePresent
                    ? CreateDocumentFromTemplate()
                    : CreateDocumentWithoutTemplate();
        }

        private Document CreateDocumentWithoutTemplate()
        {
            var document = new Document();
            ReportWriter.ReplaceTemplateIds(document, WordFileInfo.Elements);

            var nodes = new List<Node>();
            var isFirstElement = true;
            // One factory serves all elements and picks a renderer per element.
            var rendererFactory = new ElementRendererFactory(Settings.XmlFilePath, WordFileInfo, document, false);

            foreach (var element in WordFileInfo.Elements)
            {
                switch (element)
                {
                    // Comments and page breaks are handled here and skip rendering, so their nodes
                    // never join the list passed to ApplyProtection.
                    case ReportComment _:
                        AddComment(document, element);
                        continue;
                    case PageBreak pageBreak:
                    {
                        // A leading page break with an orientation sets the first section's
                        // orientation instead of inserting a break, so the document does not open
                        // with an empty page. Comments skip the flag reset below, so a page break
                        // after only comments still counts as first.
                        if (pageBreak.OrientationSpecified && isFirstElement)
                        {
                            isFirstElement = false;
                            document.LastSection.PageSetup.Orientation =
                                ToOrientation(pageBreak.Orientation);
                            continue;
                        }
                        else
                        {
                            var currentPageBreak = pageBreak;
                            isFirstElement = false;
                            AddPageBreak(document, currentPageBreak);
                            continue;
                        }
                    }
                }

                nodes.AddRange(
                    rendererFactory.Create(element)
                        .RenderToNodes(element));

                isFirstElement = false;
            }

            ReportWriter.ApplyProtection(document,
                WordFileInfo.WordProtectionSettings, nodes, false);

            return document;
        }

        /// <param name="elements">
        ///     If not specified, the whole XML is used when applying macros.
        /// </param>
        private Document CreateDocumentFromTemplate(
            IReadOnlyList<BaseReportElementWithId> elements = null)
        {
            // Each call loads a fresh copy of the template, so every analyte document starts from
            // an unfilled template.
            var document = LoadTemplate();

            // Only comments whose author is exactly "NormeRex Desktop" are removed; the match is
            // case sensitive.
            RemoveDesktopComments(document);

            var nodes = MacroReplacer.BuildNodes(document, elements);

            // References are removed only after BuildNodes has run, on the document that already
            // has its macros filled.
            RemoveReferences(document);

            ReportWriter.ApplyProtection(document,
                WordFileInfo.WordProtectionSettings, nodes, true);

            return document;
        }

        private void RemoveReferences(Document document)
        {
            // With no report settings, both the reference replacement and the style replacements
            // are skipped.
            if (Settings.Report == null) return;

            if (Settings.Report.WordTemplateRemoveUnusedReferences)
                MacroReplacer.ReplaceReferences(document,
                    GetReferencesToRemove() ?? Enumerable.Empty<string>());

            MacroReplacer.ApplyStyleReplacements(document);
        }

        /// <returns>Distinct placeholders and targets of unused hyperlinks.</returns>
        private IEnumerable<string> GetReferencesToRemove()
        {
            // Without analytes the list comes from the CSV setting. With analytes it is the union
            // of distinct and unused element ids, and Union drops duplicates.
            return !ReportPlaceholdersData.HasAnalytes
                ? CsvFormatter.ReadCsvToStrings(Settings.Report.WordTemplateRemoveReferences)
                 : ReportPlaceholdersData.DistinctElementIds.Union(ReportPlaceholdersData.UnusedDistinctElementIds);
        }

        private Document CreateDocumentPerAnalyte()
        {
            // Aggregate without a seed uses the first analyte document as the target and appends
            // each later one to it. An empty AnalyteIds sequence makes Aggregate throw
            // InvalidOperationException.
            return ReportPlaceholdersData.AnalyteIds.Select(CreateAnalyteDocument).Aggregate(MergeDocuments);
        }

        /// <summary>
        /// ToList forces the lazy query, so the ids are rewritten before the template is filled.
        /// </summary>
        private Document CreateAnalyteDocument(string analyteId) => CreateDocumentFromTemplate(GetAnalyteElements(analyteId).ToList());

        private IEnumerable<BaseReportElementWithId> GetAnalyteElements(string analyteId)
        {
            var elements = WordFileInfo.Elements
                .OfType<BaseReportElementWithId>();

            // A blank analyte id returns every element that has an id, with ids unchanged.
            if (string.IsNullOrWhiteSpace(analyteId)) return elements;

            // The id is escaped, so characters like "." match literally in the pattern.
            var analyteRegex = new Regex(Regex.Escape(analyteId));
            var distinctIds = ReportPlaceholdersData.DistinctElementIds
                .Select(distinctId => $"{analyteId}{distinctId}")
                .ToArray();

            // For example, analyte "A1" and distinct id "Result" keep only the element with Id
            // "A1Result" and rename it "Result". Elements of other analytes are left out.
            return elements
                .Where(element => distinctIds.Contains(element.Id))
                .Select(element => RemoveAnalyteFromId(element, analyteRegex));
        }

        private BaseReportElementWithId RemoveAnalyteFromId(BaseReportElementWithId element, Regex analyteRegex)
        {
            // Only the first match is removed, then leading whitespace is trimmed. The change is
            // made on the element object itself, which is the one held in WordFileInfo.Elements.
            element.Id = analyteRegex.Replace(element.Id, "", 1).TrimStart();

            return element;
        }

        private static Document MergeDocuments(Document target, Document source)
        {
            if (target == null) return source;

            // KeepSourceFormatting keeps each appended analyte document's own styles rather than
            // taking on the target's.
            target.AppendDocument(source, ImportFormatMode.KeepSourceFormatting);

            return target;
        }

        /// <summary>Removes NormeRex comments.</summary>
        private static void RemoveDesktopComments(Document document)
        {
            // GetChildNodes returns a live collection, so it is copied to an array before
            // comments are removed.
            foreach (var node in document.GetChildNodes(NodeType.Comment, true).ToArray())
            {
                // Every node of type Comment should be a Comment, so this pattern match only
                // guards the cast.
                if (!(node is Comment comment)) continue;

                if (comment.Author == "NormeRex Desktop") comment.Remove();
            }
        }

        private void AddComment(Document document, BaseReportElement element)
        {
            var reportComment = (ReportComment) element;
            var builder = new DocumentBuilder(document);
            var comment = new Comment(document, reportComment.Author, "", DateTime.Now);

            // Matches an http, https or ftp scheme, a host with at least one dot, and an optional
            // path that does not end in punctuation such as "." or ",".
            const string UrlPattern = @"(http|ftp|https)://([\w_-]+(?:(?:\.[\w_-]+)+))([\w.,@?^=%&:/~+#-]*[\w@?^=%&/~+#-])?";
            var textBefore = reportComment.Value;
            var url = string.Empty;
            var textAfter = string.Empty;

            var match = Regex.Match(reportComment.Value, UrlPattern);

            if (match.Success)
            {
                var index = match.Index;
                textBefore = reportComment.Value.Substring(0, index);
                url = reportComment.Value.Substring(index, match.Length);
                textAfter = reportComment.Value.Substring(index + match.Length);
            }

            comment.Paragraphs.Add(new Paragraph(document));
            var paragraph = comment.LastParagraph;

            Node textBeforeRun =
                paragraph.AppendChild(new Run(document, textBefore));

            paragraph.Runs.Add(new Run(document));

            // The hyperlink field is appended in every case, between the before and after text.
            // Its address and display text are both the URL.
            var hyperlink = (FieldHyperlink)
                paragraph.AppendField(FieldType.FieldHyperlink, false);

            hyperlink.Address = url;
            hyperlink.Result = url;
            hyperlink.Update();

            // Colours the paragraph's last run at this point, the one just added with the
            // hyperlink field.
            paragraph.Runs[paragraph.Runs.Count - 1].Font.Color = Color.Blue;

            var textAfterRun = comment.LastParagraph.AppendChild(
                new Run(document, textAfter));

            builder.InsertNode(comment);
        }

        private void AddPageBreak(Document document, PageBreak pageBreak)
        {
            var breakType = BreakType.PageBreak;
            // The break defaults to a plain page break that keeps the current orientation.
            var orientation = document.LastSection.PageSetup.Orientation;

            // No need to propagate orientation to the next section if page break section orientation is same as last section orientation.
            if (pageBreak.OrientationSpecified)
                if (ToOrientation(pageBreak.Orientation) !=
                    document.LastSection.PageSetup.Orientation)
                {
                    // A section break is needed because orientation is a section setting. For
                    // example, a portrait last section and a landscape break give a new landscape
                    // section.
                    breakType = BreakType.SectionBreakNewPage;
                    orientation = ToOrientation(pageBreak.Orientation);
                }

            var builder = new DocumentBuilder(document);
            // The break always goes at the end of the document, after everything rendered so far.
            builder.MoveToDocumentEnd();
            builder.InsertBreak(breakType);
            document.LastSection.PageSetup.Orientation = orientation;
        }

        /// <summary>Adds a header to all pages.</summary>
        private void AddHeader(Document document, ReportHeader header)
        {
            // Nothing to add?
            if (header != null && header.DisableSpecified && header.Disable) return;

            // Only the first text entry is used. A null header gives empty text and returns early,
            // so header is not null on the alignment lines that follow.
            var text = header == null || header.Text == null ? string.Empty : header.Text[0];

            if (string.IsNullOrEmpty(text)) return;

            var alignment = ParagraphAlignment.Left;
            // An unspecified alignment stays Left. Left maps to Left, Centre to Center, and any
            // other value to Right.
            if (header.AlignmentSpecified)
                alignment = header.Alignment == NormeRex.Data.Xml.Alignment.Left
                    ? ParagraphAlignment.Left
                    : header.Alignment == NormeRex.Data.Xml.Alignment.Centre
                        ? ParagraphAlignment.Center
                        : ParagraphAlignment.Right;

            AddHeaderFooter(document, text, alignment, true);
        }

        /// <summary>Adds a footer to all pages.</summary>
        private void AddFooter(Document document, ReportFooter footer)
        {
            // Nothing to add?
            if (footer != null && footer.DisableSpecified && footer.Disable) return;

            // Follows the same rules as AddHeader: only the first text entry is used, and a null
            // footer returns early.
            var text = footer == null || footer.Text == null ? string.Empty : footer.Text[0];

            if (string.IsNullOrEmpty(text)) return;

            var alignment = ParagraphAlignment.Left;
            if (footer.AlignmentSpecified)
                alignment = footer.Alignment == NormeRex.Data.Xml.Alignment.Left
                    ? ParagraphAlignment.Left
                    : footer.Alignment == NormeRex.Data.Xml.Alignment.Centre
                        ? ParagraphAlignment.Center
                        : ParagraphAlignment.Right;

            AddHeaderFooter(document, text, alignment, false);
        }

        private void AddHeaderFooter(Document document, string text, ParagraphAlignment alignment, bool isHeader)
        {
            var builder = new DocumentBuilder(document);
            // Writes into the primary header or footer of the builder's current section.
            builder.MoveToHeaderFooter(isHeader
                ? HeaderFooterType.HeaderPrimary
                : HeaderFooterType.FooterPrimary);

            // "#[Page]" becomes a PAGE field and "#[Pages]" a NUMPAGES field. For "Page #[Page] of
            // #[Pages]" this writes "Page ", then PAGE, then " of ", then NUMPAGES, then an empty
            // string. A field is inserted between split parts, never after the last one.
            var pageParts = text.Split(new[] {"#[Page]"}, StringSplitOptions.None);
            for (var pageIndex = 0; pageIndex < pageParts.Length; pageIndex++)
            {
                var pagesParts = pageParts[pageIndex].Split(new[] {"#[Pages]"}, StringSplitOptions.None);
                for (var pagesIndex = 0; pagesIndex < pagesParts.Length; pagesIndex++)
                {
                    builder.Write(pagesParts[pagesIndex]);

                    if (pagesIndex != pagesParts.Length - 1) builder.InsertField("NUMPAGES", "");
                }

                if (pageIndex != pageParts.Length - 1) builder.InsertField("PAGE", "");
            }

            // Only the paragraph the builder ends in gets the alignment.
            builder.CurrentParagraph.ParagraphFormat.Alignment = alignment;
        }

        /// <summary>
        /// Any value other than Landscape maps to Portrait.
        /// </summary>
        private Orientation ToOrientation(PageBreakOrientation orientation) => orientation != PageBreakOrientation.Landscape ? Orientation.Portrait : Orientation.Landscape;

        private Document LoadTemplate()
        {
            var templatePath = WordFileInfo.WordTemplate;

            // A file on disk takes precedence. Otherwise the path is treated as a manifest
            // resource name in the executing assembly, and an exception is thrown if neither is
            // found.
            if (File.Exists(templatePath))
                using (var stream = File.OpenRead(templatePath))
                {
                    return new Document(stream);
                }

            var resourceStream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(templatePath);

            if (resourceStream == null) throw new Exception("Wrong path or resource name of Word template.");

            return new Document(resourceStream);
        }

        private void SetDefaultMargins(Document document)
        {
            // A template's own margins are kept. Without a template, every section gets 1-inch
            // margins, which is 72 points on each side.
            if (!WordTemplatePresent)
                foreach (var node in document.Sections)
                {
                    var section = node as Section;
                    section.PageSetup.TopMargin = ConvertUtil.InchToPoint(1.0);
                    section.PageSetup.BottomMargin = ConvertUtil.InchToPoint(1.0);
                    section.PageSetup.LeftMargin = ConvertUtil.InchToPoint(1.0);
                    section.PageSetup.RightMargin = ConvertUtil.InchToPoint(1.0);
                }
        }
    }
}
