/*
 * A WPF items control drawn as a main button plus a toggle that opens a popup list. Picking from
 * the list stores the choice in SelectedItem, raises ItemSelected and closes the list, and
 * clicking the main button raises Clicked with the current SelectedItem. OnApplyTemplate finds the
 * four named template parts and wires their events, unhooking the parts of any earlier template
 * first. IsOpen is the shared open state: the toggle flips it, and it is cleared when the pointer
 * leaves one part without being over either of the other two.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Controls;

namespace NormeRex.Common.Desktop.SplitDropDownButton
{

    [TemplatePart(Name = "SplitToggleButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "SplitListView", Type = typeof(ListView))]
    [TemplatePart(Name = "MainButton", Type = typeof(Button))]
    [TemplatePart(Name = "SplitPopup", Type = typeof(Popup))]
    public class SplitDropDownButton : ItemsControl
    {
        private ToggleButton _button;
        private Popup _popup;
        private ListView _listView;
        private Button _mainButton;

        /// <summary>
        /// Binds two-way by default, so a choice made in the list flows back to a bound source
        /// without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object),
                 typeof(SplitDropDownButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(object),
                typeof(SplitDropDownButton), new FrameworkPropertyMetadata((object)null));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool),
                typeof(SplitDropDownButton), new FrameworkPropertyMetadata(false));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public object Label
        {
            get { return GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Points WPF at the default style keyed by this type; without it the inherited
        /// ItemsControl style would apply and the named parts would not exist.
        /// </summary>
        static SplitDropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitDropDownButton),
                new FrameworkPropertyMetadata(typeof(SplitDropDownButton)));
        }

        public event EventHandler<SelectedItemEventArgs> ItemSelected;
        public event EventHandler<SelectedItemEventArgs> Clicked;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed from the previous parts before they are replaced, so a
            // reapplied template does not leave old elements wired to this control.
            if (_mainButton != null)
            {
                _mainButton.Click -= MainButtonOnClick;
                _mainButton.MouseLeave -= MainButtonOnMouseLeave;
            }

            // The as cast gives null when the part is missing or has another type; the part is
            // then simply left unwired.
            _mainButton = GetTemplateChild("MainButton") as Button;

            if (_mainButton != null)
            {
                _mainButton.Click += MainButtonOnClick;
                _mainButton.MouseLeave += MainButtonOnMouseLeave;
            }

            if (_button != null)
            {
                _button.Click -= ToggleButtonOnClick;
                _button.MouseLeave -= ToggleButtonOnMouseLeave;
            }

            _button = GetTemplateChild("SplitToggleButton") as ToggleButton;

            if (_button != null)
            {
                _button.Click += ToggleButtonOnClick;
                _button.MouseLeave += ToggleButtonOnMouseLeave;
            }

            if (_popup != null)
            {
                _popup.MouseLeave -= PopupOnMouseLeave;
                _popup.PlacementTarget = null;
            }

            _popup = GetTemplateChild("SplitPopup") as Popup;

            if (_popup != null)
            {
                _popup.MouseLeave += PopupOnMouseLeave;
                // The popup is placed against the main button, or against nothing if MainButton
                // was not found.
                _popup.PlacementTarget = _mainButton;
            }

            if (_listView != null)
            {
                _listView.SelectionChanged -= OnSelectionChanged;
            }

            _listView = GetTemplateChild("SplitListView") as ListView;

            if (_listView != null)
            {
                _listView.SelectionChanged += OnSelectionChanged;
            }
        }

        /// <summary>
        /// Moving from the main button onto the popup or the toggle keeps the list open. The popup
        /// and toggle are read without null checks, so those parts must exist.
        /// </summary>
        private void MainButtonOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            if (!_popup.IsMouseOver)
            {
                if (!_button.IsMouseOver)
                {
                    IsOpen = false;
                }
            }
        }

        private void MainButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            Clicked?.Invoke(this, new SelectedItemEventArgs(SelectedItem));
        }

        private void ToggleButtonOnClick(object sender, RoutedEventArgs e)
        {
            IsOpen = !IsOpen;
        }

        /// <summary>
        /// Returns at once when already closed, so leaving the toggle only matters while the list
        /// is shown.
        /// </summary>
        private void ToggleButtonOnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsOpen)
                return;

            if (!_popup.IsMouseOver)
            {
                if (!_mainButton.IsMouseOver)
                {
                    IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Closes the list when the pointer leaves the popup for somewhere other than the two
        /// buttons.
        /// </summary>
        private void PopupOnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!_button.IsMouseOver)
            {
                if (!_mainButton.IsMouseOver)
                {
                    IsOpen = false;
                }
            }
        }

        /// <summary>
        /// SelectedItem follows the list even when its selection is cleared, which sets it to null
        /// without raising ItemSelected; the list closes in both cases.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedItem = _listView.SelectedItem;

            if (_listView.SelectedItem != null)
            {
                ItemSelected?.Invoke(this, new SelectedItemEventArgs(SelectedItem));
            }

            IsOpen = false;
        }
    }
}
