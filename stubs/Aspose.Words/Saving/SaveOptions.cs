// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words.Saving
{
    /// <summary>Options for drawing to a picture format.</summary>
    public class ImageSaveOptions
    {
        public ImageSaveOptions(SaveFormat saveFormat)
        {
            this.SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; private set; }

        /// <summary>Dots per inch.</summary>
        public float Resolution { get; set; } = 96;
    }

    /// <summary>What a save produced.</summary>
    public class SaveOutputParameters
    {
        internal SaveOutputParameters(string contentType)
        {
            this.ContentType = contentType;
        }

        public string ContentType { get; private set; }
    }
}
