// Stand-in for Syncfusion's DockingManager (Syncfusion.Tools.Wpf, not served): a plain WPF items control holding the
// docked elements, with the attached docking settings our XAML and code set and read; it renders nothing of its own.
namespace Syncfusion.Windows.Tools.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>Raised with the element the docking manager has hidden.</summary>
    public delegate void ElementHiddenEventHandler(object sender);

    /// <summary>How a docked element is shown.</summary>
    public enum DockState
    {
        Dock,
        Float,
        Hidden,
        Document,
    }

    /// <summary>The side of the manager an element is docked to.</summary>
    public enum DockSide
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    /// <summary>Lays out its children as docked panels and documents.</summary>
    public class DockingManager : ItemsControl
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached(
            "State", typeof(DockState), typeof(DockingManager), new PropertyMetadata(DockState.Dock));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.RegisterAttached(
            "Header", typeof(object), typeof(DockingManager), new PropertyMetadata(null));

        public static readonly DependencyProperty SideInDockedModeProperty = DependencyProperty.RegisterAttached(
            "SideInDockedMode", typeof(DockSide), typeof(DockingManager), new PropertyMetadata(DockSide.Left));

        public static readonly DependencyProperty DesiredHeightInDockedModeProperty = DependencyProperty.RegisterAttached(
            "DesiredHeightInDockedMode", typeof(double), typeof(DockingManager), new PropertyMetadata(double.NaN));

        /// <summary>Whether the document-state children are shown in a document area.</summary>
        public bool UseDocumentContainer { get; set; }

        /// <summary>Raised when an element is hidden (closed).</summary>
        public event ElementHiddenEventHandler ElementHidden;

        public static DockState GetState(DependencyObject element) => (DockState)element.GetValue(StateProperty);

        public static void SetState(DependencyObject element, DockState value) => element.SetValue(StateProperty, value);

        public static object GetHeader(DependencyObject element) => element.GetValue(HeaderProperty);

        public static void SetHeader(DependencyObject element, object value) => element.SetValue(HeaderProperty, value);

        public static DockSide GetSideInDockedMode(DependencyObject element) => (DockSide)element.GetValue(SideInDockedModeProperty);

        public static void SetSideInDockedMode(DependencyObject element, DockSide value) => element.SetValue(SideInDockedModeProperty, value);

        public static double GetDesiredHeightInDockedMode(DependencyObject element) => (double)element.GetValue(DesiredHeightInDockedModeProperty);

        public static void SetDesiredHeightInDockedMode(DependencyObject element, double value) => element.SetValue(DesiredHeightInDockedModeProperty, value);

        /// <summary>Shows the element again in the given state.</summary>
        public void ExecuteRestore(FrameworkElement element, DockState state)
        {
            SetState(element, state);
            element.Visibility = Visibility.Visible;
        }

        /// <summary>Hides the element and tells the handlers of <see cref="ElementHidden"/>.</summary>
        public void ExecuteClose(FrameworkElement element)
        {
            SetState(element, DockState.Hidden);
            element.Visibility = Visibility.Collapsed;
            ElementHidden?.Invoke(element);
        }
    }
}
