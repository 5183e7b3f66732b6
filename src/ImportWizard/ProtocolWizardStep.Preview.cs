namespace ImportWizard
{
	internal partial class ProtocolWizardStep
	{
		/// <summary>
		/// Drops the preview of the selected files and the spreadsheet taken from it, so the next
		/// selection builds its own.
		/// </summary>
		public void ClearPreview()
		{
			PreviewFile = null;
			SpreadsheetFile = null;
		}
	}
}
