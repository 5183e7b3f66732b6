/*
 * Places an image referenced by a report next to the report file and renders an HTML img tag for
 * it. ResolveImageSource returns a link unchanged, copies a file source into the report directory,
 * or writes an embedded resource there as PNG. It wraps any failure in a
 * ReportImageGenerationException that carries the image id. The value it returns is what the
 * report refers to: usually a bare file name, or the source path as given when the file already
 * sits in the report directory.
 */
namespace ReportExport {
	using System;
	using System.IO;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Web.UI;
	using NormeRex.Data.Xml;
	using NormeRex.ReportXmlConversion.Exceptions;
	
	internal class ReportImageHelper {
		public ReportImageHelper() : base() {
		}
		public static string ResolveImageSource(NormeRex.Data.Xml.ReportImage image, string reportFilePath) {
			if(!String.IsNullOrEmpty(image.Link)) {
				return image.Link;
			}
			
			// When several source fields are set, the last non-empty one wins, so SourceVector
			// beats SourceBitmap, which beats Source.
			var v = String.Empty;
			if(!String.IsNullOrEmpty(image.Source)) {
				v = image.Source;
			}
			if(!String.IsNullOrEmpty(image.SourceBitmap)) {
				v = image.SourceBitmap;
			}
			if(!String.IsNullOrEmpty(image.SourceVector)) {
				v = image.SourceVector;
			}
			string w;

			if(!String.IsNullOrEmpty(v)) {
				// Copy image file to the report file directory
				try {
					w = CopyImageToReportDirectory(reportFilePath, v);
				} catch (Exception ex) {
					throw new ReportImageGenerationException(image.Id, "Can't copy image " + v + " to report directory.\r\nReason: " + ex.Message);
				}
			} else if(!String.IsNullOrEmpty(image.ManifestResourceStream)) {
				// Save image stored inside application as resource to the report file directory
				try {
					w = SaveResourceAsPng(image, reportFilePath);
				} catch (Exception) {
					// Any failure here, including a missing resource stream, is reported as a
					// missing or inaccessible resource.
					throw new ReportImageGenerationException(image.Id, "Resource image " + image.ManifestResourceStream + " not exists or not accessable");
				}
			} else {
				// With no link, file or resource, an empty string tells the caller there is no
				// image.
				return String.Empty;
			}
				
			return w;
		}

		public static string SaveResourceAsPng(string resourceName, string reportFilePath) {
			using(Stream manifestResourceStream = typeof(ReportImageHelper).Assembly.GetManifestResourceStream(resourceName)) {
				var bitmap = new Bitmap(manifestResourceStream);
				// The PNG takes the resource name without its last extension, so "Images.logo.bmp"
				// becomes "Images.logo.png".
				string imageFileName = Path.Combine(Path.GetDirectoryName(reportFilePath),
													Path.GetFileNameWithoutExtension(resourceName) + ".png");
				bitmap.Save(imageFileName, ImageFormat.Png);
				return Path.GetFileName(imageFileName);
			}
		}
		
		private static string SaveResourceAsPng(NormeRex.Data.Xml.ReportImage image, string reportFilePath) {
			return SaveResourceAsPng(image.ManifestResourceStream, reportFilePath);
		}
		
		private static string CopyImageToReportDirectory(string reportFilePath, string imagePath) {
			string s = Path.GetFullPath(imagePath);
			
			string t = Path.GetDirectoryName(reportFilePath);
			
			// Directories compare case-insensitively, so a source that is already in the report
			// folder is not copied onto itself.
			if(String.Equals(Path.GetDirectoryName(s), t, StringComparison.OrdinalIgnoreCase)) {
				// File already in the result directory
				// Nothing to do, just return the path as given
				return imagePath;
			}

			// The copy overwrites any file of the same name in the report directory.
			File.Copy(s, Path.Combine(t, Path.GetFileName(s)), true);
			
			return Path.GetFileName(s);
		}
		
		internal static void RenderImageTag(HtmlTextWriter writer, string imagePath, bool useFullPath) {
			// Without useFullPath only the file name is written, which resolves against the page's
			// own directory, where the images were placed.
			string src = useFullPath ? imagePath : Path.GetFileName(imagePath);
			
			writer.AddAttribute(HtmlTextWriterAttribute.Src, src);
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, src);
			
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			
			writer.RenderEndTag();
		}
	}
}
