// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words.Settings
{
    /// <summary>Which Word version the saved document is tuned for.</summary>
    public class CompatibilityOptions
    {
        internal MsWordVersion? OptimizedFor { get; private set; }

        /// <summary>Saved as the document's compatibility mode.</summary>
        public void OptimizeFor(MsWordVersion version)
        {
            this.OptimizedFor = version;
        }
    }

    public enum MsWordVersion
    {
        Word2002,
    }
}
