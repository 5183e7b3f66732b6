// Stand-in for gong-wpf-dragdrop's DragDrop (GongSolutions.Wpf.DragDrop, not served): the attached properties that
// make a control a drag source or drop target and name its drop handler; the stand-in keeps them but starts no drag.
namespace GongSolutions.Wpf.DragDrop
{
    using System.Windows;

    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static readonly DependencyProperty DragMouseAnchorPointProperty = DependencyProperty.RegisterAttached(
            "DragMouseAnchorPoint", typeof(Point), typeof(DragDrop), new PropertyMetadata(new Point(0, 1)));

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        public static Point GetDragMouseAnchorPoint(UIElement target) => (Point)target.GetValue(DragMouseAnchorPointProperty);

        public static void SetDragMouseAnchorPoint(UIElement target, Point value) => target.SetValue(DragMouseAnchorPointProperty, value);
    }
}
