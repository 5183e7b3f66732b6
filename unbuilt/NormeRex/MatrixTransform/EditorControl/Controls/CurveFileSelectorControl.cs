/*
 * Property editor that stores a curve file path in CurveFilePath and shows only the file's name in
 * a read-only summary text box; the popup action opens a file dialog filtered to curve files.
 * Binding to the caller's context is deferred. SetupValueBinding records the context and property
 * name and binds only if the summary box already exists, and HandleSummaryTextBoxChanged binds
 * with whatever was recorded once the box arrives. Changes of CurveFilePath flow through the
 * property-changed callback into SetCurveDisplayName, which updates the summary text.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Microsoft.Win32;

using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.Common.Desktop.Configuration;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    public class CurveFileSelectorControl : PopupCustomPropertyEditorControlBase
    {
        #region Constructors

        /// <summary>
        /// Registers the path property with its change callback and points the default style key at
        /// this type, so the control's own style and template are used.
        /// </summary>
        static CurveFileSelectorControl()
        {
            CurveFilePathProperty =
                DependencyProperty.Register("CurveFilePath", typeof (string), typeof (CurveFileSelectorControl),
                                            new PropertyMetadata(null, OnCurveFilePathPropertyChanged));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (CurveFileSelectorControl),
                                                                      new FrameworkPropertyMetadata(
                                                                          typeof (CurveFileSelectorControl)));
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty CurveFilePathProperty;

        public string CurveFilePath
        {
            get { return (string) GetValue(CurveFilePathProperty); }
            set { SetValue(CurveFilePathProperty, value); }
        }

        #endregion

        #region Callback Functions

		static void OnCurveFilePathPropertyChanged
			(DependencyObject targetObject, DependencyPropertyChangedEventArgs e)
		{
			var control = (CurveFileSelectorControl) targetObject;

			// This fires on every value change, whether it comes from the binding or from the
			// dialog, so the summary text follows the path.
			control.SetCurveDisplayName((string) e.NewValue);
		}

        #endregion

        #region Public Methods

        public void SetCurveDisplayName(string path)
        {
			// Example: "C:\Curves\gamma.curve.xml" displays as "gamma", and a null or empty path
			// shows the selection prompt. Replace removes every occurrence of ".curve.xml", not
			// only a trailing one. Nothing is shown while the summary box is still null.
			if (string.IsNullOrEmpty(path))
			{
				// SetCurrentValue keeps any binding or style on Text rather than replacing it with
				// a local value.
				_summaryTextBox?.SetCurrentValue(TextBox.TextProperty, "(Press ... to select.)");
			}
			else
			{
				_summaryTextBox?.SetCurrentValue(TextBox.TextProperty,
					Path.GetFileName(path).Replace(".curve.xml", ""));
			}
        }

        #endregion

        #region ICustomPropertyEditorControl implementation

        public override void Initialize(string settings)
        {
        }

        public override void SetExternalContext(IExternalContext externalContext)
        {
        }

        object _setupValueBindingContext;
        string _setupValueBindingValuePropertyName;

        /// <summary>
        /// isWriteable is not used here; the binding created later is always two-way.
        /// </summary>
        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            _setupValueBindingContext = context;
            _setupValueBindingValuePropertyName = valuePropertyName;

            // Without the box, binding waits for HandleSummaryTextBoxChanged, which reuses the two
            // fields stored above.
            if (_summaryTextBox != null)
            {
                SetupValueBinding_HandleSummaryTextBoxCreated(context, valuePropertyName);
            }
        }

        void SetupValueBinding_HandleSummaryTextBoxCreated(object context, string valuePropertyName)
        {
            var binding = new Binding(valuePropertyName)
            {
                Mode = BindingMode.TwoWay,
                Source = context,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            // The binding targets CurveFilePath on this control rather than the text box, so
            // validation errors are raised on this control.
            BindingOperations.SetBinding(this, CurveFilePathProperty, binding);
        }

        public override void SetupSingleSelectionBinding(object context, string collectionPropertyName,
                                                         string selectedIndexPropertyName)
        {
            throw new System.NotSupportedException("This binding type is not supported.");
        }

        public override void ClearValueBinding()
        {
            BindingOperations.ClearBinding(this, CurveFilePathProperty);
        }

        public override bool ValidateCurrentValue(string propertyName, object value, System.Xml.XmlDocument document, out string errorMessage)
        {
            errorMessage = null;

            var path = value as string;
			// A non-string value reads as null here and passes, as does an empty path. Any other
			// path must name a file that exists when validation runs.
			if (string.IsNullOrEmpty(path) || File.Exists(path))
			{
				return true;
			}

			errorMessage = "The given string could not be recognized as a valid file path.";
            return false;
        }

        #endregion

        #region Handle SummaryTextBoxChanged

        protected override void HandleSummaryTextBoxChanged(TextBox oldValue, TextBox newValue)
        {
            _summaryTextBox = newValue;
            // Making the box read-only means users cannot type into it, so the shown name only
            // reflects CurveFilePath.
            _summaryTextBox.IsReadOnly = true;

            // Binds with the recorded context and property name, which are still null if
            // SetupValueBinding has not run yet.
            SetupValueBinding_HandleSummaryTextBoxCreated(_setupValueBindingContext,
                _setupValueBindingValuePropertyName);
        }

        #endregion

        #region Handle OpenPopup

        protected override void HandleOpenPopup()
        {
			var parentWindow = Window.GetWindow(this);

			var dialog = new OpenFileDialog
			{
				Multiselect = false,
				CheckFileExists = true,
			};

			var curvesFolderPath = AdminData.CurvesFolderPath;
			// A configured curves folder is created when missing so the dialog can open there. The
			// second check sets InitialDirectory only if the folder exists afterwards.
			if (!string.IsNullOrEmpty(curvesFolderPath) && !Directory.Exists(curvesFolderPath))
			{
				Directory.CreateDirectory(curvesFolderPath);
			}

			if (!string.IsNullOrEmpty(curvesFolderPath) && Directory.Exists(curvesFolderPath))
			{
				dialog.InitialDirectory = curvesFolderPath;
			}

			try
			{
				// Setting Filter throws ArgumentException for a malformed pattern, and the catch
				// then leaves the dialog unfiltered.
				dialog.Filter = "Curve Library (*.curve.xml)|*.curve.xml";
			}
			catch (Exception)
			{
			}

		    // ShowDialog returns a nullable bool, so only an explicit true counts. SetCurrentValue
		    // keeps the two-way binding, which then pushes the chosen path to the source.
		    if (dialog.ShowDialog(parentWindow) == true)
		    {
                // Set CurveFilePath to the new value.
			    SetCurrentValue(CurveFilePathProperty, dialog.FileName);
            }
        }

        #endregion
    }
}
