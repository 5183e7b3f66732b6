/*
 * A list box item that raises a bubbling StartRemoving routed event whenever its IsDeleting
 * dependency property changes while the item is loaded, so handlers on the item or its ancestors
 * can react.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Common.Desktop.Saam.UserControls
{
    /// <summary>
    /// ListBoxItem which raises the StartRemoving event when the value of the property IsDeleting changes.
    /// </summary>
    public class PreRemovableListBoxItem : ListBoxItem
    {
        #region Dependency or routed operations

        /// <summary>
        /// Bubble routing lets a handler on the containing list or any other ancestor catch
        /// StartRemoving from every item.
        /// </summary>
        public static readonly RoutedEvent StartRemovingEvent = EventManager.RegisterRoutedEvent("StartRemoving", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PreRemovableListBoxItem));

        public event RoutedEventHandler StartRemoving
        {
            add { AddHandler(StartRemovingEvent, value); }

            remove { RemoveHandler(StartRemovingEvent, value); }
        }

        public static readonly DependencyProperty IsDeletingProperty = DependencyProperty.Register("IsDeleting", typeof(bool), typeof(PreRemovableListBoxItem), new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsDeletingChanged)));

        public bool IsDeleting
        {
            get { return (bool)GetValue(IsDeletingProperty); }
            set { SetValue(IsDeletingProperty, value); } 
        }

        /// <summary>
        /// WPF calls this only when the value really changes, so both false-to-true and
        /// true-to-false raise the event. An item that is not yet loaded, or any other type of d,
        /// raises nothing, so a value set before loading does not raise the event.
        /// </summary>
        private static void OnIsDeletingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PreRemovableListBoxItem item = d as PreRemovableListBoxItem;
            if ((item?.IsLoaded == true))
                item.RaiseEvent(new RoutedEventArgs(StartRemovingEvent));
        }

        #endregion


        public PreRemovableListBoxItem()
            : base()
        {
        }
    }
}
