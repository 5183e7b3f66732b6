/*
 * Reads an image element's XML attributes into an ImageInfo, then places that picture on an
 * Aspose.Cells worksheet. CreateElementInfo records where the picture comes from, where it goes
 * and whether it is linked or locked. RenderElement takes that ImageInfo, picks the anchor cell
 * from explicit Row/Col or from the layout state's current cell, adds the picture, and then
 * applies the hyperlink and lock.
 */
using System.IO;
using System.Xml;
using XmlToExcel;

namespace Charting
{
	internal class ImageRenderer : ElementRenderer
	{
		#region --- const  ---

		/// <summary>
		/// The source.
		/// </summary>
		protected const string Source = "Source";

		/// <summary>
		/// The manifest_ resource_ stream.
		/// </summary>
		protected const string ManifestResourceStream = "ManifestResourceStream";

		/// <summary>
		/// The row.
		/// </summary>
		protected const string Row = "Row";

		/// <summary>
		/// The col.
		/// </summary>
		protected const string Col = "Col";

		/// <summary>
		/// The link.
		/// </summary>
		protected const string Link = "Link";

		/// <summary>
		/// The lock.
		/// </summary>
		protected const string Lock = "Lock";
		#endregion


		#region --- override methods  ---

		/// <summary>
		/// Gets the element information.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>An XmlToExcel.ObjectModel.ElementInfo object.</returns>
		internal override XmlToExcel.ObjectModel.ElementInfo CreateElementInfo(XmlNode node)
		{
			HelperUtilities.ValidateNotNull(node, "node");

			// The Id attribute is required: if it is missing, the indexer returns null and reading
			// Value throws.
			XmlToExcel.ObjectModel.ImageInfo imgEl = new XmlToExcel.ObjectModel.ImageInfo(
				node.Attributes[Id].Value);

			if (node.Attributes[Source] != null) 
				imgEl.Source = node.Attributes[Source].Value;

			if (node.Attributes[ManifestResourceStream] != null) 
				imgEl.ManifestResourceStream = node.Attributes[ManifestResourceStream].Value;

			if (node.Attributes[Row] != null) 
			{
				// Giving either Row or Col marks the image absolute. If only one is given, the
				// other keeps ImageInfo's own value rather than the layout state's.
				imgEl.Row = int.Parse(node.Attributes[Row].Value);
				imgEl.Absolute |= true;
			}

			if (node.Attributes[Col] != null) 
			{
				imgEl.Col = int.Parse(node.Attributes[Col].Value);
				imgEl.Absolute |= true;
			}

			if (node.Attributes[Link] != null) 
			{
				imgEl.Link = node.Attributes[Link].Value;
			}

			if (node.Attributes[Lock] != null) 
			{
				imgEl.Lock = bool.Parse(node.Attributes[Lock].Value);
			}

			return imgEl;
		}

		/// <summary>
		/// Renders the element.
		/// </summary>
		/// <param name="excelWorkSheet">The excel work sheet.</param>
		/// <param name="layoutState">The sheet layout state.</param>
		/// <param name="elementInfo">The element information.</param>
		internal override void RenderElement(
			Aspose.Cells.Worksheet excelWorkSheet, SheetLayoutState layoutState, XmlToExcel.ObjectModel.ElementInfo elementInfo)
		{
			// The caller must pass an ImageInfo. With any other type, `as` yields null and the
			// next line throws.
			XmlToExcel.ObjectModel.ImageInfo imgEl 
				= elementInfo as XmlToExcel.ObjectModel.ImageInfo;

			int r = 0, c = 0, res;
			if (imgEl.Absolute)
			{
				r = imgEl.Row;
				c = imgEl.Col;
			}
			else
			{
				r = layoutState.CurrentCellRow;
				c = layoutState.CurrentCellColumn;
			}

			// When both Source and ManifestResourceStream are set, Source wins and the resource is
			// ignored.
			if (!string.IsNullOrEmpty(imgEl.Source)) 
			{
				res = excelWorkSheet.Pictures.Add(r, c, imgEl.Source);
			}
			else if (!string.IsNullOrEmpty(imgEl.ManifestResourceStream))
			{
				string manifestName = imgEl.ManifestResourceStream;
				// The stream is disposed as soon as Pictures.Add returns.
				using (Stream responseStream = EmbeddedResourceLoader.GetEmbeddedResourceStream(manifestName)) 
				{
					res = excelWorkSheet.Pictures.Add(r, c, responseStream); 
				}
			}
			else
			{
				throw new InvalidDataException("Image element does not contain any source information.");
			}

			// Add returns the new picture's index in the collection, which is used here to fetch
			// it.
			Aspose.Cells.Drawing.Picture p = excelWorkSheet.Pictures[res];
			if (!string.IsNullOrEmpty(imgEl.Link))
				p.AddHyperlink(imgEl.Link);
			p.IsLocked = imgEl.Lock ? true : false;
		}

		#endregion
	}
}
