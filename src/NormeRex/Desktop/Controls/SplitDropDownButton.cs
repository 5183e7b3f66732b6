using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NormeRex.Desktop.Controls
{
	/// <summary>
	/// Custom Split Button control
	/// </summary>
	[TemplatePart(Name = "SplitPopup", Type = typeof(Popup))]
	[TemplatePart(Name = "MainButton", Type = typeof(Button))]
	[TemplatePart(Name = "SplitListView", Type = typeof(ListView))]
	[TemplatePart(Name = "SplitToggleButton", Type = typeof(ToggleButton))]
	public class SplitDropDownButton : ItemsControl
	{
		/// <summary>
		/// Event handler fired when an item has been selected
		/// </summary>
		public event EventHandler<SelectedItemEventArgs> ItemSelected;
		/// <summary>
		/// Event handler fired when main button has been clicked
		/// </summary>
		public event EventHandler<SelectedItemEventArgs> Clicked;
		/// <summary>
		/// DIP button, internal use
		/// </summary>
		private ToggleButton _toggleButton;
		/// <summary>
		/// DIP popup - internal use
		/// </summary>
		private Popup _popup;
		/// <summary>
		/// DIP list view - internal use
		/// </summary>
		private ListView _splitListView;
		/// <summary>
		/// DIP main button - internal use
		/// </summary>
		private Button _mainButton;

		/// <summary>
		/// Selected Item DependencyProperty
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register("SelectedItem", typeof(object), typeof(SplitDropDownButton),
										new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Selected item getter/setter
		/// </summary>
		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Label DependencyProperty
		/// </summary>
		public static readonly DependencyProperty LabelProperty =
			DependencyProperty.Register("Label", typeof(object), typeof(SplitDropDownButton),
										new FrameworkPropertyMetadata(""));

		/// <summary>
		/// Label getter/setter
		/// </summary>
		public object Label
		{
			get { return GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		/// <summary>
		/// IsOpen property, used for properly handling popup opening/closing when dealing with mouse events
		/// within this control
		/// </summary>
		public static readonly DependencyProperty IsOpenProperty =
			DependencyProperty.Register("IsOpen", typeof (bool), typeof (SplitDropDownButton),
			                            new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Determines if the popup is open
		/// </summary>
		public bool IsOpen
		{
			get { return (bool) GetValue(IsOpenProperty); }
			set { SetValue(IsOpenProperty, value); }
		}

		/// <summary>
		/// Points the default style lookup at this type so the theme template supplying the named
		/// parts is applied.
		/// </summary>
		static SplitDropDownButton()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitDropDownButton),
				new FrameworkPropertyMetadata(typeof(SplitDropDownButton)));
		}

		/// <summary>
		/// Define a specific template, also perform some event handling
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Each part is unhooked before being looked up again, so a reapplied template never
			// leaves handlers on old parts or attaches them twice.
			base.OnApplyTemplate();

			if (_mainButton != null)
			{
				_mainButton.Click -= MainButtonOnClick;
				_mainButton.MouseLeave -= MainButtonOnMouseLeave;
			}

			_mainButton = GetTemplateChild("MainButton") as Button;
			if (_mainButton != null)
			{
				_mainButton.Click += MainButtonOnClick;
				_mainButton.MouseLeave += MainButtonOnMouseLeave;
			}

			if (_toggleButton != null)
			{
				_toggleButton.Click -= ToggleButtonOnClick;
				_toggleButton.MouseLeave -= ToggleButtonOnMouseLeave;
			}

			_toggleButton = GetTemplateChild("SplitToggleButton") as ToggleButton;
			if (_toggleButton != null)
			{
				_toggleButton.Click += ToggleButtonOnClick;
				_toggleButton.MouseLeave += ToggleButtonOnMouseLeave;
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
                // Anchors the popup to the main button; if MainButton is missing from the template
                // this is null.
                _popup.PlacementTarget = _mainButton;
			}

			if (_splitListView != null)
			{
				_splitListView.SelectionChanged -= OnSelectionChanged;
			}

			_splitListView = GetTemplateChild("SplitListView") as ListView;
			if (_splitListView != null)
			{
				_splitListView.SelectionChanged += OnSelectionChanged;
			}
		}

		/// <summary>
		/// Close the popup when the mouse point leaves the main button and is not over the popup or toggle
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="mouseEventArgs"></param>
		private void MainButtonOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            // The mouse-leave handlers assume all of popup, toggle and main button exist in the
            // template; a missing part throws here.
            if (!_popup.IsMouseOver && !_toggleButton.IsMouseOver)
            {
                IsOpen = false;
            }
        }

		/// <summary>
		/// When the main button is clicked, fire the Clicked event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="routedEventArgs"></param>
		private void MainButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
		{
			// Passes the last selected item, which is null until something is chosen from the
			// list.
			if (Clicked == null) return;
			Clicked(this, new SelectedItemEventArgs(SelectedItem));
		}
		
		/// <summary>
		/// Invert the IsOpen flag when clicking the drop down toggle button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ToggleButtonOnClick(object sender, RoutedEventArgs e)
		{
			IsOpen = !IsOpen;
		}

		/// <summary>
		/// Close the popup when the mouse point leaves the toggle, popup and main button
		/// MouseLeave event handlers are fired before IsOpenChanged therefore we need
		/// act on the popup right away here
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ToggleButtonOnMouseLeave(object sender, MouseEventArgs e)
		{
			// Leaving the toggle while closed must not change state, or a later click would flip
			// IsOpen the wrong way.
			if (!IsOpen) return;

			// Stays open while the pointer moves onto the popup or main button, so crossing
			// between parts does not close it.
			if (!_popup.IsMouseOver && !_mainButton.IsMouseOver)
			{
				IsOpen = false;
			}
		}

		/// <summary>
		/// Close the popup when the mouse point leaves the toggle, popup and main button
		/// MouseLeave event handlers are fired before IsOpenChanged therefore we need
		/// act on the popup right away here
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PopupOnMouseLeave(object sender, MouseEventArgs e)
		{
			// Closes only when the pointer is over neither button, so returning to the toggle
			// keeps the list open.
			if (!_toggleButton.IsMouseOver && !_mainButton.IsMouseOver)
			{
				IsOpen = false;
			}
		}

		/// <summary>
		/// Handle the changing of selected item events
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Copied before raising the event so handlers reading SelectedItem already see the new
			// value; a cleared selection writes null here.
			SelectedItem = _splitListView.SelectedItem;

			var handler = ItemSelected;
			// No event when the selection was cleared, though the popup still closes below.
			if (handler != null && _splitListView.SelectedItem != null)
			{
				handler(this, new SelectedItemEventArgs(SelectedItem));
			}

			IsOpen = false;
		}
	}
}
