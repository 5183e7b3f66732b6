/*
 * Turns report elements into a presentation with Aspose.Slides and saves it in the configured
 * format. The constructor loads options from the settings. Run then starts from a template file,
 * an embedded resource or a blank presentation, and renders each element through an
 * ElementDispatcher. It adds an optional watermark to every slide, applies shape locking and a
 * modify password, and saves to the output path. The save format is found by matching the name of
 * the settings' format to an Aspose SaveFormat member.
 */
using System;
using System.IO;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion;
using Aspose.Slides;
using Aspose.Slides.Export;
using System.Reflection;

namespace ReportExport
{
    internal class PresentationExporter : ConverterEngineBase
    {
        private readonly PresentationOptions options;

        /// <summary>
        /// Runs once before the first use of the type, so the Aspose license is set before any
        /// presentation is created.
        /// </summary>
        static PresentationExporter()
        {
            //Using Aspose.Total.lic to control how you can use Aspose.Slides APIs.
            License aspose = new License();
            aspose.SetLicense("Aspose.Total.lic");
        }

        public PresentationExporter(ReportExportSettings settings, NormeRex.PlugIns.Logging.ILog log) : base(settings, log)
        {
            options = new PresentationOptionsLoader(settings).Export();
        }

        /// <summary>
        /// Matching is by enum member name, so a FileSaveFormat value can be converted only if
        /// SaveFormat has a member spelled the same way; Run relies on this when it calls
        /// Enum.Parse with the same string.
        /// </summary>
        public static bool CanParseSaveFormat(FileSaveFormat fileSaveFormat)
        {
            SaveFormat saveFormat;
            return Enum.TryParse(fileSaveFormat.ToString(), out saveFormat);
        }

        public override bool CanConvert()
        {
            return CanParseSaveFormat(Settings.SaveFormat);
        }

        public override void Run()
        {
            bool noTemplate = string.IsNullOrEmpty(options.SlidesTemplate);
            // A new Presentation starts with one empty slide; when no template is used, that slide
            // is removed after rendering, so only rendered slides remain.
            using (var presentation = noTemplate ? new Presentation() : LoadTemplate(options.SlidesTemplate))
            {
                var dispatcher = new ElementDispatcher(Settings.XmlFilePath, presentation, options, !noTemplate);
                foreach (var element in options.Elements)
                {
                    dispatcher.Render(element);
                }

                if (noTemplate)
                {
                    ElementDispatcher.RemoveFirstSlide(presentation);
                }

                // The watermark is added before locking, so its shapes are already on the slides
                // when shapes are locked.
                AddWatermark(presentation);

                var saveFormat = (SaveFormat)Enum.Parse(typeof(SaveFormat), Settings.SaveFormat.ToString());
                // Throws NotImplementedException for the Ppt format when shape locking is on,
                // before anything is saved.
                ApplyProtection(presentation, saveFormat);
                if (options.ShapeLock)
                {
                    LockShapes(presentation);
                }

                presentation.Save(Settings.OutputFilePath, saveFormat);
            }
        }

        private void AddWatermark(Presentation presentation)
        {
            if (string.IsNullOrEmpty(options.WatermarkText))
            {
                return;
            }

            // Add watermark text on each slide
            foreach (var slide in presentation.Slides)
            {
                TextShapes.AddRotatedWatermark(slide.Shapes, options.WatermarkText, options.EffectiveWatermarkTransparency, false);
            }
        }

        /// <summary>
        /// A path naming an existing file wins: the file is copied to a temporary file, loaded from
        /// there, and the copy is deleted. Otherwise the value is tried as a manifest resource name
        /// in this assembly, and an exception is thrown when neither is found.
        /// </summary>
        private Presentation LoadTemplate(string templatePath)
        {
            if (File.Exists(templatePath))
            {
                var tempFilePath = ReportHelpers.CopyToTempFile(templatePath);
                var templatePresentation = new Presentation(tempFilePath);
                File.Delete(tempFilePath);
                return templatePresentation;
            }

            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(templatePath);
            if (stream != null)
            {
                return new Presentation(stream);
            }

            throw new Exception("Wrong path or resource name of Slides template");
        }

        private void ApplyProtection(Presentation presentation, SaveFormat saveFormat)
        {
            if (!options.ShapeLock)
            {
                return;
            }

            if (saveFormat == SaveFormat.Ppt)
            {
                throw new NotImplementedException("Ppt file format doesn't support protection.");
            }

            LockShapes(presentation);
            // The modify password is applied only together with shape locking, since the method
            // returns early when ShapeLock is off.
            if (!string.IsNullOrEmpty(options.ModifyPassword))
            {
                presentation.ProtectionManager.SetWriteProtection(options.ModifyPassword);
            }
        }

        private void LockShapes(Presentation presentation)
        {
            ISlide slide = presentation.Slides[0];
            IShape shape;

            // Lock shapes on all slides
            for (int i = 0; i < presentation.Slides.Count; i++)
            {
                slide = presentation.Slides[i];
                for (int j = 0; j < slide.Shapes.Count; j++)
                {
                    shape = slide.Shapes[j];
                    // Checks run in this order and the first match wins: charts and tables get the
                    // full graphic frame lock, then auto shapes, group shapes, connectors and
                    // picture frames each get their own set of locks; any other shape is left
                    // unchanged.
                    if (ChartCast.As(shape) != null || SlideTableCaster.AsSlideTable(shape) != null)
                    {
                        var graphicalLock = GraphicalLockCast.Convert(shape.ShapeLock);
                        graphicalLock.AspectRatioLocked = true;
                        graphicalLock.DrilldownLocked = true;
                        graphicalLock.GroupingLocked = true;
                        graphicalLock.PositionLocked = true;
                        graphicalLock.SelectLocked = true;
                        graphicalLock.SizeLocked = true;
                    }
                    else if (AutoShapeInterfaceCaster.AsAutoShapeInterface(shape) != null)
                    {
                        var autoShapeLock = AutoShapeInterfaceCaster.AsAutoShapeInterface(shape).ShapeLock;
                        autoShapeLock.PositionLocked = true;
                        autoShapeLock.SelectLocked = true;
                        autoShapeLock.SizeLocked = true;
                    }
                    else if (GroupShapeCast.As(shape) != null)
                    {
                        var groupShapeLock = GroupShapeCast.As(shape).ShapeLock;
                        groupShapeLock.GroupingLocked = true;
                        groupShapeLock.PositionLocked = true;
                        groupShapeLock.SelectLocked = true;
                        groupShapeLock.SizeLocked = true;
                    }
                    else if (ConnectorCaster.AsConnector(shape) != null)
                    {
                        var connectorLock = ConnectorCaster.AsConnector(shape).ShapeLock;
                        connectorLock.PositionMove = true;
                        connectorLock.SelectLocked = true;
                        connectorLock.SizeLocked = true;
                    }
                    else if (PictureFrameCaster.AsPictureFrame(shape) != null)
                    {
                        var pictureFrameLock = PictureFrameCaster.AsPictureFrame(shape).ShapeLock;
                        pictureFrameLock.PositionLocked = true;
                        pictureFrameLock.SelectLocked = true;
                        pictureFrameLock.SizeLocked = true;
                    }
                }
            }
        }
    }
}
