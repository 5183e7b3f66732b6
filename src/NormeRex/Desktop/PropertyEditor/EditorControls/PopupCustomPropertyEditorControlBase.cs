using System.Windows;
using System.Windows.Controls;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.PropertyEditor.EditorControls
{
    /// <summary>
    /// Represents the base class for a custom property editor with a popup.
    /// </summary>
    public abstract class PopupCustomPropertyEditorControlBase : Control, ICustomPropertyEditorControl
    {
        #region Template members

        /// <summary>
        /// The summary text box which contains the current value.
        /// </summary>
        protected TextBox _summaryTextBox;
        /// <summary>
        /// The 'open popup' button.
        /// </summary>
        protected Button _openPopupButton;

        #endregion

        #region ICustomPropertyEditorControl implementation

        public abstract void Initialize(string settings);
        public abstract void SetExternalContext(IExternalContext externalContext);
        public abstract void SetupValueBinding(object context, string valuePropertyName, bool isWriteable);
        public abstract void SetupSingleSelectionBinding(object context, string collectionPropertyName,
            string selectedIndexPropertyName);
        public abstract void ClearValueBinding();
        public abstract bool ValidateCurrentValue(string propertyName, object value, System.Xml.XmlDocument document, out string errorMessage);

        #endregion
        
        #region Protected members

        /// <summary>
        /// Handles the open popup operation.
        /// </summary>
        protected abstract void HandleOpenPopup();
        /// <summary>
        /// Handles the change of the summary text box.
        /// </summary>
        protected abstract void HandleSummaryTextBoxChanged(
            TextBox oldValue, TextBox newValue);

        #endregion

        #region Constructors

        /// <summary>
        /// Default style key so a theme style keyed by this type supplies the template.
        /// </summary>
        static PopupCustomPropertyEditorControlBase()
        { DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupCustomPropertyEditorControlBase), new FrameworkPropertyMetadata(typeof(PopupCustomPropertyEditorControlBase))); }

        /// <summary>
        /// The constructor.
        /// </summary>
        protected PopupCustomPropertyEditorControlBase() 
        { }

        #endregion

        #region Overridden members

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // The part may be missing. The subclass gets the old and new box before the field is
            // replaced, so it can unbind the old one.
            var summaryTextBox = GetTemplateChild("SummaryTextBox") as TextBox; // May be null
            HandleSummaryTextBoxChanged(_summaryTextBox, summaryTextBox);
            _summaryTextBox = summaryTextBox;

            // Unhook the old button before replacing it. Otherwise a reapplied template leaves a
            // handler that opens the popup twice.
            if (_openPopupButton != null)
            { _openPopupButton.Click -= OnOpenPopupButtonClick; }

            var openPopupButton = GetTemplateChild("OpenPopupButton") as Button; // May be null
            // This runs before the field is updated, so overrides can still see the old button.
            HandleOpenPopupButtonChanged(_openPopupButton, openPopupButton);
            _openPopupButton = openPopupButton;

            if (_openPopupButton != null)
            { _openPopupButton.Click += OnOpenPopupButtonClick; }
        }

        private void OnOpenPopupButtonClick(
            object sender,
            System.Windows.RoutedEventArgs e)
        { HandleOpenPopup(); }

        /// <summary>
        /// Called when the value of <see cref="_openPopupButton"/> has changed.
        /// </summary>
        protected virtual void HandleOpenPopupButtonChanged(
            Button oldValue, Button newValue)
        { }

        #endregion
    }
}
