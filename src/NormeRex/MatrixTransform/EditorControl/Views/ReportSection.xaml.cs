using System;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Views
{
    /// <summary>
    /// Interaction logic for ReportSection.xaml
    /// </summary>
    internal partial class ReportSection
    {
        public ReportSection()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ReportSection), new PropertyMetadata(false));

        private ViewModels.ReportSectionViewModel ViewModel => DataContext as ViewModels.ReportSectionViewModel;

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Subscribes only when the new DataContext is a ReportSectionViewModel. Handlers are added on
        /// every change and never removed, so an old view model keeps this view alive.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.WarningMessageVisibilityChanged += OnWarningMessageVisibilityChanged;
            }
            // Renders the current state at once instead of waiting for the first event.
            OnWarningMessageVisibilityChanged(sender, EventArgs.Empty);
        }

        private void OnWarningMessageVisibilityChanged(object sender, EventArgs e)
        {
            // Clearing first keeps repeated notifications from appending duplicate text.
            WarningMessageTextBlock.Inlines.Clear();

            if (ViewModel == null || !ViewModel.ShowWarningMessage)
            {
                return;
            }

            WarningMessageTextBlock.Inlines.AddRange(ViewModel.WarningMessage);
        }
    }
}
