/*
 * Code-behind for the dialog that hosts the macros editor control. Each of its two buttons ends
 * the modal dialog by setting DialogResult.
 */
#region Using Directives

using System.Windows;

using JetBrains.Annotations;

#endregion

namespace Generated
{
    /// <summary>
    /// An add on window containing the macros editor control
    /// </summary>
    internal partial class MacroEditorWindow
    {
        #region Constructors and Destructors

        public MacroEditorWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        #region Event Handling

        private void OnDiscardButtonClick([CanBeNull] object sender, [CanBeNull] RoutedEventArgs e)
        {
            // In WPF, setting DialogResult closes a modal window, and ShowDialog then returns this
            // value.
            DialogResult = false;
        }

        private void OnUpdateButtonClick([CanBeNull] object sender, [CanBeNull] RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #endregion

        #endregion
    }
}
