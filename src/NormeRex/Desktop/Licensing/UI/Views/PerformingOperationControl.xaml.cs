/*
 * Drives the progress view for a background operation. Once the control is loaded, it shows the
 * progress panel, listens for the step's outcome and then starts the work. Only a failed outcome
 * changes the view, swapping the progress panel for the error panel; a successful outcome leaves
 * the view unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Activation.Wizard;

namespace NormeRex.Desktop.Licensing.UI.Views
{
   /// <summary>
   /// Interaction logic for PerformingOperationControl.xaml
   /// </summary>
   internal partial class PerformingOperationControl : UserControl
   {
      public PerformingOperationControl()
      {
         InitializeComponent();

         Loaded += OnControlLoaded;
      }

      private void OnControlLoaded(object sender, RoutedEventArgs e)
      {
         // If the DataContext is of another type, the cast throws; a null DataContext lets the
         // control load without starting any work.
         var viewModel = (BackgroundOperationStep) DataContext;
         if (viewModel == null)
            return;

         ErrorPanel.Visibility = Visibility.Collapsed;
         ProgressPanel.Visibility = Visibility.Visible;

         // The handler is attached before StartBackgroundWork so that an outcome reported
         // immediately is not missed.
         viewModel.ActivationStateUpdated2 += isSuccess =>
                                            {
                                               if (isSuccess)
                                                  return;

                                               // Dispatcher.Invoke applies the panel change on the
                                               // control's UI thread, whichever thread raises the
                                               // event.
                                               Dispatcher.Invoke(new Action(() =>
                                                                    {
                                                                       ProgressPanel.Visibility = Visibility.Collapsed;
                                                                       ErrorPanel.Visibility = Visibility.Visible;
                                                                    }));
                                            };

         viewModel.StartBackgroundWork();
      }
   }
}
