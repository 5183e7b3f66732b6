using System.IO;
using System.Drawing;
using Aspose.Words;
using Aspose.Words.Math;
using Aspose.Words.Rendering;
using Aspose.Words.Saving;

namespace NormeRex.ReportXmlConversion
{
	public class MathMLConverter
	{
		/// <summary>
		/// One shared document is reused for every conversion and serves as the lock object for it.
		/// </summary>
		private static readonly Document MathMLDocument = new Document();

		public static void ToPng(string mathML, string outputFileName)
		{
			ToFile(mathML, outputFileName, SaveFormat.Png);
		}

		public static Stream ToPng(string mathML)
		{
			return ToStream(mathML, SaveFormat.Png);
		}

		public static void ToEmf(string mathML, string outputFileName)
		{
			ToFile(mathML, outputFileName, SaveFormat.Emf);
		}

		public static Stream ToEmf(string mathML)
		{
			return ToStream(mathML, SaveFormat.Emf);
		}

		/// <summary>
		/// Empty input makes ToPng return null, which the Bitmap constructor rejects.
		/// </summary>
		public static Bitmap ToBitmap(string mathMl)
		{
			using (var result = ToPng(mathMl))
			{
				return new Bitmap(result);
			}
		}

		/// <summary>
		/// An empty or null input writes no file. Resolution defaults to 120 DPI.
		/// </summary>
		public static void ToFile(string mathML, string outputFileName, Aspose.Words.SaveFormat saveFormat, int resolution = 120)
		{
			if (string.IsNullOrEmpty(mathML))
				return;

			//Aspose.Words appears not to be thread safe, so at least the MathMlDocument and associated actions are locked out from other threads
			lock (MathMLDocument)
			{
				DocumentBuilder builder = new DocumentBuilder(MathMLDocument);
				builder.InsertHtml(mathML);

				OfficeMath math = (OfficeMath)MathMLDocument.GetChild(NodeType.OfficeMath, 0, true);
				ImageSaveOptions saveOptions = CreateSaveOptions(saveFormat, resolution);
				math.GetMathRenderer().Save(outputFileName, saveOptions);
				math.Remove();
			}
		}

		/// <summary>
		/// Returns null for empty input; otherwise the caller owns the stream and must dispose it.
		/// </summary>
		private static Stream ToStream(string mathML, Aspose.Words.SaveFormat saveFormat)
		{
			if (string.IsNullOrEmpty(mathML))
				return null;

			MemoryStream mathMlStream = new MemoryStream();

			//Aspose.Words appears not to be thread safe, so at least the MathMlDocument and associated actions are locked out from other threads
			lock (MathMLDocument)
			{
				DocumentBuilder builder = new DocumentBuilder(MathMLDocument);
				builder.InsertHtml(mathML);

				OfficeMath math = (OfficeMath)MathMLDocument.GetChild(NodeType.OfficeMath, 0, true);
				ImageSaveOptions saveOptions = CreateSaveOptions(saveFormat);

				// Saving leaves the position at the end of the stream, so it is rewound for the
				// reader.
				math.GetMathRenderer().Save(mathMlStream, saveOptions);
				mathMlStream.Position = 0;

				math.Remove();
			}

			return mathMlStream;
		}

		private static ImageSaveOptions CreateSaveOptions(Aspose.Words.SaveFormat saveFormat, int resolution = 120)
		{
			return new ImageSaveOptions(saveFormat)
			{
				Resolution = resolution
			};
		}
	}
}
