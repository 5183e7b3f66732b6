using NormeRex.Data;
using NormeRex.PlugIns.Interfaces.Desktop;
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    /// <summary>
    /// Implementation of <see cref="TextBox"/> control which stores and validates
    /// a custom math expression.
    /// </summary>
    public class ExpressionBox : TextBox, ICustomPropertyEditorControl
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="ExpressionBox"/> class.
        /// </summary>
        static ExpressionBox()
        {
            // Expression holds the invariant-culture form; the visible Text holds the
            // current-culture form. Each side is derived from the other.
            ExpressionProperty =
                DependencyProperty.Register("Expression", typeof (string), typeof (ExpressionBox),
                                            new PropertyMetadata(null, OnExpressionPropertyChanged));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (ExpressionBox),
                                                                      new FrameworkPropertyMetadata(typeof (ExpressionBox)));
        }

        /// <summary>
        /// Called when the expression property changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnExpressionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var expressionBox = (ExpressionBox) d;

            // Set while OnTextChanged is pushing a new Expression. This stops that change from
            // being translated back into Text, which would rewrite the text and move the caret
            // while the user types.
            if (expressionBox._suppressTextChange)
            {
                return;
            }

            // SetCurrentValue raises OnTextChanged synchronously; the flag keeps that call from
            // translating the text back into Expression.
            expressionBox._suppressExpressionChange = true;
            var value = ExpressionHelper.TranslateFromInvariantToCurrent((string) e.NewValue);
            // SetCurrentValue keeps any binding on Text, where a plain SetValue would replace it.
            expressionBox.SetCurrentValue(TextBox.TextProperty, value);
            expressionBox._suppressExpressionChange = false;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the expression.
        /// </summary>
        /// <value>The expression.</value>
        public string Expression
        {
            get { return (string) GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Invoked when the <see cref="E:System.Windows.Controls.TextBox.TextChanged"/> event is raised.
        /// </summary>
        /// <param name="e"><see cref="T:System.Windows.Controls.TextChangedEventArgs"/> that contains the event data.</param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // This runs on every keystroke, so Expression and any TwoWay binding source update
            // immediately with the invariant form.
            if (!_suppressExpressionChange)
            {
                _suppressTextChange = true;
                var value = ExpressionHelper.TranslateFromCurrentToInvariant(Text);
                // SetCurrentValue keeps the binding set up in SetupValueBinding on
                // ExpressionProperty, so the translated value flows to the source.
                SetCurrentValue(ExpressionProperty, value);
                _suppressTextChange = false;
            }
        }

        #endregion

        #region Private Fields

        private bool _suppressTextChange;
        private bool _suppressExpressionChange;

        /// <summary>
        /// Backing store for the <see cref="Expression"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty;

        #endregion

        #region ICustomPropertyEditorControl implementation

        /// <summary>
        /// Initializes this instance with the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void Initialize(string settings)
        {
        }

        /// <summary>
        /// Sets the external context.
        /// </summary>
        /// <param name="externalContext">The external context.</param>
        public void SetExternalContext(IExternalContext externalContext)
        {
        }

        /// <summary>
        /// Sets up binding.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="valuePropertyName">Name of the value property.</param>
        /// <param name="isWriteable">if set to <c>true</c> [is writeable].</param>
        public void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            // Read-only mode pairs with a OneWay binding, so text can never be pushed back to a
            // non-writable source.
            IsReadOnly = !isWriteable;

            var binding = new Binding(valuePropertyName)
                              {
                                  Mode = isWriteable ? BindingMode.TwoWay : BindingMode.OneWay,
                                  Source = context,
                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                  ValidatesOnExceptions = true,
                                  ValidatesOnDataErrors = true,
                                  NotifyOnValidationError = true
                              };
            // The binding targets Expression, not Text, so the bound source always receives the
            // invariant form.
            BindingOperations.SetBinding(this, ExpressionProperty, binding);
        }

        /// <summary>
        /// Sets up the single selection binding.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="collectionPropertyName">Name of the collection property.</param>
        /// <param name="selectedIndexPropertyName">Name of the selected index property.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        public void SetupSingleSelectionBinding(object context, string collectionPropertyName,
                                                string selectedIndexPropertyName)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Clears the value binding.
        /// </summary>
        public void ClearValueBinding()
        {
            BindingOperations.ClearBinding(this, ExpressionProperty);
        }

        /// <summary>
        /// Validates the current value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        /// <param name="document">The document.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        public bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        #endregion
    }
}
