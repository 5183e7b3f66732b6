using Aspose.Words;
using Aspose.Words.Fields;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Represents an XmlNode for <see cref="ReportHyperlink"/>.
    /// </summary>
    class HyperlinkReportElementConverter : ElementRenderer
    {
        #region constructor

        public HyperlinkReportElementConverter(WatermarkSettingsBase properties, Document document, bool showAllImages) :
            base(properties, document, showAllImages)
        {
        }

        #endregion constructor

        #region public methods

        protected override Node CreateNode(DocumentBuilder builder, BaseReportElement element)
        {
            // The cast throws if the element is not a ReportHyperlink.
            var link = (ReportHyperlink) element;

            // The font is pushed so the hyperlink style and bold stay confined to the link;
            // PopFont restores the builder's font afterwards.
            builder.PushFont();

            builder.Font.StyleIdentifier = StyleIdentifier.Hyperlink;

            if (link.BoldSpecified)
                if (link.Bold)
                    builder.Font.Bold = link.Bold;

            // Applied after the style and bold, so report font settings override them.
            FontFormatter.ApplyFont(builder.Font, ReportProperties);

            // The hyperlink text comes from ReportHelpers; the final false inserts an external
            // link rather than a bookmark.
            FieldHyperlink hyperlink = builder.InsertHyperlink(ReportHelpers.GetHyperlinkText(link), link.Link, false) as FieldHyperlink;

            // The as-cast leaves hyperlink null if the field is not a FieldHyperlink, and then no
            // screen tip is set.
            if (hyperlink != null)
                hyperlink.ScreenTip = link.ScreenTip;

            builder.PopFont();

            // There is nothing to return since we are not posting any formatted result to the report
            // However, a runner must be returned in order for refresh fields to reprocess the hyperlink
            return new Run(builder.Document);
        }

        #endregion public methods
    }
}
