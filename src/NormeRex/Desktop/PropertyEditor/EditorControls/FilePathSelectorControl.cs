/*
 * Provides a property editor whose text box holds a file path and whose button opens a standard
 * open-file dialog. The settings string passed to Initialize is parsed into a start folder and a
 * dialog filter. The folder goes through a macro replacement read by reflection from the external
 * context, and the string is parsed again whenever the settings or the macro replacement change.
 * SetupValueBinding binds the template's text box to a named property of a context object: two-way
 * when writeable, read-only otherwise. The template may be applied before or after that call, so
 * both paths apply the bindings and the button's enabled state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using NormeRex.Desktop.PropertyEditor.Interfaces;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.PropertyEditor.EditorControls
{
    /// <summary>
    /// Represents the control for <see cref="NormeRex.PlugIns.Forms.CustomPropertyEditorType.FilePathSelector"/>.
    /// </summary>
    public class FilePathSelectorControl : PopupCustomPropertyEditorControlBase
    {
        #region Public member

        /// <summary>
        /// The name of the related value property of <see cref="IExternalContext"/>.
        /// </summary>
        public const string MacroReplacementPropertyName = "MacroReplacement";

        #endregion

        #region Private members

        private string _settingsString;
        private Settings _settings;
        private IExternalContext _externalContext;
        private IMacroReplacement _macroReplacement;
        private object _context;
        private string _valuePropertyName;
        private bool _isWriteable;

        /// <summary>
        /// Holds the parsed settings; instances come only from Parse, and a property stays null
        /// when its key is absent.
        /// </summary>
        private sealed class Settings
        {
            private Settings() { }

            public string InitialDirectory { get; private set; }
            public string Filter { get; private set; }

            /// <summary>
            /// Splits on '&amp;' and keeps everything after a matching key prefix, so a value
            /// cannot itself contain '&amp;'; when a key repeats, the last token wins and unknown
            /// tokens are ignored. Example: "DefaultFolder=C:\Data&amp;Filter=Text|*.txt" gives
            /// InitialDirectory "C:\Data" and Filter "Text|*.txt".
            /// </summary>
            public static Settings Parse(string settingsString, IMacroReplacement macroReplacement)
            {
                // Decoding runs before the split, so an encoded "&amp;" also separates tokens.
                settingsString = WebUtility.HtmlDecode(settingsString);
                var ret = new Settings();
                var tokens = (settingsString ?? "").Split(SeparatorChar);
                foreach (var token in tokens)
                {
                    if (token.StartsWith(InitialDirectoryKey))
                    { ret.InitialDirectory = token.Substring(InitialDirectoryKey.Length); }
                    if (token.StartsWith(FilterKey))
                    { ret.Filter = token.Substring(FilterKey.Length); }
                }
                // Only the folder goes through macro replacement; the filter is used as written.
                if (macroReplacement != null)
                { ret.InitialDirectory = macroReplacement.ReplaceForFolderPath(ret.InitialDirectory); }
                return ret;
            }

            private const string FilterKey = "Filter=";
            private const string InitialDirectoryKey = "DefaultFolder=";
            private const char SeparatorChar = '&';
        }
        #endregion

        #region Constructors

        static FilePathSelectorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilePathSelectorControl), new FrameworkPropertyMetadata(typeof(FilePathSelectorControl)));
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public FilePathSelectorControl()
        { }

        #endregion

        #region ICustomPropertyEditorControl implementation

        /// <summary>
        /// Keeps the raw string so it can be parsed again when the macro replacement changes later.
        /// </summary>
        public override void Initialize(string settings)
        {
            _settingsString = settings;
            UpdateSettings();
        }

        public override void SetExternalContext(IExternalContext externalContext)
        {
            // Unsubscribing from the previous context first stops a replaced context from still
            // triggering reparses.
            if (_externalContext != null)
            {
                _externalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }
            _externalContext = externalContext;
            UpdateMacrosReplacement();
            if (_externalContext != null)
            {
                _externalContext.PropertyChanged += OnExternalContextPropertyChanged;
            }
        }

        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            _context = context;
            _valuePropertyName = valuePropertyName;
            _isWriteable = isWriteable;
            // The button may not exist yet if the template has not been applied; OnApplyTemplate
            // sets the same state then.
            if (_openPopupButton != null)
            { _openPopupButton.IsEnabled = _isWriteable; }
            // Does nothing while the text box or context is missing; HandleSummaryTextBoxChanged
            // binds the text box once the template supplies it.
            ApplyTextBoxBindings(_summaryTextBox);
        }

        public override void SetupSingleSelectionBinding(
            object context,
            string collectionPropertyName,
            string selectedIndexPropertyName)
        { throw new NotSupportedException("This binding type is not supported."); }

        /// <summary>
        /// Restores the unbound defaults, so nothing is bound again until SetupValueBinding
        /// supplies a context and property name.
        /// </summary>
        public override void ClearValueBinding()
        {
            _context = null;
            _valuePropertyName = "";
            _isWriteable = true;
            RemoveTextBoxBindings(_summaryTextBox);
        }

        public override bool ValidateCurrentValue(
            string propertyName,
            object value,
            System.Xml.XmlDocument document,
            out string errorMessage)
        {
            errorMessage = null;
            var path = value as string;
            // Null, empty and non-string values count as valid. Otherwise the file must exist at
            // validation time, so a folder path or a missing file fails.
            if (string.IsNullOrEmpty(path) || File.Exists(path)) { return true; }
            errorMessage = "The given string could not be recognized as a valid file path.";
            return false;
        }

        #endregion

        #region Overridden members

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Runs after the base class has fetched the template's button, so a newly templated
            // button gets the current writeable state.
            if (_openPopupButton != null)
            { _openPopupButton.IsEnabled = _isWriteable; }
        }

        #endregion

        #region Private members

        private void OnExternalContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MacroReplacementPropertyName)
            { UpdateMacrosReplacement(); }
        }

        private void UpdateMacrosReplacement()
        {
            // Looks up the property by name on the context's runtime type. If the context is null,
            // lacks the property, or holds something other than IMacroReplacement, the replacement
            // becomes null and the folder is used unchanged.
            var property = _externalContext?.GetType().GetProperty(MacroReplacementPropertyName);
            _macroReplacement = (property?.GetValue(_externalContext, null) as IMacroReplacement);
            UpdateSettings();
        }

        private void UpdateSettings()
        {
            // An empty settings string leaves the previous _settings in place, which is null until
            // a non-empty string has been parsed.
            if (string.IsNullOrEmpty(_settingsString)) { return; }
            _settings = Settings.Parse(_settingsString, _macroReplacement);
        }

        #endregion

        #region Implementation of inherited abstract members

        protected override void HandleSummaryTextBoxChanged(TextBox oldValue, TextBox newValue)
        {
            RemoveTextBoxBindings(oldValue);
            ApplyTextBoxBindings(newValue);
        }

        protected override void HandleOpenPopup()
        {
            var parent = Window.GetWindow(this);
            var dialog = new OpenFileDialog { Multiselect = false, CheckFileExists = true };

            var initialDir = _settings?.InitialDirectory;
            // A start folder that does not exist is skipped, so the dialog falls back to its own
            // default location.
            if (!string.IsNullOrEmpty(initialDir) && Directory.Exists(_settings?.InitialDirectory))
            { dialog.InitialDirectory = initialDir; }
            // An invalid filter pattern makes the dialog's Filter setter throw; the error is
            // swallowed and the dialog opens without the configured filter.
            try
            { dialog.Filter = _settings?.Filter; }
            catch (Exception) { }
            // ShowDialog returns a nullable bool, so only an explicit true counts as a confirmed
            // choice. SetCurrentValue keeps the text box's binding, so in the two-way case the
            // chosen path flows on to the bound property.
            if (dialog.ShowDialog(parent) == true)
            { _summaryTextBox?.SetCurrentValue(TextBox.TextProperty, dialog.FileName); }
        }

        #endregion

        #region Utility members

        private void ApplyTextBoxBindings(TextBox textBox)
        {
            if (textBox == null || _context == null || string.IsNullOrEmpty(_valuePropertyName))
            { return; }
            // Writeable values use a two-way binding that updates the source on every text change.
            // Errors from exceptions and IDataErrorInfo are reported as validation errors on the
            // text box.
            if (_isWriteable)
            {
                textBox.IsReadOnly = false;
                var binding = new Binding(_valuePropertyName)
                {
                    Mode = BindingMode.TwoWay,
                    Source = _context,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(textBox, TextBox.TextProperty, binding);
            }
            else
            {
                // Read-only values only display the source, so the text box is locked against
                // typing.
                textBox.IsReadOnly = true;
                var displayBinding = new Binding(_valuePropertyName)
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = _context,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(textBox, TextBox.TextProperty, displayBinding);
            }
        }

        private void RemoveTextBoxBindings(TextBox textBox)
        { if (textBox != null) { BindingOperations.ClearBinding(textBox, TextBox.TextProperty); } }

        #endregion
    }
}
