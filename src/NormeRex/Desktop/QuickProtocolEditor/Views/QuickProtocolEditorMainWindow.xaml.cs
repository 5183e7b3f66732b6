using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NormeRex.Desktop.QuickProtocolEditor.ViewModels;

namespace NormeRex.Desktop.QuickProtocolEditor.Views
{
    /// <summary>
    /// The editor: standard curve concentrations and macros of the opened protocol; Save packs the protocol back
    /// over the file it came from.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                if (args.OldValue is MainViewModel old) old.PropertyChanged -= OnViewModelPropertyChanged;
                if (ViewModel != null) ViewModel.PropertyChanged += OnViewModelPropertyChanged;
                ShowConcentrations();
            };
        }

        private MainViewModel ViewModel => DataContext as MainViewModel;

        private void ShowConcentrations()
        {
            ConcentrationsBox.Text = string.Join(Environment.NewLine, ViewModel?.RightColumnData ?? Enumerable.Empty<string>());
        }

        /// <summary>
        /// Another transform picked brings its own concentrations into the box.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainViewModel.SelectedScfTransform)) ShowConcentrations();
        }

        private void OnConcentrationsLostFocus(object sender, RoutedEventArgs e)
        {
            if (ViewModel?.SelectedScfTransform == null) return;
            // One concentration a line, in the order of the left column's rows.
            ViewModel.RightColumnData = ConcentrationsBox.Text.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.QuickProtocolEditorDataHub.SaveProtocol();
            ViewModel.AuditTrailDelayEngine?.FlushChanges();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
