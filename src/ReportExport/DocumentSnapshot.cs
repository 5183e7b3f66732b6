/*
 * Pairs an Aspose.Words document with its range text, read once in the constructor, so later edits
 * to the document leave CachedDocumentText unchanged.
 */
namespace ReportExport
{
	using System;
	using Aspose.Words;

	internal class DocumentSnapshot
	{
		private readonly string cachedDocumentText;
		private readonly Document document;

		public DocumentSnapshot(Document document)
		{
			this.document = document;
			this.cachedDocumentText = document.Range.Text;
		}

		public string CachedDocumentText
		{
			get { return this.cachedDocumentText; }
		}

		public Document Document
		{
			get { return this.document; }
		}
	}
}
