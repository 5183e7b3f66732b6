// Stand-in for the outside library Aspose.Slides, handing the work on to OpenXml/PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Aspose.Slides.Export;
using Aspose.Slides.Internal;

namespace Aspose.Slides
{
    /// <summary>
    /// A presentation. A blank one has one empty slide and a blank layout, on a 720 x 540 point
    /// slide size. It is read from and saved to .pptx by DocumentFormat.OpenXml (a template's
    /// masters, layouts and theme are kept, and so is whatever its slides hold that the stand-in
    /// does not model), and saved to PDF by PDFsharp.
    /// </summary>
    public class Presentation : IPresentation, IDisposable
    {
        public Presentation()
        {
            this.SlideList = new SlideCollection { Owner = this };
            PptxReader.Read(BlankPackage.Create(), this);
        }

        /// <summary>Reads a .pptx file.</summary>
        public Presentation(string file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            this.SlideList = new SlideCollection { Owner = this };
            PptxReader.Read(File.ReadAllBytes(file), this);
        }

        /// <summary>Reads a .pptx from the stream.</summary>
        public Presentation(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            this.SlideList = new SlideCollection { Owner = this };
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                PptxReader.Read(copy.ToArray(), this);
            }
        }

        internal byte[] Package { get; set; }

        internal SlideCollection SlideList { get; }

        internal List<LayoutSlide> Layouts { get; } = new List<LayoutSlide>();

        internal SlideSize Size { get; } = new SlideSize();

        internal ImageCollection ImageList { get; } = new ImageCollection();

        internal ProtectionManager Protection { get; } = new ProtectionManager();

        public ISlideCollection Slides
        {
            get { return this.SlideList; }
        }

        public ILayoutSlideCollection LayoutSlides
        {
            get { return new LayoutSlideCollection(this.Layouts); }
        }

        public ISlideSize SlideSize
        {
            get { return this.Size; }
        }

        public IImageCollection Images
        {
            get { return this.ImageList; }
        }

        public IProtectionManager ProtectionManager
        {
            get { return this.Protection; }
        }

        public void Save(string fname, SaveFormat format)
        {
            if (fname == null)
                throw new ArgumentNullException(nameof(fname));
            using (var stream = new MemoryStream())
            {
                switch (format)
                {
                    case SaveFormat.Pptx:
                    case SaveFormat.Pptm:
                    case SaveFormat.Ppsx:
                    case SaveFormat.Ppsm:
                    case SaveFormat.Potx:
                    case SaveFormat.Potm:
                        PptxWriter.Write(this, stream, format);
                        break;
                    case SaveFormat.Pdf:
                        PdfRenderer.Write(this, stream);
                        break;
                    default:
                        throw new NotSupportedException($"The stand-in for Aspose.Slides does not write {format} files.");
                }

                File.WriteAllBytes(fname, stream.ToArray());
            }
        }

        public void Dispose()
        {
        }

        internal void AddSlide(Slide slide)
        {
            slide.Owner = this;
            this.SlideList.List.Add(slide);
        }
    }

    /// <summary>A slide: its shapes and the layout it is based on.</summary>
    internal sealed class Slide : ISlide
    {
        internal Slide(LayoutSlide layout)
        {
            this.Layout = layout;
            this.ShapeList = new ShapeCollection(this);
        }

        internal Presentation Owner { get; set; }

        internal LayoutSlide Layout { get; set; }

        internal ShapeCollection ShapeList { get; private set; }

        /// <summary>Where the slide stands in the package it was read from (null for a new slide).</summary>
        internal Uri SourceUri { get; set; }

        public IShapeCollection Shapes
        {
            get { return this.ShapeList; }
        }

        public ILayoutSlide LayoutSlide
        {
            get { return this.Layout; }
            set { this.Layout = (LayoutSlide)value ?? throw new ArgumentNullException(nameof(value)); }
        }

        public IPresentation Presentation
        {
            get { return this.Owner; }
        }
    }

    internal sealed class LayoutSlide : ILayoutSlide
    {
        internal LayoutSlide(SlideLayoutType type, Uri partUri)
        {
            this.LayoutType = type;
            this.PartUri = partUri;
        }

        public SlideLayoutType LayoutType { get; private set; }

        internal Uri PartUri { get; private set; }
    }

    internal sealed class SlideCollection : ISlideCollection
    {
        internal List<Slide> List { get; } = new List<Slide>();

        internal Presentation Owner { get; set; }

        public int Count
        {
            get { return this.List.Count; }
        }

        public ISlide this[int index]
        {
            get { return this.List[index]; }
        }

        public void RemoveAt(int index)
        {
            this.List.RemoveAt(index);
        }

        /// <summary>Adds an empty slide on the layout at the end.</summary>
        public ISlide AddEmptySlide(ILayoutSlide layout)
        {
            var slide = new Slide((LayoutSlide)layout ?? throw new ArgumentNullException(nameof(layout))) { Owner = this.Owner };
            this.List.Add(slide);
            return slide;
        }

        public IEnumerator<ISlide> GetEnumerator()
        {
            return this.List.Cast<ISlide>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    internal sealed class LayoutSlideCollection : ILayoutSlideCollection
    {
        private readonly List<LayoutSlide> layouts;

        internal LayoutSlideCollection(List<LayoutSlide> layouts)
        {
            this.layouts = layouts;
        }

        public int Count => this.layouts.Count;

        public ILayoutSlide this[int index] => this.layouts[index];
    }

    /// <summary>Slide size in points.</summary>
    internal sealed class SlideSize : ISlideSize
    {
        public SizeF Size { get; set; } = new SizeF(720, 540);
    }

    internal sealed class ProtectionManager : IProtectionManager
    {
        internal string WritePassword { get; private set; }

        /// <summary>Saving then asks PowerPoint for the password before changes can be made.</summary>
        public void SetWriteProtection(string password)
        {
            this.WritePassword = password;
        }
    }

    /// <summary>The pictures of the presentation.</summary>
    internal sealed class ImageCollection : IImageCollection
    {
        internal List<PPImage> List { get; } = new List<PPImage>();

        public IPPImage AddImage(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            using (var image = Image.FromStream(stream))
            {
                return this.AddImage(image);
            }
        }

        public IPPImage AddImage(Image image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            var result = PPImage.From(image);
            this.List.Add(result);
            return result;
        }
    }

    /// <summary>A picture: PNG or JPEG bytes and its size in pixels.</summary>
    internal sealed class PPImage : IPPImage
    {
        public int Width { get; internal set; }

        public int Height { get; internal set; }

        internal byte[] Bytes { get; set; }

        internal string ContentType { get; set; }

        internal static PPImage From(Image image)
        {
            var jpeg = image.RawFormat.Guid == ImageFormat.Jpeg.Guid;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                return new PPImage { Bytes = stream.ToArray(), ContentType = jpeg ? "image/jpeg" : "image/png", Width = image.Width, Height = image.Height };
            }
        }
    }
}
