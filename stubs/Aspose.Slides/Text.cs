// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aspose.Slides.Charts;

namespace Aspose.Slides
{
    /// <summary>Text of a shape, cell or chart title: paragraphs of portions. It starts with one empty paragraph.</summary>
    public class TextFrame : ITextFrame
    {
        private readonly TextFrameFormat format = new TextFrameFormat();

        public TextFrame()
        {
            this.ParagraphList.Add(new Paragraph());
        }

        internal TextFrame(string text) : this()
        {
            this.Text = text;
        }

        internal List<Paragraph> ParagraphList { get; } = new List<Paragraph>();

        /// <summary>
        /// The text: paragraphs joined by "\r". Setting it keeps the formatting of the first
        /// portion and puts one portion per paragraph.
        /// </summary>
        public string Text
        {
            get { return string.Join("\r", this.ParagraphList.Select(p => p.Text)); }
            set
            {
                var first = this.ParagraphList.FirstOrDefault();
                var paragraphFormat = first?.Format;
                var portionFormat = first?.PortionList.FirstOrDefault()?.Format;
                this.ParagraphList.Clear();
                foreach (var line in (value ?? string.Empty).Replace("\r\n", "\r").Replace('\n', '\r').Split('\r'))
                {
                    var paragraph = new Paragraph();
                    if (paragraphFormat != null)
                        paragraph.Format.CopyFrom(paragraphFormat);
                    paragraph.PortionList[0].Text = line;
                    if (portionFormat != null)
                        paragraph.PortionList[0].Format.CopyFrom(portionFormat);
                    this.ParagraphList.Add(paragraph);
                }
            }
        }

        public IParagraphCollection Paragraphs
        {
            get { return new ParagraphCollection(this.ParagraphList); }
        }

        public ITextFrameFormat TextFrameFormat
        {
            get { return this.format; }
        }

        internal TextFrameFormat Format
        {
            get { return this.format; }
        }
    }

    public class TextFrameFormat : ITextFrameFormat
    {
        public NullableBool WrapText { get; set; }

        public NullableBool CenterText { get; set; }
    }

    /// <summary>A paragraph; a new one holds one empty portion.</summary>
    public class Paragraph : IParagraph
    {
        private readonly ParagraphFormat format = new ParagraphFormat();

        public Paragraph()
        {
            this.PortionList.Add(new Portion());
        }

        internal List<Portion> PortionList { get; } = new List<Portion>();

        internal string Text
        {
            get { return string.Concat(this.PortionList.Select(p => p.Text)); }
        }

        public IPortionCollection Portions
        {
            get { return new PortionCollection(this.PortionList); }
        }

        public IParagraphFormat ParagraphFormat
        {
            get { return this.format; }
        }

        internal ParagraphFormat Format
        {
            get { return this.format; }
        }

        /// <summary>The paragraph properties of a file that was read (kept for saving).</summary>
        internal DocumentFormat.OpenXml.OpenXmlElement SourceProperties { get; set; }
    }

    public class ParagraphFormat : IParagraphFormat
    {
        public TextAlignment Alignment { get; set; }

        internal void CopyFrom(ParagraphFormat other)
        {
            this.Alignment = other.Alignment;
        }
    }

    public class Portion : IPortion
    {
        private string text = string.Empty;
        private readonly PortionFormat format = new PortionFormat();

        public string Text
        {
            get { return this.text; }
            set { this.text = value ?? string.Empty; }
        }

        public IPortionFormat PortionFormat
        {
            get { return this.format; }
        }

        internal PortionFormat Format
        {
            get { return this.format; }
        }
    }

    /// <summary>Character formatting of a portion (and of chart texts, which share it).</summary>
    public class PortionFormat : IPortionFormat, IChartPortionFormat
    {
        private readonly FillFormat fill = new FillFormat();

        public float FontHeight { get; set; } = float.NaN;

        public NullableBool FontBold { get; set; }

        public IFontData LatinFont { get; set; }

        public IFontData EastAsianFont { get; set; }

        public IFontData ComplexScriptFont { get; set; }

        public IFontData SymbolFont { get; set; }

        public IFillFormat FillFormat
        {
            get { return this.fill; }
        }

        public TextStrikethroughType StrikethroughType { get; set; }

        /// <summary>The run properties of a file that was read (kept for saving).</summary>
        internal DocumentFormat.OpenXml.OpenXmlElement SourceProperties { get; set; }

        internal FillFormat Fill
        {
            get { return this.fill; }
        }

        internal void CopyFrom(PortionFormat other)
        {
            this.FontHeight = other.FontHeight;
            this.FontBold = other.FontBold;
            this.LatinFont = other.LatinFont;
            this.EastAsianFont = other.EastAsianFont;
            this.ComplexScriptFont = other.ComplexScriptFont;
            this.SymbolFont = other.SymbolFont;
            this.StrikethroughType = other.StrikethroughType;
            this.fill.FillType = other.fill.FillType;
            this.fill.SolidFillColor.Color = other.fill.SolidFillColor.Color;
            this.SourceProperties = other.SourceProperties?.CloneNode(true);
        }
    }

    /// <summary>A read-only view of a list as a collection interface.</summary>
    internal sealed class ListView<T> : IEnumerable<T>
    {
        private readonly IList list;

        internal ListView(IList list)
        {
            this.list = list;
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        public T this[int index]
        {
            get { return (T)this.list[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.list.Cast<T>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    internal sealed class ParagraphCollection : IParagraphCollection
    {
        private readonly ListView<IParagraph> view;

        internal ParagraphCollection(IList list)
        {
            this.view = new ListView<IParagraph>(list);
        }

        public int Count => this.view.Count;

        public IParagraph this[int index] => this.view[index];

        public IEnumerator<IParagraph> GetEnumerator() => this.view.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    internal sealed class PortionCollection : IPortionCollection
    {
        private readonly ListView<IPortion> view;

        internal PortionCollection(IList list)
        {
            this.view = new ListView<IPortion>(list);
        }

        public int Count => this.view.Count;

        public IPortion this[int index] => this.view[index];

        public IEnumerator<IPortion> GetEnumerator() => this.view.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
