// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Collections.Generic;

namespace Aspose.Cells.Drawing
{
    /// <summary>The drawing objects of a worksheet or chart (kept in memory).</summary>
    public class ShapeCollection
    {
        private readonly List<Shape> shapes = new List<Shape>();

        internal ShapeCollection()
        {
        }

        internal ShapeCollection(Worksheet worksheet)
        {
        }

        public int Count => this.shapes.Count;

        /// <summary>Adds a shape anchored at a cell with offsets; height and width in pixels.</summary>
        public Shape AddAutoShape(AutoShapeType type, int upperLeftRow, int top, int upperLeftColumn, int left, int height, int width)
        {
            var shape = new Shape(type, upperLeftRow, top, upperLeftColumn, left, height, width);
            this.shapes.Add(shape);
            return shape;
        }

        /// <summary>Adds a WordArt text anchored at a cell with offsets; height and width in pixels.</summary>
        public Shape AddTextEffect(MsoPresetTextEffect effect, string text, string fontName, int size, bool fontBold, bool fontItalic,
            int upperLeftRow, int top, int upperLeftColumn, int left, int height, int width)
        {
            var shape = new Shape(AutoShapeType.Rectangle, upperLeftRow, top, upperLeftColumn, left, height, width) { Text = text };
            shape.Font.Name = fontName;
            shape.Font.Size = size;
            shape.Font.IsBold = fontBold;
            shape.Font.IsItalic = fontItalic;
            this.shapes.Add(shape);
            return shape;
        }

        /// <summary>Adds a WordArt text to a chart at an offset; height and width in pixels.</summary>
        public Shape AddTextEffectInChart(MsoPresetTextEffect effect, string text, string fontName, int size, bool fontBold, bool fontItalic,
            int top, int left, int height, int width)
        {
            return this.AddTextEffect(effect, text, fontName, size, fontBold, fontItalic, 0, top, 0, left, height, width);
        }

        public void RemoveAt(int index)
        {
            this.shapes.RemoveAt(index);
        }
    }
}
