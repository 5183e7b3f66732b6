/*
 * Holds the editor's display state and current expression for data binding, and raises MvvmLight
 * property-change notifications through Set. LoadConfiguration copies a MacroEditorConfiguration
 * into the properties. There are two ways to write the expression. The Expression setter stores
 * the value and then raises ExpressionChanged with the old and new text. SetExpression stores it
 * and raises only PropertyChanged. The hosting control subscribes to ExpressionChanged and uses
 * SetExpression to push outside values in, so it is not notified of its own writes.
 */
#region Using Directives

using System.Threading;

using GalaSoft.MvvmLight;

using JetBrains.Annotations;

using NormeRex.Desktop.Controls;
using NormeRex.Macro;

#endregion

namespace Generated
{
    internal class MacrosViewModel : ViewModelBase
    {
        #region Fields

        private bool _shouldSelectAllOnShow;
        private string? _macrosHeader;
        private string? _valueHeader;
        private bool _showHeader;
        private bool _isMultiLine;
        private string? _expressionHeader;
        private string? _expression;

        #endregion

        #region Constructors and Destructors

        public MacrosViewModel()
        {
            // Discards cached culture data, so later culture-sensitive formatting reads the
            // current system settings.
            Thread.CurrentThread.CurrentCulture.ClearCachedData();
            MacrosHeader = "Macro";
            ValueHeader = "Current Value";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only LoadConfiguration sets this. The control reads it to decide whether the expression
        /// text is selected when shown.
        /// </summary>
        public bool ShouldSelectAllOnShow
        {
            get
            {
                return _shouldSelectAllOnShow;
            }
            private set
            {
                Set(ref _shouldSelectAllOnShow, value);
            }
        }

        public string? MacrosHeader
        {
            get
            {
                return _macrosHeader;
            }
            set
            {
                Set(ref _macrosHeader, value);
            }
        }

        public string? ValueHeader
        {
            get
            {
                return _valueHeader;
            }
            set
            {
                Set(ref _valueHeader, value);
            }
        }

        public bool ShowHeader
        {
            get
            {
                return _showHeader;
            }
            set
            {
                Set(ref _showHeader, value);
            }
        }

        public bool IsMultiLine
        {
            get
            {
                return _isMultiLine;
            }
            set
            {
                Set(ref _isMultiLine, value);
            }
        }

        public string? ExpressionHeader
        {
            get
            {
                return _expressionHeader;
            }
            set
            {
                Set(ref _expressionHeader, value);
            }
        }

        public string? Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                // If the value is unchanged by ordinal comparison, the setter returns early and
                // neither notification fires; null counts as equal to null.
                if (string.Equals(_expression, value))
                {
                    return;
                }
                var oldValue = _expression;
#pragma warning disable CS8604 // Possible null reference argument.
                // Stores the value and raises PropertyChanged for Expression before
                // ExpressionChanged runs, so handlers already see the new value in the getter.
                SetExpression(value);
#pragma warning restore CS8604 // Possible null reference argument.
                OnExpressionChanged(oldValue, value);
            }
        }

        #endregion

        public event ExpressionChangedDelegate? ExpressionChanged;

        private void OnExpressionChanged(string? oldValue, string? newValue)
        {
            var handler = ExpressionChanged;
            if (handler == null)
            {
                return;
            }
            handler(oldValue, newValue);
        }

        #region Public Methods and Operators

        /// <summary>
        /// Expression is assigned last, so ExpressionChanged fires after the display flags already
        /// hold the new configuration's values. ShowHeader is true only for a non-empty
        /// Description, so null or an empty description hides the header.
        /// </summary>
        public void LoadConfiguration([NotNull] MacroEditorConfiguration configuration)
        {
            ShouldSelectAllOnShow = configuration.ShouldSelectAllOnShow;
            ExpressionHeader = configuration.Description;
            Thread.CurrentThread.CurrentCulture.ClearCachedData();
            IsMultiLine = configuration.IsMultiLine;
            ShowHeader = !string.IsNullOrEmpty(configuration.Description);
            Expression = configuration.InitialValue;
        }

        /// <summary>
        /// Set raises PropertyChanged only when the value differs. ExpressionChanged is never
        /// raised from here, which lets the control push its own Expression in without an echo.
        /// </summary>
        public void SetExpression(string? expression)
        {
            Set(ref _expression, expression, "Expression");
        }

        #endregion
    }
}
