// Stand-in for gong-wpf-dragdrop's drop contracts (GongSolutions.Wpf.DragDrop, not served): a drop handler is told
// of a drag over it and of the drop, with what is dragged and where it would be inserted.
namespace GongSolutions.Wpf.DragDrop
{
    using System;
    using System.Windows;

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public interface IDragInfo
    {
        /// <summary>The index of the dragged item in its source list.</summary>
        int SourceIndex { get; }
    }

    public interface IDropInfo
    {
        /// <summary>The dragged data (the dragged item).</summary>
        object Data { get; }

        IDragInfo DragInfo { get; }

        /// <summary>The index in the target list before which the data would be inserted.</summary>
        int InsertIndex { get; }

        /// <summary>The type of adorner shown over the drop target (one of <see cref="DropTargetAdorners"/>).</summary>
        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }
    }

    /// <summary>The adorners a drop handler can ask for; the stand-in draws none of them.</summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight { get; } = typeof(DropTargetHighlightAdorner);

        public static Type Insert { get; } = typeof(DropTargetInsertionAdorner);
    }

    public class DropTargetHighlightAdorner
    {
    }

    public class DropTargetInsertionAdorner
    {
    }
}
