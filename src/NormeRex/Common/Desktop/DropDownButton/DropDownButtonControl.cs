/*
 * Implements a drop-down button whose template supplies a ToggleButton, a Popup and a ListView,
 * found by name in OnApplyTemplate and hooked to private handlers. Clicking the toggle flips
 * IsOpen, and leaving the button or popup closes it unless the pointer has moved into the other
 * one. Picking a list item copies it into SelectedItem, runs Command when it can execute, raises
 * ItemSelected, then clears the list's own selection so the same item can be picked again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NormeRex.Common.Desktop.DropDownButton
{
    [TemplatePart(Name = "ToggleButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "ListView", Type = typeof(ListView))]
    public class DropDownButtonControl : ItemsControl
    {
        #region Private Properties
        //variables for some controls in template.
        private ToggleButton _toggleButton = null;
        /// <summary>
        /// Template parts stay null until OnApplyTemplate finds them; a template lacking a part
        /// leaves its field null.
        /// </summary>
        private Popup _popUp = null;
        private ListView _listView = null;

        #endregion

        #region Public Properties

        //define custom properties for DropDownButtonControl
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(DropDownButtonControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(DropDownButtonControl), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(DropDownButtonControl), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// The command is always queried and run with a null parameter, so it cannot learn which
        /// item was picked except through SelectedItem.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
          "Command", typeof(ICommand), typeof(DropDownButtonControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The selected Item
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        /// <summary>
        /// The Label of the button
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        /// <summary>
        /// the status of popup.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        /// <summary>
        /// Indicate the click is answerable
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Points the default style key at this type so the theme style supplying the named parts
        /// is used.
        /// </summary>
        static DropDownButtonControl()
        {
            //override the style from generic.xaml
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButtonControl), new FrameworkPropertyMetadata(typeof(DropDownButtonControl)));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Toggles rather than opens, so a second click on the button closes the popup.
        /// </summary>
        private void ToggleButtonOnClick(object sender, RoutedEventArgs e)
        {
            IsOpen = !IsOpen;
        }

        /// <summary>
        /// Crossing from the button into the popup keeps it open; leaving to anywhere else closes
        /// it.
        /// </summary>
        private void ToggleButtonOnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsOpen) return;
            if (!_popUp.IsMouseOver)
            {
                IsOpen = false;
            }
        }

        /// <summary>
        /// Mirrors the button handler: moving from the popup back to the button keeps it open.
        /// </summary>
        private void PopupOnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!_toggleButton.IsMouseOver)
            {
                IsOpen = false;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Notify via Event that Selected Item has been updated
            if (_listView.SelectedItem != null)
            {
                // update label
                SelectedItem = _listView.SelectedItem;

                // A null command, or one whose CanExecute is false, leaves the popup open and
                // skips execution, but ItemSelected is still raised.
                if (Command?.CanExecute(null) ?? false)
                {
                    IsOpen = false;
                    Command.Execute(null);
                }
                ItemSelected?.Invoke(this, new SelectedItemEventArgs(SelectedItem));
                // Clearing re-enters this handler with a null selection, which takes the else
                // branch and closes the popup and keeps SelectedItem.
                _listView.SelectedItem = null;
            }
            else
                IsOpen = false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// A new template may be applied to the same control, so handlers come off the old parts
        /// before the new ones are looked up, which avoids double-firing and keeps old parts from
        /// calling back in.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_toggleButton != null)
            {
                _toggleButton.Click -= ToggleButtonOnClick;
                _toggleButton.MouseLeave -= ToggleButtonOnMouseLeave;
            }
            _toggleButton = GetTemplateChild("ToggleButton") as ToggleButton;
            if (_toggleButton != null)
            {
                _toggleButton.Click += ToggleButtonOnClick;
                _toggleButton.MouseLeave += ToggleButtonOnMouseLeave;
            }
            if (_popUp != null)
            {
                _popUp.MouseLeave -= PopupOnMouseLeave;

                // Clearing the target drops the old popup's reference to the old toggle button.
                _popUp.PlacementTarget = null;
            }
            // Resolved after the toggle button so PlacementTarget receives the new button rather
            // than the old one.
            _popUp = GetTemplateChild("Popup") as Popup;
            if (_popUp != null)
            {
                // add the event to close the popup when you leave popup zone
                _popUp.MouseLeave += PopupOnMouseLeave;

                // this "if" is to correct result location for context menu
                _popUp.PlacementTarget = _toggleButton;
            }
            if (_listView != null)
            {
                _listView.SelectionChanged -= OnSelectionChanged;
            }
            _listView = GetTemplateChild("ListView") as ListView;
            if (_listView != null)
            {
                _listView.SelectionChanged += OnSelectionChanged;
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised after Command runs and before the list selection is cleared; its Item is the new
        /// SelectedItem.
        /// </summary>
        public event EventHandler<SelectedItemEventArgs> ItemSelected;

        #endregion
    }

    /// <summary>
    /// Carries the picked item; it is set once in the constructor and exposed read-only.
    /// </summary>
    public class SelectedItemEventArgs : EventArgs
    {
        private readonly object _Item = null;

        public SelectedItemEventArgs(object item)
        {
            _Item = item;
        }

        public object Item
        {
            get { return _Item; }
        }
    }
}
