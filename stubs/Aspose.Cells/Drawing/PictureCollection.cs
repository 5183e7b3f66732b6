// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Cells.Drawing
{
    /// <summary>The pictures of a worksheet.</summary>
    public class PictureCollection : IEnumerable<Picture>
    {
        private readonly Worksheet worksheet;
        private readonly List<Picture> pictures = new List<Picture>();

        internal PictureCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Picture this[int index] => this.pictures[index];

        /// <summary>Adds the image read from the stream at the cell; gives its index.</summary>
        public int Add(int upperLeftRow, int upperLeftColumn, Stream stream)
        {
            var data = new MemoryStream();
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(data);
            this.pictures.Add(new Picture(this.worksheet, upperLeftRow, upperLeftColumn, data.ToArray()));
            return this.pictures.Count - 1;
        }

        /// <summary>Adds the image file at the cell; gives its index.</summary>
        public int Add(int upperLeftRow, int upperLeftColumn, string fileName)
        {
            this.pictures.Add(new Picture(this.worksheet, upperLeftRow, upperLeftColumn, File.ReadAllBytes(fileName)));
            return this.pictures.Count - 1;
        }

        public void RemoveAt(int index)
        {
            this.pictures[index].Remove();
            this.pictures.RemoveAt(index);
        }

        internal void Flush()
        {
            foreach (var picture in this.pictures)
                picture.Flush();
        }

        public IEnumerator<Picture> GetEnumerator() => this.pictures.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
