// Stand-in for AvalonEdit's rendering contracts (ICSharpCode.AvalonEdit, not served): background renderers, line
// transformers and the visual lines they work on, with only the members our code uses.
namespace ICSharpCode.AvalonEdit.Rendering
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using ICSharpCode.AvalonEdit.Document;

    public enum KnownLayer
    {
        Background,
        Selection,
        Text,
        Caret,
    }

    public interface IBackgroundRenderer
    {
        KnownLayer Layer { get; }

        void Draw(TextView textView, DrawingContext drawingContext);
    }

    public interface ITextRunConstructionContext
    {
    }

    public abstract class VisualLineElement
    {
    }

    public interface IVisualLineTransformer
    {
        void Transform(ITextRunConstructionContext context, IList<VisualLineElement> elements);
    }

    public class VisualLine
    {
        public DocumentLine FirstDocumentLine { get; set; }

        public DocumentLine LastDocumentLine { get; set; }
    }

    public static class BackgroundGeometryBuilder
    {
        /// <summary>The rectangles a segment covers in the view; none, as the stand-in lays out no text.</summary>
        public static IEnumerable<Rect> GetRectsForSegment(TextView textView, ISegment segment)
        {
            return Enumerable.Empty<Rect>();
        }
    }
}
