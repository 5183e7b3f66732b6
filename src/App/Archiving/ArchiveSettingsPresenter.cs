using NormeRex.PlugIns;
using System;

namespace App.Archiving
{
    /// <summary>
    /// Shows the archive settings dialog and keeps the settings the user chose in it.
    /// </summary>
    class ArchiveSettingsPresenter
    {
        /// <summary>
        /// Reference to a container.
        /// </summary>
        readonly IDependencyContainer container;
        /// <summary>
        /// Settings chosen in the dialog.
        /// </summary>
        LogCleanupOptions settings;
        /// <summary>
        /// Initializes a new instance of the ArchiveSettingsPresenter class. The constructor consumes the container.
        /// </summary>
        /// <param name="container">
        /// Reference to a container.
        /// </param>
        public ArchiveSettingsPresenter ( IDependencyContainer container )
        {
            // The argument is held before the null check so the field is only assigned once the
            // check has passed.
            IDependencyContainer checkedContainer=container;
            
if ( container==null )
            {
                throw new ArgumentNullException ( "container" );
}
            this.container=checkedContainer;
        }
    /// <summary>
    /// Gets a reference to a container.
    /// </summary>
        IDependencyContainer Container
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// Get or set settings for a run. These are filled in by the UI.
        /// </summary>
        public LogCleanupOptions Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings=value;
            }
        }
        /// <summary>
        /// Invokes a modal dialog used to gather parameters for archiving. It is a UI method.
        /// </summary>
        /// <returns>
        /// The dialog result, analogous to System.Windows.Window ShowDialog; true if 
        /// the user pressed OK; false if the user pressed Cancel (or pressed something 
        /// else to switch windows).
        /// </returns>
        public bool? ShowSettingsDialog()
        {
            // A fresh window and view model are resolved on every call, so no state from an
            // earlier run of the dialog carries over.
            ArchiveSettingsWindow window=Container.Resolve<ArchiveSettingsWindow > ();
            
ArchiveViewModel viewModel=Container . Resolve < ArchiveViewModel > ( );
            (window). DataContext=viewModel;

            // Blocks until the window closes; DialogResult becomes true only through the OK button
            // handler, otherwise it is false.
            bool? result=window. ShowDialog ( );

bool? dialogResult=result;
                bool accepted=true;
                // Settings are rebuilt only when the result is exactly true; on false the previous
                // Settings value is kept, so a cancelled dialog leaves earlier choices in place.
                if ( dialogResult.GetValueOrDefault ( ) == accepted & dialogResult.HasValue )
                {
            Settings=viewModel . BuildArchiveSettings ( );
}

            // The raw nullable result is returned so callers can tell OK apart from other
            // outcomes, as with Window.ShowDialog.
            return result;
        }
    }
    ///<summary>
    ///ArchiveSettingsWindow
    ///</summary>
    partial class ArchiveSettingsWindow : NormeRex.Desktop.Controls.MonitoredWindow
    {
        /// <summary>
        /// Initializes a new instance of the window.
        /// </summary>
        public ArchiveSettingsWindow ()
        {
            InitializeComponent ( );
        }
        void OnArchiveButtonClick ( object sender, global::System.Windows.RoutedEventArgs e )
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;

        }
    }
}
