/*
 * Renders one container of a layout into a frozen WPF image, sized from the control width, and
 * tracks which entry in a shared curve list that container uses. The constructor reads the
 * selected curve from the container's stored curve type and curve container. Setting
 * SelectedCurveIndex also pushes a CurveTypeChangeCommand onto the undo/redo stack, while
 * LoadSelectedCurveIndex only updates the shown index. Setting Width to a new whole-number value
 * triggers a re-render.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FillSettingsEditorHost;
using GalaSoft.MvvmLight;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.Desktop.Controls.LayoutEditor.ViewModels
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    public class PlateViewModel : ViewModelBase
    {
        private readonly ILayoutRenderer _layoutRenderer;
        private readonly UndoRedoStack<Layout> _undoRedoStack;
        private readonly Layout _layout;
        private readonly ObservableCollection<CurveViewModel> _curves;

        public PlateViewModel(ILayoutRenderer layoutRenderer, UndoRedoStack<Layout> undoRedoStack,
            Layout layout, ObservableCollection<CurveViewModel> curves, int containerIndex)
        {
            _layoutRenderer = layoutRenderer;
            _undoRedoStack = undoRedoStack;
            _layout = layout;
            _curves = curves;
            ContainerIndex = containerIndex;
            // Going through SetSelectedCurveIndex here means construction records no undo step.
            LoadSelectedCurveIndex();
        }

        private ILayoutRenderer LayoutRenderer => _layoutRenderer;
        private UndoRedoStack<Layout> UndoRedoStack => _undoRedoStack;
        private Layout Layout => _layout;

        private int _width;
        public double Width
        {
            get => _width;
            set
            {
                // The value is truncated before the comparison, so 300.4 and 300.9 count as the
                // same width and do not re-render.
                var newVal = (int) value;
                if (_width == newVal) return;

                _width = newVal;
                RaisePropertyChanged();
                RenderImage();
            }
        }

        private int _containerIndex;

        public int ContainerIndex
        {
            get => _containerIndex;
            // Changing the index neither re-renders the image nor reloads the selected curve.
            set => _containerIndex = value;
        }

        public ObservableCollection<CurveViewModel> Curves => _curves;


        private int _selectedCurveIndex;
        public int SelectedCurveIndex
        {
            get => _selectedCurveIndex;
            set
            {
                // The shown index is updated first and the change is then recorded for undo; an
                // index of -1 records nothing.
                SetSelectedCurveIndex(value);
                SetUndoData(value);
            }
        }


        private ImageSource _image;

        public ImageSource Image
        {
            get => _image;
            private set => _image = value;
        }



        public void RenderImage()
        {
            // Widths under 200 keep the previous image and raise no change notification.
            if (_width < 200) return;

            // Multiplication comes before the integer division: a control width of 600 with a 12
            // by 8 layout gives 13*600/12 = 650 wide and 9*600/12 = 450 high.
            var width = (Layout.Width + 1) * _width / 12;
            var height = (Layout.Height + 1) * _width / 12;
            if (height > 0 && width > 0)
            {
                var renderStyle = GetRenderStyle(width, height);
                var renderData = RenderSettings.Layout(Layout, ContainerIndex, renderStyle);

                Image = GetImageSource(LayoutRenderer, renderData);
            }

            // Raised even when the computed size was not positive and Image stayed unchanged.
            RaisePropertyChanged(() => Image);
        }




        public void LoadSelectedCurveIndex()
        {
            SetSelectedCurveIndex(GetCurveIndex());
        }

        private RenderStyle GetRenderStyle(int width, int height)
        {
            return new RenderStyle(new ImageSize(width, height)) {LayoutBorderThickness = 1,
                TransparentBackground = false, ShouldDrawLegend = false, ShouldTrimImage = true,
                UsePositionHeaders = true};
        }

        private ImageSource GetImageSource(ILayoutRenderer layoutRenderer, RenderSettings renderData)
        {
            // The GDI+ bitmap is disposed as soon as GetImage has built the WPF image from its
            // HBITMAP.
            using var bitmap = layoutRenderer.GenerateBitmap(renderData);
            return GetImage(bitmap);
        }

        private int GetCurveIndex()
        {
            // Returns -1 when no curve matches and when Curves is null or empty.
            return FindCurveIndex(Layout.Containers[ContainerIndex]) ?? -1;
        }

        private void SetSelectedCurveIndex(int curveFitAllIndex)
        {
            _selectedCurveIndex = curveFitAllIndex;
            RaisePropertyChanged(() => SelectedCurveIndex);
        }

        private int? FindCurveIndex(Container container)
        {
            var sampleTypeId = container.UseCurveType;
            var curveContainer = container.UseCurveContainer;
            if (Curves != null && Curves.Count > 0)
            {
                // The first match wins; when the container stores neither a curve type nor a curve
                // container, every curve matches, so index 0 is chosen.
                var curve = Curves.FirstOrDefault(c => c.Comparision(sampleTypeId, curveContainer));
                if (curve != null) return Curves.IndexOf(curve);
            }

            return null;
        }

        private void SetUndoData(int curveIndex)
        {
            if (curveIndex < 0) return;

            var curveFitAll = _curves[curveIndex];
            // Stored values that are missing are recorded as -1 for the command's previous state.
            var type = Layout.Containers[ContainerIndex].UseCurveType ?? -1;
            var container = Layout.Containers[ContainerIndex].UseCurveContainer ?? -1;
            var sampleTypeId = curveFitAll.GetSampleTypeId;
            // Average curves are recorded as plate number 0.
            var plateNumber = (curveFitAll.GetIsAverage ? 0 : curveFitAll.GetPlateNumber);

            UndoRedoStack.Do(new CurveTypeChangeCommand(ContainerIndex, type, container, sampleTypeId, plateNumber), Layout);
        }

        private InteropBitmap GetImage(Bitmap bitmap)
        {
            // GetHbitmap creates a GDI handle that garbage collection does not free, so the
            // finally block deletes it even when the conversion throws.
            var bitmapSource = bitmap.GetHbitmap();
            try
            {
                var image = (InteropBitmap) System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bitmapSource, IntPtr.Zero,
                    System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                // Freezing makes the image read-only, so it can be used from other threads.
                image.Freeze();
                return image;
            }
            finally
            {
                DeleteObject(bitmapSource);
            }
        }

        /// <summary>
        /// Imports GDI's DeleteObject, which GetImage uses to release the HBITMAP.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
