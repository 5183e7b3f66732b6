/*
 * Shows a local result either as an overview panel or, when the view model reports a report
 * preview, as a tab control whose tab at index 1 shows the report PDF. Nothing is loaded until the
 * tab control's Loaded event; from then on each data context change closes the open document,
 * forgets the last path and re-evaluates visibility and loading. A PDF loads only while index 1 is
 * selected, the path differs from the last one tried and the file exists. Path change notices from
 * the view model trigger the same check.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using App.PackageSignatures;
using NormeRex.Desktop.Explorer.ViewModels;

namespace NormeRex.Desktop.Explorer.Views
{
    /// <summary>
    ///     Interaction logic for LocalResultsPreviewControl.xaml
    /// </summary>
    public partial class LocalResultsPreviewControl : IDisposable
    {
        /// <summary>
        /// Last path attempted. It is set before the existence check, so a missing file is not
        /// retried until the path changes or the data context is reset.
        /// </summary>
        private string _previousFilePath;
        private bool _disposed;
        private readonly PdfViewerLock _viewerManager;
        /// <summary>
        /// Stays false until PreviewTabControl_OnLoaded runs; before then, data context changes
        /// only move the property change subscription.
        /// </summary>
        private bool _previewTabControlLoaded;

        public LocalResultsPreviewControl()
        {
            InitializeComponent();
            _viewerManager = new PdfViewerLock(pdfViewer);
        }

        private LocalResultsPreviewViewModel ViewModel
        {
            get { return this.DataContext as LocalResultsPreviewViewModel; }
        }

        private void TabControlExt_OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only index 1, the report tab, triggers loading; switching to another tab leaves any
            // loaded document open.
            if (((int) e.NewValue) == 1)
            {
                HandleReportTabSelection();
            }
        }

        private void HandleReportTabSelection()
        {
            // The comparison ignores case, so "C:\R.pdf" after "c:\r.pdf" does not reload. A null
            // path after a reset also matches the null field and returns early.
            if (ViewModel == null || StringComparer.OrdinalIgnoreCase.Equals(ViewModel.PdfReportFilePath, _previousFilePath))
                return;

            _previousFilePath = ViewModel.PdfReportFilePath;
            if (!File.Exists(_previousFilePath))
                return;

            pdfViewer.LoadDocument(_previousFilePath, String.Empty);
            ViewModel.SetDisposable(_viewerManager);
        }

        private void UpdatePanelVisibility()
        {
            if (ViewModel != null)
            {
                // Tabs show only for a non-null view model with HasReportPreview; every other case
                // falls through to the overview panel.
                if (ViewModel.HasReportPreview)
                {
                    previewTabControl.Visibility = Visibility.Visible;
                    overviewPanel.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            previewTabControl.Visibility = Visibility.Collapsed;
            overviewPanel.Visibility = Visibility.Visible;
        }

        private void OnControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The report's PDF is made in the background; its path's change notice loads it.
            if (e.OldValue is LocalResultsPreviewViewModel oldViewModel)
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            if (e.NewValue is LocalResultsPreviewViewModel newViewModel)
                newViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Before the tab control has loaded, PreviewTabControl_OnLoaded does the first refresh
            // instead.
            if (!_previewTabControlLoaded)
            {
                return;
            }

            HandleDataContextChange();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored. If another tab is selected, the new path loads when
            // index 1 is next selected.
            if (e.PropertyName == nameof(LocalResultsPreviewViewModel.PdfReportFilePath) && previewTabControl.SelectedIndex == 1)
                HandleReportTabSelection();
        }

        private void PreviewTabControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            _previewTabControlLoaded = true;
            // Index 1 is selected before the refresh so that the report loads on first display.
            previewTabControl.SelectedIndex = 1;
            HandleDataContextChange();
        }

        private void HandleDataContextChange()
        {
            // Clearing the path lets a new view model whose path equals the old one still load its
            // document.
            pdfViewer.CloseDocument();
            _previousFilePath = null;
            UpdatePanelVisibility();

            // While the tabs are collapsed, no PDF is loaded.
            if (previewTabControl.Visibility == Visibility.Visible)
            {
                if (previewTabControl.SelectedIndex == 1)
                {
                    HandleReportTabSelection();
                }
            }
        }

        public void Dispose()
        {
            // A repeated call returns here, so the viewer wrapper is disposed only once.
            if (_disposed)
            {
                return;
            }

            _viewerManager.Dispose();
            _disposed = true;
        }
    }
}
