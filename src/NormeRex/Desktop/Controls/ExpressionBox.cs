/*
 * WPF text box that keeps its visible text and an Expression dependency property in step,
 * translating between the current culture's form and an invariant form through ExpressionHelper. A
 * change on either side updates the other, and two flags stop that update from echoing back.
 */
using System.Windows;
using System.Windows.Controls;
using NormeRex.Data;

namespace NormeRex.Desktop.Controls
{
    public class ExpressionBox : TextBox
    {
        /// <summary>
        /// Dependency properties
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression", typeof(string), typeof(ExpressionBox), new PropertyMetadata(null, OnExpressionPropertyChanged));
        /// <summary>
        /// True while typed text is pushed into Expression, so the property callback does not
        /// rewrite Text mid-edit.
        /// </summary>
        private bool updatingText;
        /// <summary>
        /// True while Expression is written into Text, so OnTextChanged does not translate it back.
        /// </summary>
        private bool updatingExpression;

        /// <summary>
        /// dep property handler; update the textbox
        /// </summary>
        private static void OnExpressionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (ExpressionBox)d;
            if (!box.updatingText)
            {
                box.updatingExpression = true;

                string text = ExpressionHelper.TranslateFromInvariantToCurrent((string)e.NewValue);

                // SetCurrentValue keeps any binding on Text in place instead of replacing it with
                // a local value.
                box.SetCurrentValue(TextProperty, text);

                box.updatingExpression = false;
            }
        }

        /// <summary>
        /// the expression in invariant form.
        /// </summary>
        public string Expression
        {
            get { return (string)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        /// <summary>
        /// called when text changes in the ctrl; updates the element value.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!updatingExpression)
            {
                updatingText = true;

                string expression = ExpressionHelper.TranslateFromCurrentToInvariant(base.Text);

                // Same as above: a binding on Expression survives user edits.
                SetCurrentValue(ExpressionProperty, expression);

                updatingText = false;
            }
        }
    }
}
