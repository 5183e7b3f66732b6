// Stand-in for AvalonEdit's TextSegmentCollection (ICSharpCode.AvalonEdit, not served): the segments of a document, found
// by offset. Unlike AvalonEdit's, it does not move the segments when the document's text changes.
namespace ICSharpCode.AvalonEdit.Document
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TextSegmentCollection<T> : ICollection<T>
        where T : TextSegment
    {
        private readonly List<T> segments = new List<T>();

        public TextSegmentCollection(TextDocument document)
        {
        }

        public int Count => this.segments.Count;

        public bool IsReadOnly => false;

        /// <summary>The segments that contain the offset (start and end included), by start offset.</summary>
        public IEnumerable<T> FindSegmentsContaining(int offset)
        {
            return this.segments.Where(s => s.StartOffset <= offset && offset <= s.EndOffset).OrderBy(s => s.StartOffset).ToList();
        }

        /// <summary>The segments that overlap the range (touching counts), by start offset.</summary>
        public IEnumerable<T> FindOverlappingSegments(int offset, int length)
        {
            var end = offset + length;
            return this.segments.Where(s => s.StartOffset <= end && offset <= s.EndOffset).OrderBy(s => s.StartOffset).ToList();
        }

        public void Add(T item) => this.segments.Add(item);

        public void Clear() => this.segments.Clear();

        public bool Contains(T item) => this.segments.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => this.segments.CopyTo(array, arrayIndex);

        public bool Remove(T item) => this.segments.Remove(item);

        public IEnumerator<T> GetEnumerator() => this.segments.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
