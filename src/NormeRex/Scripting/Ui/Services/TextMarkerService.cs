/*
 * Keeps error markers as segments of the editor document and draws a zigzag underline beneath each
 * marker that overlaps the visible lines. The markers live in a TextSegmentCollection bound to the
 * document, so AvalonEdit moves their offsets as the text is edited. CreateError adds a marker and
 * redraws only its span, while Clear empties the collection and redraws the whole view.
 * GetMarkersAtOffset lets callers look up markers under a given position.
 */
namespace NormeRex.Scripting.Ui.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using ICSharpCode.AvalonEdit;
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Rendering;

    public class TextMarkerService : IBackgroundRenderer, IVisualLineTransformer
    {
        readonly TextEditor textEditor;
        readonly TextSegmentCollection<TextMarker> markers;

        public TextMarkerService(TextEditor textEditor)
        {
            this.textEditor = textEditor;
            this.markers = new TextSegmentCollection<TextMarker>(textEditor.Document);
        }

        /// <summary>
        /// Returns a fresh array, so callers can enumerate or change it without touching the stored
        /// markers.
        /// </summary>
        public IList<TextMarker> TextMarkers => this.markers.ToArray();

        public bool Any(Func<TextMarker, bool> predicate)
        {
            return this.markers.Any(predicate);
        }

        #region Draw
        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            if (this.markers == null || !textView.VisualLinesValid)
                return;

            var visualLines = textView.VisualLines;
            if (visualLines.Count == 0)
                return;

            // The visible span runs from the start of the first visual line to the end of the
            // last, and only markers overlapping it are drawn.
            int viewStart = visualLines.First().FirstDocumentLine.Offset;
            int viewEnd = visualLines.Last().LastDocumentLine.EndOffset;

            foreach (TextMarker marker in this.markers.FindOverlappingSegments(viewStart, viewEnd - viewStart))
            {
                foreach (var rect in BackgroundGeometryBuilder.GetRectsForSegment(textView, marker))
                {
                    Point startPoint = rect.BottomLeft;
                    Point endPoint = rect.BottomRight;

                    Pen pen = new Pen(new SolidColorBrush(marker.MarkerColor), 1);
                    // A frozen pen and geometry cannot change afterwards, which lets WPF render
                    // them without tracking changes.
                    pen.Freeze();

                    double step = 2.5;
                    // The count is one point per 2.5 units plus one, never fewer than 4. For a
                    // rectangle 10 wide, 10 / 2.5 = 4 gives 5 points. A rectangle 2 wide still
                    // gets 4 points, so its zigzag reaches 7.5 past its start.
                    int count = Math.Max((int)((endPoint.X - startPoint.X) / step) + 1, 4);

                    StreamGeometry geometry = new StreamGeometry();

                    using (StreamGeometryContext context = geometry.Open())
                    {
                        context.BeginFigure(startPoint, false, false);
                        context.PolyLineTo(this.CreateZigzagPoints(startPoint, endPoint, step, count).ToArray(), true, false);
                    }
                    geometry.Freeze();

                    drawingContext.DrawGeometry(Brushes.Transparent, pen, geometry);
                }
            }
        }

        public KnownLayer Layer
        {
            // Markers are painted in the selection layer.
            get => KnownLayer.Selection;
        }

        /// <summary>
        /// Left empty, so markers change no text runs and only the background drawing shows them.
        /// </summary>
        public void Transform(ITextRunConstructionContext context, IList<VisualLineElement> elements)
        {
        }

        IEnumerable<Point> CreateZigzagPoints(Point start, Point end, double step, int count)
        {
            for (int index = 0; index < count; index++)
                yield return new Point(start.X + index * step, start.Y - ((index + 1) % 2 == 0 ? step : 0));
        }
        #endregion

        public void Clear()
        {
            this.markers.Clear();
            this.textEditor.TextArea.TextView.Redraw();
        }

        void Redraw(ISegment segment)
        {
            this.textEditor.TextArea.TextView.Redraw(segment, DispatcherPriority.Normal);
        }

        public void CreateError(int offset, int length, int line, int column, string message)
        {
            var marker = TextMarker.CreateError(message, offset, length, line, column);
            this.markers.Add(marker);
            this.Redraw(marker);
        }

        public IEnumerable<TextMarker> GetMarkersAtOffset(int offset)
        {
            if (this.markers == null)
                return Enumerable.Empty<TextMarker>();

            // Returns every marker whose segment contains the offset, so overlapping errors are
            // all reported.
            return this.markers.FindSegmentsContaining(offset);
        }
    }
}
