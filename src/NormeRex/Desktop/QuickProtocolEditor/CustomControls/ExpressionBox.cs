/*
 * Keeps a text box's visible Text and its bindable Expression value in step, converting between
 * the culture-invariant form stored in Expression and the current-culture form shown to the user.
 * Each direction raises its own flag before writing the other property, and the opposite handler
 * skips its work while that flag is set, so one edit does not bounce back and forth.
 * SetCurrentValue is used for both writes so that bindings on either property stay in place.
 */
using System.Windows;
using System.Windows.Controls;

using NormeRex.Data;

namespace NormeRex.Desktop.QuickProtocolEditor.CustomControls
{
    /// <summary>
    /// Extension to TextBox control.
    /// </summary>
    public class ExpressionBox : TextBox
    {
        #region Dependency Properties.

        /// <summary>
        /// Expression bindin.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty = 
            DependencyProperty.Register("Expression", 
                                        typeof(string), 
                                        typeof(ExpressionBox),
                                        new PropertyMetadata(null,new PropertyChangedCallback(OnExpressionPropertyChanged)));

        private static void OnExpressionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (ExpressionBox)d;

            // Skipped while OnTextChanged is pushing typed text into Expression, so the user's
            // text is not translated back and overwritten.
            if (!textBox.internalUpdateForExpressionProperty)
            {
                textBox.internalChangeOfTextProperty = true;
                var translatedValue = ExpressionHelper.TranslateFromInvariantToCurrent((string)e.NewValue);
                // Writing Text triggers OnTextChanged, which sees this flag and does not translate
                // the value back into Expression.
                textBox.SetCurrentValue(TextProperty, translatedValue);
                textBox.internalChangeOfTextProperty = false;
            }
        }

        #endregion

        #region Fields

        private bool internalUpdateForExpressionProperty;
        private bool internalChangeOfTextProperty;

        #endregion

        #region Public Members

        /// <summary>
        /// Expression property.
        /// </summary>
        public string Expression
        {
            get { return (string)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        #endregion

        #region Overriden members.

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Ignored while Text is being set from an Expression change. Otherwise every keystroke
            // stores the invariant form in Expression.
            if (!internalChangeOfTextProperty)
            {
                internalUpdateForExpressionProperty = true;
                var translatedValue = ExpressionHelper.TranslateFromCurrentToInvariant(Text);
                SetCurrentValue(ExpressionProperty, translatedValue);
                internalUpdateForExpressionProperty = false;
            }
        }

        #endregion
    }
}
