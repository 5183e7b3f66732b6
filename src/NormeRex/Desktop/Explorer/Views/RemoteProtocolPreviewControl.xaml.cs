/*
 * Drives fade animations of a protocol preview's download status panel and tip box from the state
 * of its view model. Assigning a view model as DataContext subscribes to its DownloadExecuted
 * event and then fades the download panel in or out depending on IsAssayExist. The ribbon buttons
 * await the view model's download operations, and the raised event reports whether this was the
 * first download. The hyperlink brings the download buttons back.
 */
using NormeRex.Desktop.Explorer.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class RemoteProtocolPreviewControl : UserControl
    {
        public RemoteProtocolPreviewControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public RemoteProtocolPreviewViewModel ViewModel => this.DataContext as RemoteProtocolPreviewViewModel;

        /// <summary>
        /// The view model raises this after a download, and IsFirstDownload decides whether the
        /// launch and tip animations also run.
        /// </summary>
        private void ViewModelOnDownloadExecuted(object sender, ProtocolDownloadExecutedEventArgs e)
        {
            ChangeGraph(e.IsFirstDownload);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (ViewModel == null)
                return;

            ViewModel.DownloadExecuted += this.ViewModelOnDownloadExecuted;

            // With no assay yet, the download controls fade in quickly. Otherwise the buttons flag
            // is cleared first, so later ChangeGraph calls treat the buttons as hidden.
            if (!ViewModel.IsAssayExist)
            {
                DownloadStatusPanel.BeginStoryboard((Storyboard)this.FindResource("DownloadQuickFadeInStoryboard"));
            }
            else
            {
                ViewModel.IsShowDownloadButtons = false;
                DownloadStatusPanel.BeginStoryboard((Storyboard)this.FindResource("DownloadQuickFadeOutStoryboard"));
            }
        }

        private async void DownloadAndLaunchRibbonButton_OnClick(object sender, RoutedEventArgs e)
        {
            await ViewModel.ExecuteDownloadAndLaunch();
        }

        private async void DownloadRibbonButton_OnClick(object sender, RoutedEventArgs e)
        {
            await ViewModel.ExecuteDownload();
        }

        /// <summary>
        /// Acts only when an assay exists and the download buttons are hidden. With showTip false,
        /// only the panel fade-out runs.
        /// </summary>
        private void ChangeGraph(bool showTip = false)
        {
            if (ViewModel.IsAssayExist)
            {
                if (!ViewModel.IsShowDownloadButtons)
                {
                    DownloadStatusPanel.BeginStoryboard((Storyboard)this.FindResource("DownloadFadeOutStoryboard"));
                    if (showTip)
                    {
                        DownloadStatusPanel.BeginStoryboard((Storyboard)this.FindResource("LaunchFadeInStoryboard"));
                        TipBoxGrid.BeginStoryboard((Storyboard)this.FindResource("TipBoxFadeInStoryboard"));
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set before fading in, so a later ChangeGraph call sees the buttons as shown
        /// and leaves the panel alone.
        /// </summary>
        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.IsShowDownloadButtons = true;
            DownloadStatusPanel.BeginStoryboard((Storyboard)this.FindResource("DownloadFadeInStoryboard"));
        }
    }
}
