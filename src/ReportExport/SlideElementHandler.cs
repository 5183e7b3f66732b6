/*
 * Base for handlers that each draw one kind of report element into a presentation. The dispatcher
 * sets XmlFilePath and ReportProperies before calling Render. AddBlankSlide appends a slide built
 * from the first Blank layout. RemoveTaggedShapes finds auto shapes whose trimmed text is an
 * element's Id, hands each one to the subclass's UpdateShape and deletes it when asked.
 * CopyFillFormat and CopyLineFormat carry fill and outline settings from one shape to another.
 */
using System;

using NormeRex.Data.Xml;

using Asp = Aspose;

namespace ReportExport
{
    internal abstract class SlideElementHandler
    {
        private string _XmlFilePath;

        private WatermarkSettingsBase _ReportProperies;

        public string XmlFilePath
        {
            get { return _XmlFilePath; }
            set { _XmlFilePath = value; }
        }

        public WatermarkSettingsBase ReportProperies
        {
            get { return _ReportProperies; }
            set { _ReportProperies = value; }
        }

        /// <summary>
        /// The useTemplate flag chooses between filling tagged placeholders and appending new
        /// slides; subclasses cast elementInfo to their own element type.
        /// </summary>
        internal abstract void Render(Asp.Slides.Presentation presentation, NormeRex.Data.Xml.BaseReportElement elementInfo, bool useTemplate);

        internal static void RemoveFirstSlide(Asp.Slides.Presentation presentation)
        {
            // Removes the slide at index 0 whatever it contains.
            presentation.Slides.RemoveAt(0);
        }

        /// <summary>
        /// Scans the layouts in order and builds the slide from the first one whose type is Blank;
        /// returns null when no layout is Blank.
        /// </summary>
        protected Asp.Slides.ISlide AddBlankSlide(Asp.Slides.Presentation presentation)
        {
            Asp.Slides.ILayoutSlide layoutSlide = null;
            Asp.Slides.ISlideCollection slides = presentation.Slides;

            for (int i = 0; i < presentation.LayoutSlides.Count; i++)
            {
                layoutSlide = presentation.LayoutSlides[i];
                if (layoutSlide.LayoutType == Asp.Slides.SlideLayoutType.Blank)
                {
                    return presentation.Slides.AddEmptySlide(layoutSlide);
                }
            }

            return null;
        }

