/*
 * Code-behind for the XML configuration section, with a bindable IsReadOnly flag and a Save
 * method. Save lets a caller commit pending XML edits: it validates them, asks the user whether to
 * apply them, and then reloads the XML from the data hub. It returns false only when validation
 * fails.
 */
using System.Windows;
using NormeRex.Desktop.MessageBox;
using NormeRex.Desktop.Controls;
using NormeRex.MatrixTransform.EditorControl.ViewModels;

namespace NormeRex.MatrixTransform.EditorControl.Views
{
	/// <summary>
	/// Interaction logic for XmlSection.xaml
	/// </summary>
	internal partial class XmlSection
	{
		public XmlSection()
		{
			InitializeComponent();
        }

		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(XmlSection), new PropertyMetadata(false));

        private XmlSectionViewModel ViewModel => (XmlSectionViewModel) DataContext;

        public bool IsReadOnly
		{
			get => (bool)GetValue(IsReadOnlyProperty);
			set => SetValue(IsReadOnlyProperty, value);
		}

        public bool Save()
        {
            // When there is nothing to apply, saving succeeds at once without validating or
            // prompting.
            if (!ViewModel.IsApplyEnabled)
            {
                return true;
            }

            // The text is passed to validation by reference, so whatever value validation leaves
            // in it is what gets applied.
            var validXml = ViewModel.ConfigXml;

            if (!ViewModel.ValidateConfigXml(ref validXml))
            {
                // Returning false tells the caller that the XML is invalid and nothing was applied
                // or reloaded.
                return false;
            }

			if (new MessageBoxManager().Show(
					"Do you want to apply these changes (if No is selected these changes will be lost)? ",
					"Matrix Transform Editor", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
			{
				ViewModel.ApplyChanges(validXml);
			}

			// This runs after either answer, so choosing No discards the edits by replacing them
			// with the hub's current configuration.
			ViewModel.UpdateConfigXmlFromDataHub();
			return true;
        }
    }
}
