/*
 * Provides an observation step editor with an observation tab and an XML tab, wired to an
 * ObservationStepViewModel taken from the DataContext. Leaving a tab by mouse click or Ctrl+Tab
 * first runs the view model's validate-and-apply for the tab being left, and the switch is
 * cancelled when that returns false. Once loaded, the control supplies the view model with the XML
 * editor's error text and disables the window content while an action is in progress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using NormeRex.Common.Converters;
using NormeRex.Desktop.QualityControl.ViewModels;

namespace NormeRex.Desktop.QualityControl.Views
{
	/// <summary>
	/// Interaction logic for ObservationStepControl.xaml
	/// </summary>
	public partial class ObservationStepControl : UserControl
	{
		private ObservationStepViewModel ViewModel => DataContext as ObservationStepViewModel;

        public ObservationStepControl()
		{
			InitializeComponent();
		}

		private void AddObservationButton_OnClick(object sender, RoutedEventArgs e)
		{
			ObservationScrollViewer.ScrollToBottom();
		}

		private void NameTextBox_OnLoaded(object sender, RoutedEventArgs e)
		{
			var textbox = sender as TextBox;
			if (textbox != null)
			{
				textbox.Focus();
				textbox.SelectAll();
			}
		}

		private void ObservationStepControl_OnLoaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire again when the control re-enters the visual tree, so each handler is
			// removed before being added, keeping a single subscription.
			ViewModel.ValidateXmlSource -= GetXmlValidationMessage;
			ViewModel.ValidateXmlSource += GetXmlValidationMessage;
			XmlTab.PreviewMouseLeftButtonDown -= XmlTab_OnPreviewMouseLeftButtonDown;
			XmlTab.PreviewMouseLeftButtonDown += XmlTab_OnPreviewMouseLeftButtonDown;
			ObservationTab.PreviewMouseLeftButtonDown -= ObservationTab_OnPreviewMouseLeftButtonDown;
			ObservationTab.PreviewMouseLeftButtonDown += ObservationTab_OnPreviewMouseLeftButtonDown;
			var window = Window.GetWindow(this);
            var rootContainer = (window?.Content) as FrameworkElement;
			// Window content IsEnabled is the inverse of IsActionInProgress; FallbackValue true
			// leaves the content enabled when the binding cannot get a value.
			var binding = new Binding("IsActionInProgress")
			{
				Source = ViewModel,
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				FallbackValue = true,
				Converter = new BooleanOppositeConverter()
			};
			if (rootContainer != null) BindingOperations.SetBinding(rootContainer, IsEnabledProperty, binding);
		}

		private string GetXmlValidationMessage()
		{
			// Null means there is no error to report: either the editor is not loaded yet or its
			// XML is valid.
			if (!XmlEditor.IsLoaded)
			    return null;
		    
            if (XmlEditor.IsXmlValid)
                return null;
		    
            return XmlEditor.ValidationMessage;
		}

		private void XmlEditorControl_OnTextChanged(object sender, RoutedEventArgs e)
		{
			var vm = ViewModel;
            if (vm == null)
                return;
            vm.ValidateAndApplyXmlSource(true);
		}

		/// <summary>
		/// The two negations cancel out, so this returns the current tab's validate-and-apply
		/// result, or true when the current item is neither tab.
		/// </summary>
		private bool MoveTab()
		{
			object active = ObservationTabControl.Items.CurrentItem;
			bool valid = false;
			if (active == ObservationTab)
            {
                valid = !ViewModel.ValidateAndApplyObservations(false);
            }
			else if (active == XmlTab)
			{
                valid = !ViewModel.ValidateAndApplyXmlSource(false);
            }
            return !valid;
		}

		private void XmlTab_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ObservationTabControl.Items.CurrentItem == XmlTab)
                return;
            // Marking the click handled when observation validation fails keeps the XML tab from
            // being selected.
            e.Handled = !ViewModel.ValidateAndApplyObservations(false);
		}

		private void ObservationTab_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ObservationTabControl.Items.CurrentItem == ObservationTab)
                return;
            e.Handled = !ViewModel.ValidateAndApplyXmlSource(false);
		}

		private void ObservationTabControl_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (!e.IsDown)
                return;
            // Only Ctrl+Tab, with either Control key, is checked; all other keys pass through.
            if (e.Key != Key.Tab || (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl)))
                return;
            if (!MoveTab())
                e.Handled = true;
		}
	}
}