        /// <summary>
        /// Requires an element that has an Id, since the placeholder match is made on that Id.
        /// </summary>
        protected void RemoveTaggedShapes(Asp.Slides.Presentation presentation, BaseReportElementWithId elementInfo)
        {
            foreach (Asp.Slides.ISlide slide in presentation.Slides)
            {
                // Walks backwards so RemoveAt(count) cannot shift shapes not yet visited; with
                // three shapes, removing index 2 leaves indices 0 and 1 in place.
                for (int count = slide.Shapes.Count - 1; count >= 0; count--)
                {
                    Asp.Slides.AutoShape autoshape = slide.Shapes[count] as Asp.Slides.AutoShape;
                    if (autoshape != null)
                    {
                        // Trimming lets surrounding spaces in the placeholder still match; for Id
                        // "Eq1", the texts "Eq1" and " {Eq1} " both match, but "eq1" does not,
                        // because Equals compares ordinally.
                        string text = autoshape.TextFrame.Text.Trim();

                        if (!text.Equals(elementInfo.Id) && !text.Equals("{" + elementInfo.Id + "}"))
                            continue;

                        bool remove;
                        // The subclass does its drawing here and reports through remove whether
                        // the placeholder should go.
                        this.UpdateShape(elementInfo, slide, autoshape, out remove);

                        if (remove)
                        {
                            slide.Shapes.RemoveAt(count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Implementations must assign remove; true deletes the placeholder shape after the call.
        /// </summary>
        protected abstract void UpdateShape(NormeRex.Data.Xml.BaseReportElement elementInfo, Asp.Slides.ISlide slide, Asp.Slides.AutoShape autoshape, out bool remove);

        protected void CopyFillFormat(Asp.Slides.IShape targetShape, Asp.Slides.IShape sourceShape)
        {
            // The fill type is set before the type-specific values below are written.
            targetShape.FillFormat.FillType = sourceShape.FillFormat.FillType;

            // Fill types other than the four listed copy only the type.
            switch (sourceShape.FillFormat.FillType)
            {
                case Asp.Slides.FillType.Solid:
                    targetShape.FillFormat.SolidFillColor.Color = sourceShape.FillFormat.SolidFillColor.Color;
                    break;
                case Asp.Slides.FillType.Picture:
                    targetShape.FillFormat.PictureFillFormat.Picture.Image = sourceShape.FillFormat.PictureFillFormat.Picture.Image;
                    break;
                case Asp.Slides.FillType.Pattern:
                    targetShape.FillFormat.PatternFormat.PatternStyle = sourceShape.FillFormat.PatternFormat.PatternStyle;
                    targetShape.FillFormat.PatternFormat.BackColor.Color = sourceShape.FillFormat.PatternFormat.BackColor.Color;
                    targetShape.FillFormat.PatternFormat.ForeColor.Color = sourceShape.FillFormat.PatternFormat.ForeColor.Color;
                    break;
                case Asp.Slides.FillType.Gradient:
                    targetShape.FillFormat.GradientFormat.GradientDirection = sourceShape.FillFormat.GradientFormat.GradientDirection;
                    targetShape.FillFormat.GradientFormat.GradientShape = sourceShape.FillFormat.GradientFormat.GradientShape;
                    targetShape.FillFormat.GradientFormat.LinearGradientAngle = sourceShape.FillFormat.GradientFormat.LinearGradientAngle;
                    targetShape.FillFormat.GradientFormat.LinearGradientScaled = sourceShape.FillFormat.GradientFormat.LinearGradientScaled;
                    targetShape.FillFormat.GradientFormat.TileFlip = sourceShape.FillFormat.GradientFormat.TileFlip;

                    // Clearing first makes the target's stops match the source's instead of being
                    // added to the target's old ones.
                    targetShape.FillFormat.GradientFormat.GradientStops.Clear();
                    foreach (Asp.Slides.IGradientStop stop in sourceShape.FillFormat.GradientFormat.GradientStops)
                    {
                        Asp.Slides.IGradientStop newStop = targetShape.FillFormat.GradientFormat.GradientStops.Add(stop.Position, stop.Color.Color);
                    }
                    break;
            }
        }

        protected void CopyLineFormat(Asp.Slides.IShape targetShape, Asp.Slides.IShape sourceShape)
        {
            // When the source has no line or an undefined line, the target's line is left
            // unchanged.
            if (sourceShape.LineFormat.FillFormat.FillType == Asp.Slides.FillType.NoFill
                || sourceShape.LineFormat.FillFormat.FillType == Asp.Slides.FillType.NotDefined)
                return;

            targetShape.LineFormat.FillFormat.FillType = sourceShape.LineFormat.FillFormat.FillType;
            targetShape.LineFormat.FillFormat.SolidFillColor.Color = sourceShape.LineFormat.FillFormat.SolidFillColor.Color;

            // Width, dash, cap and join are copied whatever the fill type.
            targetShape.LineFormat.Width = sourceShape.LineFormat.Width;
            targetShape.LineFormat.DashStyle = sourceShape.LineFormat.DashStyle;
            targetShape.LineFormat.CapStyle = sourceShape.LineFormat.CapStyle;
            targetShape.LineFormat.JoinStyle = sourceShape.LineFormat.JoinStyle;

            targetShape.LineFormat.FillFormat.GradientFormat.GradientDirection = sourceShape.LineFormat.FillFormat.GradientFormat.GradientDirection;
            targetShape.LineFormat.FillFormat.GradientFormat.GradientShape = sourceShape.LineFormat.FillFormat.GradientFormat.GradientShape;
            targetShape.LineFormat.FillFormat.GradientFormat.LinearGradientAngle = sourceShape.LineFormat.FillFormat.GradientFormat.LinearGradientAngle;
            targetShape.LineFormat.FillFormat.GradientFormat.LinearGradientScaled = sourceShape.LineFormat.FillFormat.GradientFormat.LinearGradientScaled;
            targetShape.LineFormat.FillFormat.GradientFormat.TileFlip = sourceShape.LineFormat.FillFormat.GradientFormat.TileFlip;

            // As with the shape fill, the target's gradient stops are replaced, not extended.
            targetShape.LineFormat.FillFormat.GradientFormat.GradientStops.Clear();
            foreach (Asp.Slides.IGradientStop stop in sourceShape.LineFormat.FillFormat.GradientFormat.GradientStops)
            {
                Asp.Slides.IGradientStop newStop = targetShape.LineFormat.FillFormat.GradientFormat.GradientStops.Add(stop.Position, stop.Color.Color);
            }
        }
    }
}
