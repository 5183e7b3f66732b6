/*
 * Keeps numeric value text boxes in a parameter list in step with their view models. Preview
 * handlers block typing and deletions that would leave text unparsable as a decimal, and text
 * changes write parsed values to Data. A per-box PropertyChanged subscription rewrites the text
 * from Data. A weak table remembers each subscription so it can be removed when the box reloads or
 * changes data context.
 */
namespace NormeRex.Desktop.Analysis.Views
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using GalaSoft.MvvmLight.Threading;
	using ImportWizard;
	using NormeRex.Desktop.Analysis.ViewModels.ConfigSections;

	/// <summary>
	/// Interaction logic for ParamEntryListControl.xaml
	/// </summary>
	public partial class ParamEntryListControl : UserControl
	{
		/// <summary>
		/// Maps each text box to the view model and handler it subscribed, without keeping the text
		/// box alive.
		/// </summary>
		private readonly ConditionalWeakTable<TextBox, Tuple<ParamEntryViewModel, PropertyChangedEventHandler>> propertyChangedHandlers =
			new ConditionalWeakTable<TextBox, Tuple<ParamEntryViewModel, PropertyChangedEventHandler>>();

		public ParamEntryListControl()
		{
			this.InitializeComponent();
		}

		private void NumericTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			var textBox = (TextBox)sender;
			var newText = textBox.Text;
			var start = textBox.SelectionStart;
			var end = start + textBox.SelectionLength;

			// Builds the text as it would look after the input replaces the selection: for "12"
			// with "2" selected, typing "3" gives "13" and is allowed, while "a" gives "1a" and is
			// blocked.
			newText = newText.Substring(0, start) + e.Text + newText.Substring(end);
			e.Handled = !decimal.TryParse(
				newText,
				NumberStyles.Float,
				CultureInfo.CurrentCulture,
				out _);
		}

		private void NumericTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Delete && e.Key != Key.Back)
			{
				return;
			}

			var textBox = (TextBox)sender;
			var newText = textBox.Text;
			var start = textBox.SelectionStart;
			var length = textBox.SelectionLength;

			// With no selection, Backspace removes the character before the caret and Delete the
			// one after it; at either end of the text nothing is removed.
			if (length == 0)
			{
				switch (e.Key)
				{
					case Key.Back:
						if (start > 0)
						{
							newText = newText.Remove(start - 1, 1);
						}

						break;
					case Key.Delete:
						if (start < newText.Length)
						{
							newText = newText.Remove(start, 1);
						}

						break;
				}
			}
			else
			{
				// delete selection
				newText = newText.Remove(start, length);
			}

			// Empty text fails to parse, so deleting the last remaining character is blocked.
			e.Handled = !decimal.TryParse(
				newText,
				NumberStyles.Float,
				CultureInfo.CurrentCulture,
				out _);
		}

		private void OnValueTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox?.DataContext is not ParamViewModelBase viewModel)
			{
				return;
			}

			// Text that does not parse as a double is overwritten with the current Data.
			if (!double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var result))
			{
				this.UpdateTextBoxFromModel(textBox, viewModel.Data);
			}
			else
			{
				viewModel.Data = result;
			}
		}

		private void OnValueTextBoxLoaded(object sender, RoutedEventArgs e)
		{
			this.AttachPropertyChangedHandler((TextBox)sender);
		}

		private void OnValueTextBoxDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this.AttachPropertyChangedHandler((TextBox)sender);
		}

		private void AttachPropertyChangedHandler(TextBox textBox)
		{
			// Drops any earlier subscription for this box so the old view model stops updating it.
			if (textBox != null && this.propertyChangedHandlers.TryGetValue(textBox, out var previous))
			{
				previous.Item1.PropertyChanged -= previous.Item2;
				this.propertyChangedHandlers.Remove(textBox);
			}

			var viewModel = textBox?.DataContext as ParamEntryViewModel;
			if (viewModel == null)
			{
				return;
			}

			this.UpdateTextBoxFromModel(textBox, viewModel.Data);
			// Replaces any earlier subscription on every load and data context change, and reformats on any
			// property change, not only Data.
			PropertyChangedEventHandler handler = (_, _) =>
				this.UpdateTextBoxFromModel(textBox, viewModel.Data);
			this.propertyChangedHandlers.Add(textBox, Tuple.Create(viewModel, handler));
			viewModel.PropertyChanged += handler;
		}

		private void UpdateTextBoxFromModel(TextBox textBox, double value)
		{
			// Runs immediately on the UI thread, or is queued to it from other threads.
			DispatcherHelper.CheckBeginInvokeOnUI(() =>
			{
				// Detaching TextChanged keeps the formatted text from being parsed and written
				// back to Data.
				textBox.TextChanged -= this.OnValueTextBoxTextChanged;
				textBox.Text = value.ToString("g", CultureInfo.CurrentCulture);
				textBox.TextChanged += this.OnValueTextBoxTextChanged;
			});
		}
	}
}
