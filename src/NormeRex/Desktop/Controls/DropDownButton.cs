/*
 * Builds a button that opens a list of items and reports the one the user picks. OnApplyTemplate
 * wires three template parts in order: the toggle button first, then the popup, which needs that
 * button as its placement target, then the list view. Clicks on the button flip IsOpen, and the
 * pointer leaving both the button and the popup clears it. A pick in the list updates
 * SelectedItem, may run Command, raises ItemSelected and then clears the list's selection.
 * PopupWidth is cached in CustomPopupWidth, so it can be applied whenever the popup part becomes
 * available.
 */
namespace NormeRex.Desktop.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    [TemplatePart(Name = "ToggleButton", Type = typeof(ToggleButton)),
        TemplatePart(Name = "ListView", Type = typeof(ListView)),
        TemplatePart(Name = "Popup", Type = typeof(Popup))]
    public class DropDownButton : ItemsControl
    {
        /// <summary>
        /// These are template parts; each is null until OnApplyTemplate finds it, and each is
        /// replaced whenever the template is reapplied.
        /// </summary>
        private ToggleButton toggleButton;
        private Popup popup;
        private ListView listView;
        public static readonly DependencyProperty SelectedItemProperty;
        public static readonly DependencyProperty LabelProperty;
        public static readonly DependencyProperty IsOpenProperty;
        public static readonly DependencyProperty CommandProperty;

        static DropDownButton()
        {

            // Two-way by default, so a binding on SelectedItem receives picks from the list
            // without declaring Mode=TwoWay.
            DropDownButton.SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DropDownButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            DropDownButton.LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(DropDownButton), new FrameworkPropertyMetadata(string.Empty));

            DropDownButton.IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(DropDownButton), new FrameworkPropertyMetadata(false));

            DropDownButton.CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(DropDownButton), new FrameworkPropertyMetadata(propertyChangedCallback: null));

            // PopupWidth changes run through PopupWidthChangedCallback, which caches the value and
            // applies it to the popup if one exists yet.
            DropDownButton.PopupWidthProperty =
                DependencyProperty.Register("PopupWidth", typeof(double), typeof(DropDownButton),
                                            new PropertyMetadata(0d, PopupWidthChangedCallback));

            DropDownButton.PlacementProperty =
                DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(DropDownButton),
                                            new PropertyMetadata(PlacementMode.Bottom));

            // Points the default style lookup at DropDownButton, so the control takes its
            // template, and with it the three parts, from the style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton),
                                                     new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public DropDownButton()
        {
        }

        /// <summary>
        /// This copy of PopupWidth is read by HandlePopupWidthChange, which runs both from the
        /// change callback and after the popup part is found.
        /// </summary>
        private double CustomPopupWidth { get; set; }

        public object SelectedItem
        {
            get => this.GetValue(DropDownButton.SelectedItemProperty);
            set => this.SetValue(DropDownButton.SelectedItemProperty, value);
        }

        public string Label
        {
            get => (string)this.GetValue(DropDownButton.LabelProperty);
            set => this.SetValue(DropDownButton.LabelProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)this.GetValue(DropDownButton.IsOpenProperty);
            set => this.SetValue(DropDownButton.IsOpenProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)this.GetValue(DropDownButton.CommandProperty);
            set => this.SetValue(DropDownButton.CommandProperty, value);
        }

        public static readonly DependencyProperty PopupWidthProperty;

        private static void PopupWidthChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDown = (DropDownButton)d;
            dropDown.CustomPopupWidth = (double)e.NewValue;
            dropDown.HandlePopupWidthChange();
        }

        public double PopupWidth
        {
            get => (double)GetValue(PopupWidthProperty);
            set => SetValue(PopupWidthProperty, value);
        }

        public static readonly DependencyProperty PlacementProperty;

        public PlacementMode Placement
        {
            get => (PlacementMode)GetValue(PlacementProperty);
            set => SetValue(PlacementProperty, value);
        }

        private EventHandler<SelectedItemEventArgs> itemSelected;

        public event EventHandler<SelectedItemEventArgs> ItemSelected
        {
            // Delegates are immutable, so adding builds a new combined delegate. CompareExchange
            // installs it only if the field still holds the delegate it was built from; if another
            // thread changed the field meanwhile, the loop retries from that newer value without a
            // lock.
            add
            {
                EventHandler<SelectedItemEventArgs> eventHandler, afterMulticast, previousValue;
                eventHandler = this.itemSelected;
                do
                {
                    previousValue = eventHandler;
                    afterMulticast = (EventHandler<SelectedItemEventArgs>)Delegate.Combine(previousValue, value);
                    eventHandler = Interlocked.CompareExchange(ref this.itemSelected, afterMulticast, previousValue);
                } while (eventHandler != previousValue);
            }
            remove
            {
                // This is the same retry loop as add, using Delegate.Remove; removing a handler
                // that was never added yields the same delegate, and the exchange succeeds at
                // once.
                EventHandler<SelectedItemEventArgs> eventHandler, beforeRemove, previousValue;
                eventHandler = this.itemSelected;
                do
                {
                    previousValue = eventHandler;
                    beforeRemove = (EventHandler<SelectedItemEventArgs>)Delegate.Remove(previousValue, value);
                    eventHandler = Interlocked.CompareExchange(ref this.itemSelected, beforeRemove, previousValue);
                } while (eventHandler != previousValue);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetupToggleButton();
            SetupPopup();
            SetupListView();

            // WPF calls this only when the popup's Placement is Custom, tries the entries in order
            // and moves to the next when one would go off screen. For a popup 200 high, the
            // candidates are offsets (0, 200) and (0, -200) from the target's top-left corner,
            // both along the vertical axis.
            CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
            {
                CustomPopupPlacement[] ttplaces = new CustomPopupPlacement[2];
                ttplaces[0] = new CustomPopupPlacement(new Point(0d, popupSize.Height),
                                                       PopupPrimaryAxis.Vertical);
                ttplaces[1] = new CustomPopupPlacement(new Point(0d, (-popupSize.Height)),
                                                       PopupPrimaryAxis.Vertical);
                return ttplaces;
            }

            void SetupToggleButton()
            {
                // Handlers come off the old part first, so a reapplied template leaves no handlers
                // on discarded elements and none attached twice.
                if(this.toggleButton!=null)
                {
                    this.toggleButton.Click -= ToggleButtonOnClick;
                    this.toggleButton.MouseLeave -= ToggleButtonOnMouseLeave;
                }
                this.toggleButton = GetTemplateChild("ToggleButton") as ToggleButton;

                if(this.toggleButton!=null)
                {
                    this.toggleButton.Click += ToggleButtonOnClick;
                    this.toggleButton.MouseLeave += ToggleButtonOnMouseLeave;
                }
            }
            void SetupPopup()
            {
                if(popup!=null)
                {
                    popup.MouseLeave -= PopupOnMouseLeave;
                    popup.PlacementTarget = null;
                }
                this.popup = GetTemplateChild("Popup") as Popup;
                if(popup!=null)
                {
                    popup.MouseLeave += PopupOnMouseLeave;
                    // This needs toggleButton from SetupToggleButton, which is why that setup runs
                    // first.
                    popup.PlacementTarget = toggleButton;
                    popup.CustomPopupPlacementCallback = CustomPopupPlacementCallback;
                }
                // A PopupWidth set before the template was applied had no popup to reach, so it is
                // applied now.
                HandlePopupWidthChange();
            }
            void SetupListView()
            {
                if(listView!=null)
                {
                    listView.SelectionChanged -= OnSelectionChanged;
                }
                this.listView = GetTemplateChild("ListView") as ListView;
                if(listView!=null)
                {
                    listView.SelectionChanged += OnSelectionChanged;
                }
            }
        }

        private void HandlePopupWidthChange()
        {
            // Widths below 1 are skipped, including the default 0, which leaves the popup at its
            // current width; for example, 150 sets Width to 150, while 0.5 changes nothing.
            if (CustomPopupWidth < 1) return;
            this.popup?.SetValue(FrameworkElement.WidthProperty, this.CustomPopupWidth);
        }

        private void ToggleButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Only this control's IsOpen property flips here; the Popup part is not opened
            // directly.
            IsOpen = !IsOpen;
        }

        private void ToggleButtonOnMouseLeave(object sender, MouseEventArgs e)
        {
            // Moving from the button into the popup keeps it open: it closes only while open and
            // only if the pointer is not over the popup.
            if (!IsOpen) return;
            if (!popup.IsMouseOver)
            {
                IsOpen = false;
            }
        }

        private void PopupOnMouseLeave(object sender, MouseEventArgs e)
        {
            // This mirrors the button handler: moving from the popup back onto the button keeps it
            // open.
            if (!toggleButton.IsMouseOver)
            {
                IsOpen = false;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listView.SelectedItem != null)
            {
                SelectedItem = listView.SelectedItem;
                // CanExecute and Execute both get null as their parameter; the command can read
                // the pick from SelectedItem, which is already set. The popup is closed before the
                // command runs.
                if (this.Command?.CanExecute(null) ?? false)
                {
                    IsOpen = false;
                    this.Command.Execute(null);
                }

                // Raised whether or not a command ran, carrying SelectedItem as stored above.
                itemSelected?.Invoke(this, new SelectedItemEventArgs(SelectedItem));
                // Clearing the selection lets the same item be chosen again; it re-enters this
                // handler with null and takes the else branch, which closes the popup and keeps
                // SelectedItem.
                this.listView.SelectedItem = null;
            }
            else
            {
                IsOpen = false;
            }
        }
    }
}
