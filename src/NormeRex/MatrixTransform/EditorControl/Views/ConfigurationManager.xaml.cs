/*
 * Forwards property activation requests from the configuration view model to the XML property
 * editor. The subscription follows the DataContext: when it changes, the handler is detached from
 * the old view model and attached to the new one if it is a ConfigurationViewModelBase.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.MatrixTransform.EditorControl.ViewModels;

namespace NormeRex.MatrixTransform.EditorControl.Views
{
    internal partial class ConfigurationManager
    {
        public ConfigurationManager()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private ConfigurationViewModelBase ViewModel { get; set; }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler is detached from the previous view model first, so that it cannot keep
            // selecting properties in this view and repeated DataContext changes do not stack
            // handlers.
            if (ViewModel != null)
            {
                ViewModel.PropertyActivationRequested -= OnPropertyActivationRequested;
            }

            // The "as" cast yields null for any other DataContext type, and then nothing is
            // subscribed.
            ViewModel = DataContext as ConfigurationViewModelBase;

            if (ViewModel != null)
            {
                ViewModel.PropertyActivationRequested += OnPropertyActivationRequested;
            }
        }

        private void OnPropertyActivationRequested(ConfigurationViewModelBase sender, string propertyName)
        {
            // The requested property name is passed unchanged to the editor for selection.
            XmlPropertyEditor.SelectProperty(propertyName);
        }
    }
}
