using System;
using System.Windows;
using NormeRex.Desktop.Analysis.ViewModels;

namespace ImportWizard
{
    /// <summary>
    /// Edits the protocol's name and description (the overview section's editor); OK is taken only with a name.
    /// </summary>
    internal partial class EditOverviewWindow : Window
    {
        private readonly EditOverviewViewModel viewModel = new EditOverviewViewModel();

        public EditOverviewWindow()
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public string ProtocolName
        {
            get { return viewModel.Name; }
            set { viewModel.Name = value; }
        }

        /// <summary>
        /// The description's lines (the overview keeps one a line), edited as one text.
        /// </summary>
        public string[] ProtocolDescription
        {
            get { return (viewModel.Description ?? string.Empty).Split(new[] { Environment.NewLine }, StringSplitOptions.None); }
            set { viewModel.Description = value == null ? null : string.Join(Environment.NewLine, value); }
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (viewModel.HasValidationMessage)
            {
                return;
            }

            DialogResult = true;
        }
    }
}
