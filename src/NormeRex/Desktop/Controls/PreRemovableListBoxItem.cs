/*
 * Turns each change of the IsDeleting dependency property into a bubbling StartRemoving routed
 * event, so handlers on the item or its ancestors can react when the flag is set. Changes made
 * while the item is not loaded raise nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    ///     在 XAML 文件中使用:
    ///     <MyNamespace:PreRemovableListBoxItem />
    /// </summary>
    public class PreRemovableListBoxItem : ListBoxItem
    {
        /// <summary>
        ///     挂起即将被操作的路由事件
        /// </summary>
        public static readonly RoutedEvent StartRemovingEvent = EventManager.RegisterRoutedEvent(
            "StartRemoving",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(PreRemovableListBoxItem));

        /// <summary>
        ///     表示该项是否正在被删除
        /// </summary>
        public static readonly DependencyProperty IsDeletingProperty = DependencyProperty.Register(
            "IsDeleting",
            typeof(bool),
            typeof(PreRemovableListBoxItem),
            new UIPropertyMetadata(false, OnIsDeletingChanged));

        /// <summary>
        ///     挂起即将被操作的路由事件
        /// </summary>
        public event RoutedEventHandler StartRemoving
        {
            add { AddHandler(StartRemovingEvent, value); }
            remove { RemoveHandler(StartRemovingEvent, value); }
        }

        /// <summary>
        ///     表示该项是否正在被删除
        /// </summary>
        public bool IsDeleting
        {
            get { return (bool)GetValue(IsDeletingProperty); }
            set { SetValue(IsDeletingProperty, value); }
        }

        /// <summary>
        /// Runs on every value change, both false to true and true to false; the event arguments
        /// carry no value, so handlers must read IsDeleting themselves to tell the two apart.
        /// </summary>
        private static void OnIsDeletingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A value applied before the item is loaded, such as from a binding or style during
            // creation, is dropped here and never raises the event later.
            if (!(d is PreRemovableListBoxItem item) || !item.IsLoaded) return;
            item.RaiseEvent(new RoutedEventArgs(StartRemovingEvent));
        }
    }
}
