using System.Windows;
using System.Windows.Controls;
using NormeRex.Desktop.ProtocolWizard.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace NormeRex.Desktop.ProtocolWizard.Views
{
    /// <summary>
    /// Interaction logic for ImportScriptSelectionStepControl.xaml
    /// </summary>
    public partial class ImportScriptSelectionStepControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes only the ui. No view models are setup.
        /// </summary>
        public ImportScriptSelectionStepControl()
        {
            // Loads the XAML and assigns ImportScriptsListView, which stays null until this call
            // returns, so touch it only afterwards.
            InitializeComponent();
        }

        #endregion
    }
}
