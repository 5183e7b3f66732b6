using System.Xml;
using XmlToExcel;

namespace Charting
{
	/// <summary>Renders an element.</summary>
	internal abstract class ElementRenderer
	{
		#region --- const  ---

		/// <summary>
		/// The id.
		/// </summary>
		protected const string Id = "Id";

		/// <summary>
		/// The row_ space_ before.
		/// </summary>
		protected const string RowSpacingBefore = "RowSpacingBefore";

		/// <summary>
		/// The row_ space_ after.
		/// </summary>
		protected const string RowSpacingAfter = "RowSpacingAfter";

		/// <summary>
		/// The row_ height.
		/// </summary>
		protected const string RowHeight = "RowHeight";

		/// <summary>
		/// The float.
		/// </summary>
		protected const string Float = "Float";

		/// <summary>
		/// The float_ spacing.
		/// </summary>
		protected const string FloatSpacing = "FloatSpacing";

		/// <summary>
		/// The sheet name.
		/// </summary>
		protected const string SheetName = "SheetName";

		/// <summary>
		/// The merge_ columns.
		/// </summary>
		protected const string MergeColumns = "MergeColumns";

		/// <summary>
		/// The xml namespace.
		/// </summary>
		protected const string XmlNamespaceUri = "http://www.normerex.com/ReportExcelRender";

		/// <summary>
		/// The names the argument checks give for the worksheet and the layout state.
		/// </summary>
		protected const string Worksheet = "worksheet";

		protected const string ElementPosition = "elementPosition";
		#endregion


		#region --- abstract methods  ---

		/// <summary>
		/// Gets the element information.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>An XmlToExcel.ObjectModel.ElementInfo object.</returns>
		internal abstract XmlToExcel.ObjectModel.ElementInfo CreateElementInfo(XmlNode node);

		/// <summary>
		/// Renders the element.
		/// </summary>
		/// <param name="excelWorkSheet">The excel work sheet.</param>
		/// <param name="layoutState">The sheet layout state.</param>
		/// <param name="elementInfo">The element information.</param>
		internal abstract void RenderElement(Aspose.Cells.Worksheet excelWorkSheet, SheetLayoutState layoutState, XmlToExcel.ObjectModel.ElementInfo elementInfo);

		#endregion


		#region --- protected members  ---

		#region --- protected virtual methods  ---

		/// <summary>
		/// Gets the element information.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="elementInfo">The element information.</param>
		protected void ReadCommonAttributes(XmlNode node, XmlToExcel.ObjectModel.ElementInfo elementInfo)
		{
			// Both arguments are checked before any attribute is read, so a null node or info
			// fails here and not partway through filling the info.
			HelperUtilities.ValidateNotNull(node, "node");
			HelperUtilities.ValidateNotNull(elementInfo, "elementInfo");

			// get base
			if (node.Attributes[RowSpacingBefore, ElementRenderer.XmlNamespaceUri] != null)
			{
				// The attribute is looked up by local name in the renderer namespace, so an
				// unprefixed RowSpacingBefore is ignored; the parsed value is truncated to int, so
				// 2.7 becomes 2.
				int rsb = (int)HelperUtilities.TryParseNumericValue(
					node.Attributes[RowSpacingBefore, ElementRenderer.XmlNamespaceUri].Value);
				elementInfo.RowSpacingBefore = rsb;
			}

			// Missing attributes leave the info's existing value untouched, so defaults come from
			// ElementInfo and not from this method.
			if (node.Attributes[RowSpacingAfter, ElementRenderer.XmlNamespaceUri] != null)
			{
				int rsa = (int)HelperUtilities.TryParseNumericValue(
					node.Attributes[RowSpacingAfter, ElementRenderer.XmlNamespaceUri].Value);
				elementInfo.RowSpacingAfter = rsa;
			}

			// bool.Parse accepts only "True" or "False" in any casing, with surrounding white
			// space allowed; "1" or "yes" throws FormatException.
			if (node.Attributes[Float, ElementRenderer.XmlNamespaceUri] != null)
			{
				bool flt = bool.Parse(node.Attributes[Float, ElementRenderer.XmlNamespaceUri].Value);
				elementInfo.IsFloated = flt;
			}

			if (node.Attributes[FloatSpacing, ElementRenderer.XmlNamespaceUri] != null)
			{
				// FloatSpacing goes through the same truncating cast, so a value of 10.9 is stored
				// as 10.
				int flt_sp = (int)HelperUtilities.TryParseNumericValue(
					node.Attributes[FloatSpacing, ElementRenderer.XmlNamespaceUri].Value);
				elementInfo.FloatObjectSpacing = flt_sp;
			}

			// The sheet name is copied as written, with no trimming or check against worksheet
			// name rules.
			if (node.Attributes[SheetName, ElementRenderer.XmlNamespaceUri] != null)
			{
				elementInfo.SheetName = node.Attributes[SheetName, ElementRenderer.XmlNamespaceUri].Value;
			}
		}

		#endregion

		#endregion
	}
}
