/*
 * Renders sample-plate layouts as WPF plate-control images, colouring each position from a
 * sample-type catalogue (GSTL) loaded from disk. LoadGstl must run first, because it sets the
 * shared _gstl and _path that every Make method relies on. Each Make method first merges the
 * layout definition's new sample types into that catalogue. It then colours every position of a
 * PlateControl2D by its type, lays the control out, and either captures it as a bitmap or returns
 * the element itself. In rack mode all layouts are written into one control, offset by one row
 * width each, and captured once at the end; otherwise each layout gets its own capture.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using System.IO;
using System.Xml;
using System.Windows.Controls;

using System.Diagnostics;

using MiraVia;

using WPFPlateControl;

namespace MiraVia.PlateControlBased
{
    public class PlateControlMaker
    {
        /// <summary>
        /// Sample-type catalogue, set only by LoadGstl; the Make methods read and extend it, and
        /// updateGstlFromLayoutDefintion saves it back.
        /// </summary>
        private GSTL _gstl;
        /// <summary>
        /// Working directory captured when the catalogue loads; the save path of
        /// updateGstlFromLayoutDefintion is built from it.
        /// </summary>
        private string _path;


        public PlateControlMaker()
        {
        }

        /// <summary>
        /// Returns one bitmap per layout, or one bitmap holding every layout in rack mode. The
        /// positions of layoutDefinition are changed in place: their TypeId values may be
        /// renumbered or replaced by the Unused or Unknown id.
        /// </summary>
        public List<RenderTargetBitmap> MakePlateControlsList(LayoutDefinition layoutDefinition)
        {
            Debug.Assert(layoutDefinition != null, "layoutDefinition is null");

            // Must come before colouring, because it renumbers positions whose sample types
            // receive new ids in the catalogue.
            this.updateGstlFromLayoutDefintion(layoutDefinition);

            int width  = layoutDefinition.LayoutsObject.Width;
            int height = layoutDefinition.LayoutsObject.Height;

            List<RenderTargetBitmap> bitmapsList = new List<RenderTargetBitmap>();

            PlateControl2D control = new PlateControl2D();
            int i = 0;

            foreach (Layout lay in layoutDefinition.LayoutsObject.RangeOfLayouts)
            {
                // In rack mode only the first layout (i still 0) creates a control; later layouts
                // reuse it so all of them land in one grid. The initializer's settings apply only
                // to newly created controls.
                PlateControl2D plateControl = (layoutDefinition.LayoutsObject.LayoutsType == LayoutType.Rack && i > 0) ? control : new PlateControl2D()
                {
                    BatchMode = true,
                    PlateControlDataType = Enumerations.PlateControlDataType.IdsAndNumeric,
                    PositionsAcross = width,
                    PositionsDown = height
                };
                control = plateControl;

                foreach (LayoutPos pos in lay.Positions)
                {
                    // In rack mode each layout is placed one row width further on; otherwise i
                    // stays 0 and the index is just pos.Id. For example, width 12, third rack
                    // layout (i = 2) and pos.Id 5 give index 29.
                    uint index = (uint)(pos.Id + i * width);

                    // Order of checks: 0 means Unused and is rewritten to the catalogue's Unused
                    // id; the layout definition's own sample types win over the catalogue; ids
                    // known to neither become Unknown; only known types show the group number.
                    if (pos.TypeId == 0)
                    {
                        pos.TypeId = _gstl.GetTypeIdByName("Unused");
                        plateControl.SetInnerColour(index, _gstl.UnusedColour);
                    }
                    else if (layoutDefinition.SampleTypesObject.HasId(pos.TypeId))
                    {
                        plateControl.SetInnerColour(index, layoutDefinition.SampleTypesObject.GetSampleColour(pos.TypeId));
                        plateControl.SetPointNumeric(index, pos.Group);
                    }
                    else if (!_gstl.HasId(pos.TypeId))
                    {
                        pos.TypeId = _gstl.GetTypeIdByName("Unknown");
                        plateControl.SetInnerColour(index, _gstl.UnknownColour);
                    }
                    else
                    {
                        plateControl.SetInnerColour(index, _gstl.GetSampleTypeColour(pos.TypeId));
                        plateControl.SetPointNumeric(index, pos.Group);
                    }
                }

                // In rack mode the counter moves to the next row and the capture waits until after
                // the loop.
                if (layoutDefinition.LayoutsObject.LayoutsType == LayoutType.Rack)
                {
                    i++;
                    plateControl.IsRackStyle = true;
                }
                else
                {
                    // BatchMode stays on while cells are set and is switched off only just before
                    // the explicit Redraw.
                    plateControl.BatchMode = false;
                    plateControl.Redraw();
                    bitmapsList.Add(takeBitmap(plateControl));
                }
            }
            // After the loop, in rack mode control is the one control that holds every layout.
            if (layoutDefinition.LayoutsObject.LayoutsType == LayoutType.Rack)
            {
                control.BatchMode = false;
                control.Redraw();
                bitmapsList.Add(takeBitmap(control));
            }
            return bitmapsList;
        }

        /// <summary>
        /// Walks the layouts as MakePlateControlsList does, but returns the laid-out controls
        /// themselves instead of bitmaps.
        /// </summary>
        public List<FrameworkElement> MakePlateControlVisualsList(LayoutDefinition layoutDefinition)
        {
            Debug.Assert(layoutDefinition != null, "layoutDefinition is null");

            this.updateGstlFromLayoutDefintion(layoutDefinition);

            int width = layoutDefinition.LayoutsObject.Width;
            int height = layoutDefinition.LayoutsObject.Height;

            List<FrameworkElement> visualsList = new List<FrameworkElement>();

            PlateControl2D control = new PlateControl2D();
            int i = 0;

            foreach (Layout lay in layoutDefinition.LayoutsObject.RangeOfLayouts)
            {
                // Unlike MakePlateControlsList, the settings below are reassigned on every pass,
                // including on the reused rack control.
                if (layoutDefinition.LayoutsObject.LayoutsType != LayoutType.Rack || i == 0)
                    control = new PlateControl2D();
                control.BatchMode = true;
                control.PlateControlDataType = Enumerations.PlateControlDataType.IdsAndNumeric;
                control.PositionsAcross = width;
                control.PositionsDown = height;

                foreach (LayoutPos pos in lay.Positions)
                {
                    uint index = (uint)(pos.Id + i * width);

                    if (pos.TypeId == 0)
                    {
                        pos.TypeId = _gstl.GetTypeIdByName("Unused");
                        control.SetInnerColour(index, _gstl.UnusedColour);
                    }
                    else if (layoutDefinition.SampleTypesObject.HasId(pos.TypeId))
                    {
                        control.SetInnerColour(index, layoutDefinition.SampleTypesObject.GetSampleColour(pos.TypeId));
                        control.SetPointNumeric(index, pos.Group);
                    }
                    else if (!_gstl.HasId(pos.TypeId))
                    {
                        pos.TypeId = _gstl.GetTypeIdByName("Unknown");
                        control.SetInnerColour(index, _gstl.UnknownColour);
                    }
                    else
                    {
                        control.SetInnerColour(index, _gstl.GetSampleTypeColour(pos.TypeId));
                        control.SetPointNumeric(index, pos.Group);
                    }
                }

                if (layoutDefinition.LayoutsObject.LayoutsType == LayoutType.Rack)
                {
                    i++;
                    control.IsRackStyle = true;
                }
                else
                {
                    control.BatchMode = false;
                    control.Redraw();
                    visualsList.Add(takePlateControlVisual(control));
                }
            }
            if (layoutDefinition.LayoutsObject.LayoutsType == LayoutType.Rack)
            {
                control.BatchMode = false;
                control.Redraw();
                visualsList.Add(takePlateControlVisual(control));
            }
            return visualsList;
        }
        
        /// <summary>
        /// Builds one StepContainer per sequence element, carrying that element's Repeat count,
        /// with one bitmap for each light layout it lists. A single control serves the whole
        /// sequence, so outside rack mode each capture shows the cells as last written. In rack
        /// mode the light layouts are offset by arrayIndex across all steps, and one extra step
        /// with RepeatCount 1 holds the combined image.
        /// </summary>
        public List<StepContainer> MakeSequencePlateControlsList(LayoutDefinition layoutDefinition)
        {
            Debug.Assert(layoutDefinition != null, "layoutDefinition is null");

            this.updateGstlFromLayoutDefintion(layoutDefinition);

            int width = layoutDefinition.LayoutsObject.Width;
            int height = layoutDefinition.LayoutsObject.Height;

            List<StepContainer> bitmapsListList = new List<StepContainer>();
            
            PlateControl2D control = new PlateControl2D()
            {
                BatchMode = true,
                PlateControlDataType = Enumerations.PlateControlDataType.IdsAndNumeric,
                PositionsAcross = width,
                PositionsDown = height
            };

            int arrayIndex = 0;
            for( int i = 0; i < layoutDefinition.LayoutsSequenceObject.SequenceElement.Count; ++i)
            {
                StepContainer bitmaps = new StepContainer()
                {
                    RepeatCount = layoutDefinition.LayoutsSequenceObject.SequenceElement[i].Repeat
                };

                foreach (LightLayout lLay in layoutDefinition.LayoutsSequenceObject.SequenceElement[i].RangeOfLightLayouts)
                {
                    // Resolves the light layout's ID against the sequence's own layouts, not
                    // against LayoutsObject.
                    Layout lay = LayoutIdFromLayouts(layoutDefinition.LayoutsSequenceObject.LayoutsElement, lLay.ID);

                    foreach (LayoutPos pos in lay.Positions)
                    {
                        uint index = (uint)(pos.Id + arrayIndex * width);

                        if (pos.TypeId == 0)
                        {
                            pos.TypeId = _gstl.GetTypeIdByName("Unused");
                            control.SetInnerColour(index, _gstl.UnusedColour);
                        }
                        else if (layoutDefinition.SampleTypesObject.HasId(pos.TypeId))
                        {
                            control.SetInnerColour(index, layoutDefinition.SampleTypesObject.GetSampleColour(pos.TypeId));
                            control.SetPointNumeric(index, pos.Group);
                        }
                        else if (!_gstl.HasId(pos.TypeId))
                        {
                            pos.TypeId = _gstl.GetTypeIdByName("Unknown");
                            control.SetInnerColour(index, _gstl.UnknownColour);
                        }
                        else
                        {
                            control.SetInnerColour(index, _gstl.GetSampleTypeColour(pos.TypeId));
                            control.SetPointNumeric(index, pos.Group);
                        }
                    }

                    // Rack mode is still decided by LayoutsObject, even though the layouts come
                    // from the sequence.
                    if (layoutDefinition.LayoutsObject.LayoutsType == LayoutType.Rack)
                        arrayIndex++;
                    else
                    {
                        control.BatchMode = false;
                        control.Redraw();
                        bitmaps.AddBitmap(takeBitmap(control));
                    }
                }
                bitmapsListList.Add(bitmaps);
            }

            // The combined rack step is added only when the sequence has at least one element; in
            // rack mode the steps added in the loop carry no bitmaps.
            if (layoutDefinition.LayoutsObject.LayoutsType == LayoutType.Rack && layoutDefinition.LayoutsSequenceObject.SequenceElement.Count > 0)
            {
                control.BatchMode = false;
                control.Redraw();
                StepContainer bitmaps = new StepContainer()
                {
                    RepeatCount = 1
                };
                bitmaps.AddBitmap(takeBitmap(control));
                bitmapsListList.Add(bitmaps);
            }
            return bitmapsListList;
        }

        /// <summary>
        /// Makes sure the catalogue file at Constants.GSTLPath exists, writing the embedded default
        /// text when it is missing, then loads it and records the working directory. Any failure
        /// while loading is replaced by an XmlException.
        /// </summary>
        public GSTL LoadGstl()
        {
            FileInfo fileInfo = new FileInfo(MiraVia.Constants.GSTLPath);
            if (!fileInfo.Exists)
            {
                StreamWriter sw = fileInfo.CreateText();
                sw.Write(BatchSettings.Resources.gstl);
                sw.Close();

                // Clears read-only and other attributes on the newly written file.
                fileInfo.IsReadOnly = false;
                fileInfo.Attributes = FileAttributes.Normal;
            }
            try
            {
                _gstl = GSTL.Load(MiraVia.Constants.GSTLPath);
                _path = Environment.CurrentDirectory;
                return _gstl;
            }
            catch
            {
                throw new XmlException("Cannot load gstl.Default used.");
            }
        }
        //
        //private methods
        //
        private void updateGstlFromLayoutDefintion(LayoutDefinition layoutDefinition)
        {
            // A layout sample type whose global id and name are both absent from _gstl gets an id
            // one above that of the catalogue's last entry and is added to it. The old-to-new
            // mapping is then applied to positions in both the layouts and the sequence layouts.
            // For example, type id 3 with a last catalogue id of 20 becomes 21, and every position
            // with TypeId 3 becomes 21. The catalogue is saved only when something was added.
            Debug.Assert(layoutDefinition != null, "layoutDefinition is null");

            int count = layoutDefinition.SampleTypesObject.Count;
            bool a = false;
            Dictionary<int, int> newIds = new Dictionary<int, int>();

            for (int i = 0; i < count; ++i)
            {
                if ( !_gstl.HasIdGlobal(layoutDefinition.SampleTypesObject[i].IdGlobal) 
                    && !_gstl.HasSampleTypeName(layoutDefinition.SampleTypesObject[i].Name))
                {
                    int oldId = layoutDefinition.SampleTypesObject[i].Id;
                    layoutDefinition.SampleTypesObject[i].Id = (_gstl.SampleTypesObject[_gstl.SampleTypesObject.Count - 1].Id + 1);
                    newIds[oldId] = layoutDefinition.SampleTypesObject[i].Id;

                    _gstl.SetSampleType(layoutDefinition.SampleTypesObject[i]);
                    a = true;
                }
            }
            if (a)
            {
                foreach (Layout lay in layoutDefinition.LayoutsObject.RangeOfLayouts)
                    foreach (LayoutPos pos in lay.Positions)
                        if (newIds.ContainsKey(pos.TypeId))
                            pos.TypeId = newIds[pos.TypeId];
                // Sequence layouts are optional, so both the sequence object and its layouts are
                // checked before remapping.
                if (layoutDefinition.LayoutsSequenceObject != null && layoutDefinition.LayoutsSequenceObject.LayoutsElement != null)
                    for (int j = 0; j < layoutDefinition.LayoutsSequenceObject.LayoutsElement.Count; ++j)
                        foreach (LayoutPos pos in layoutDefinition.LayoutsSequenceObject.LayoutsElement[j].Positions)
                            if (newIds.ContainsKey(pos.TypeId))
                                pos.TypeId = newIds[pos.TypeId];
                // Path.Combine returns the second path unchanged when it is rooted, so _path
                // matters only for a relative catalogue path.
                _gstl.Save(Path.Combine(_path, MiraVia.Constants.GSTLPath));
            }
        }

        /// <summary>
        /// The layout size is the number of cells, plus one for the header row or column when
        /// headers are shown, times the ratio from GetBatchLimit. When the longer side exceeds 100,
        /// scale is halved until that side is at most 700; otherwise scale stays 1.0. For example,
        /// 12 across with headers and ratio 100 gives 1300, so scale becomes 0.5.
        /// </summary>
        static private RenderTargetBitmap takeBitmap(PlateControl2D pc2d)
        {
            Debug.Assert(pc2d != null, "control is null");

            int ratio = BatchSettings.ConfigurationHelper.GetBatchLimit();

            int width  = (pc2d.DisplayHeaders ? (pc2d.PositionsAcross + 1) : pc2d.PositionsAcross) * ratio;
            int height = (pc2d.DisplayHeaders ? (pc2d.PositionsDown + 1) : pc2d.PositionsDown) * ratio;

            double scale = 1.0;

            double temp = Math.Max(width, height);

            if (temp > 100)
                while (temp * scale > 700)
                    scale = scale / 2.0;
            else if (temp >= 1)
                while (temp * scale < 1)
                    scale = scale * 2.0;

            measureAnArrange(pc2d, width, height);

            // Pixel size and DPI are both multiplied by scale, so the whole control is drawn into
            // the smaller buffer rather than cropped. For example, ActualWidth 1300 at scale 0.5
            // gives 650 pixels at 48 DPI.
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)(pc2d.ActualWidth * scale), (int)(pc2d.ActualHeight * scale), (int)(96 * scale), (int)(96 * scale), PixelFormats.Pbgra32);
            renderBitmap.Render(pc2d);
            return renderBitmap;
        }

        /// <summary>
        /// Sizes and lays out the control as takeBitmap does, then returns the control itself
        /// rather than an image.
        /// </summary>
        static private FrameworkElement takePlateControlVisual(PlateControl2D pc2d)
        {
            Debug.Assert(pc2d != null, "control is null");

            int ratio = BatchSettings.ConfigurationHelper.GetBatchLimit();

            int width = (pc2d.DisplayHeaders ? (pc2d.PositionsAcross + 1) : pc2d.PositionsAcross) * ratio;
            int height = (pc2d.DisplayHeaders ? (pc2d.PositionsDown + 1) : pc2d.PositionsDown) * ratio;

            double scale = 1.0;

            double temp = Math.Max(width, height);

            if (temp > 100)
                while (temp * scale > 700)
                    scale = scale / 2.0;
            else if (temp >= 1)
                while (temp * scale < 1)
                    scale = scale * 2.0;

            measureAnArrange(pc2d, width, height);

            return pc2d;
        }
        /// <summary>
        /// Measure, Arrange and then UpdateLayout give the detached control its ActualWidth and
        /// ActualHeight, which takeBitmap reads for the bitmap size.
        /// </summary>
        static private void measureAnArrange(PlateControl2D pc2d, int width, int height)
        {
            Debug.Assert(pc2d != null, "control is null");
            Debug.Assert(width >= 0, "width is negative");
            Debug.Assert(height >= 0, "height is negative");

            pc2d.Measure(new Size(width, height));
            pc2d.Arrange(new Rect(0, 0, width, height));
            pc2d.UpdateLayout();
        }
        /// <summary>
        /// Linear search that returns the first layout with a matching ID, or null when none
        /// matches.
        /// </summary>
        static private Layout LayoutIdFromLayouts(Layouts layouts, int id)
        {
            Debug.Assert(layouts != null, "Layouts renge is null");
            Debug.Assert(id >= 0, "id < 0");

            for (int i = 0; i < layouts.Count; ++i)
            {
                if (layouts[i].ID == id)
                    return layouts[i];
            }
            return null;
        }
    }
}
