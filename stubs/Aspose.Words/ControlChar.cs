// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words
{
    /// <summary>Characters with a meaning in document text.</summary>
    public static class ControlChar
    {
        /// <summary>A line break inside a paragraph.</summary>
        public const string LineBreak = "\v";

        internal const string ParagraphBreak = "\r";
        internal const string PageBreak = "\f";
        internal const string Cell = "\a";
        internal const char FieldStartChar = '\u0013';
        internal const char FieldSeparatorChar = '\u0014';
        internal const char FieldEndChar = '\u0015';
    }
}
