/*
 * ListView that lets the user reorder PlateViewModel items by drag and drop, using GongSolutions
 * DragDrop with itself as the drop handler. Dragging a plate over it shows an insert adorner, and
 * a drop moves the item inside the bound ObservableCollection and renumbers every ContainerIndex.
 * IsReadOnly turns the drag-source and drop-target flags off and on, and RenderedWidth mirrors the
 * control's actual width.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
using DragDrop = GongSolutions.Wpf.DragDrop.DragDrop;


namespace NormeRex.Desktop.Controls.LayoutEditor.Controls
{
    #region Class DragAndDropPlateView

    public class DragAndDropPlateView : ListView, IDisposable, IDropTarget
    {
        public DragAndDropPlateView()
        {
            SizeChanged += OnSizeChanged;
            SetDropHandler();
        }

        #region Properties

        /// <summary>
        /// Default 1.0 until the first SizeChanged writes the real width.
        /// </summary>
        public static readonly DependencyProperty RenderedWidthProperty = DependencyProperty.Register(
            "RenderedWidth", typeof (double), typeof (DragAndDropPlateView), new PropertyMetadata(1.0));

        public double RenderedWidth
        {
            get { return (double) GetValue(RenderedWidthProperty); }
            set { SetValue(RenderedWidthProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof (bool), typeof (DragAndDropPlateView),
            new PropertyMetadata(false, new PropertyChangedCallback(PropertyChangedCallback)));

        private static void PropertyChangedCallback(DependencyObject  d, DependencyPropertyChangedEventArgs e)
        {
            DragAndDropPlateView view = (DragAndDropPlateView) d;
            // Switching read-only off sets the drop handler again, with the drag-source and
            // drop-target flags.
            if ((bool) e.NewValue) view.DetachDropHandler();
            else view.SetDropHandler();
        }

        public bool IsReadOnly
        {
            get { return (bool) GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Sets the mouse anchor of the drag visual to its centre, as relative coordinates.
            DragDrop.SetDragMouseAnchorPoint(this, new Point(0.5, 0.5));
        }

        #endregion

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetValue(RenderedWidthProperty, e.NewSize.Width);
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Non-plate data returns early with the effects left unchanged.
            if (dropInfo.Data as PlateViewModel == null) return;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects = DragDropEffects.Move;
        }

        public void Drop(IDropInfo dropInfo)
        {
            ObservableCollection<PlateViewModel> collection = ItemsSource as ObservableCollection<PlateViewModel>;
            // Drops apply only to an ObservableCollection<PlateViewModel> source; anything else is
            // ignored.
            if (collection == null) return;
            int sourceIndex = dropInfo.DragInfo.SourceIndex;
            // InsertIndex counts positions before the item is removed, so moving forward subtracts
            // one: dragging index 1 to insert index 4 moves it to 3, while dragging 4 to insert
            // index 1 moves it to 1.
            int destinIndex = sourceIndex < dropInfo.InsertIndex ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            collection.Move(sourceIndex, destinIndex);
            // Renumbers all items so ContainerIndex matches the new order.
            for (var i = 0; i < collection.Count; i++) collection[i].ContainerIndex = i;
        }

        private void SetDropHandler()
        {
            DragDrop.SetDropHandler(this, this);
            DragDrop.SetIsDragSource(this, true);
            DragDrop.SetIsDropTarget(this, true);
        }

        /// <summary>
        /// The drop handler stays attached; clearing both flags stops drags from starting or
        /// landing.
        /// </summary>
        private void DetachDropHandler()
        {
            DragDrop.SetIsDragSource(this, false);
            DragDrop.SetIsDropTarget(this, false);
        }

        public void Dispose()
        {
            // Only the SizeChanged handler is removed; the drag-drop registration is left as is.
            SizeChanged -= OnSizeChanged;
        }
    }

    #endregion
}
