/*
 * Lets the user build an expression from a list of macros. A data grid shows a bundle's macros,
 * and double-clicking a row inserts that macro's name into the expression text box. Configuration
 * loads the view model and refreshes the text box, Bundle rebuilds the grid's items, and
 * Expression mirrors the view model's expression in both directions. A suppression flag stops that
 * mirroring from looping, and each view-model expression change is re-raised as this control's
 * ExpressionChanged event.
 */
#region Using Directives

using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using Generated;

using JetBrains.Annotations;

using NormeRex.Macro;

#endregion

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Represents a control that can take a list of Macros and
    /// returns a formula
    /// </summary>
    public partial class MacrosEditorControl
    {
        #region Fields

        /// <summary>
        /// Label for macros whose Group is null, used both when counting groups and as their group
        /// header.
        /// </summary>
        private const string DefaultMacroGroupName = "Macros";

        [NotNull]
        private readonly NullToDefaultConverter _GroupValueConverter = new NullToDefaultConverter { DefaultValue = DefaultMacroGroupName };

        [NotNull]
        private readonly MacrosViewModel _UIData = new MacrosViewModel();

        /// <summary>
        /// True only while ViewModelOnExpressionChanged writes Expression, so the property callback
        /// does not write the same value back into the view model.
        /// </summary>
        private bool _suppressExpressionChanged;

        #endregion

        #region Constructors and Destructors

        public MacrosEditorControl()
        {
            InitializeComponent();
            // Subscribing here means the view model's expression changes, including those made by
            // LoadConfiguration, reach the Expression property.
            rootGrid.DataContext = ViewModel;
            ViewModel.ExpressionChanged += ViewModelOnExpressionChanged;
        }

        #endregion

        #region Public Properties

        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration",
                typeof(MacroEditorConfiguration),
                typeof(MacrosEditorControl),
                new PropertyMetadata(null, OnConfigurationPropertyChanged));
        public static readonly DependencyProperty BundleProperty = DependencyProperty.Register("Bundle",
                typeof(IMacroBundle),
                typeof(MacrosEditorControl),
                new PropertyMetadata(null, OnBundlePropertyChanged));

        public MacroEditorConfiguration Configuration
        {
            get
            {
                return (MacroEditorConfiguration)GetValue(ConfigurationProperty);
            }
            set
            {
                SetValue(ConfigurationProperty, value);
            }
        }

        [NotNull]
        private NullToDefaultConverter GroupValueConverter
        {
            [DebuggerHidden]
            get
            {
                return _GroupValueConverter;
            }
        }

        [CanBeNull]
        public IMacroBundle Bundle
        {
            [DebuggerHidden]
            get
            {
                return (IMacroBundle)GetValue(BundleProperty);
            }
            [DebuggerHidden]
            set
            {
                SetValue(BundleProperty, value);
            }
        }

        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression",
                typeof(string),
                typeof(MacrosEditorControl),
                new PropertyMetadata(null, OnExpressionPropertyChanged));

        public string Expression
        {
            get
            {
                return (string)GetValue(ExpressionProperty);
            }
            set
            {
                SetValue(ExpressionProperty, value);
            }
        }

        [NotNull]
        private MacrosViewModel ViewModel
        {
            [DebuggerHidden]
            get
            {
                return _UIData;
            }
        }

        #endregion

        #region Public Events

        public event ExpressionChangedDelegate? ExpressionChanged;

        #endregion

        #region Methods

        [DebuggerStepThrough]
        private static void OnConfigurationPropertyChanged([NotNull] DependencyObject d, [NotNull] DependencyPropertyChangedEventArgs e)
        {
            ((MacrosEditorControl)d).OnConfigurationPropertyChanged();
        }

        [DebuggerStepThrough]
        private static void OnBundlePropertyChanged([NotNull] DependencyObject d, [NotNull] DependencyPropertyChangedEventArgs e)
        {
            ((MacrosEditorControl)d).OnBundlePropertyChanged();
        }

        private void OnExpressionChanged(string? oldValue, string? newValue)
        {
            var handler = ExpressionChanged;
            if (handler == null)
            {
                return;
            }
            handler(oldValue, newValue);
        }

        private bool SuppressExpressionChanged
        {
            [DebuggerHidden]
            get
            {
                return _suppressExpressionChanged;
            }
            [DebuggerHidden]
            set
            {
                _suppressExpressionChanged = value;
            }
        }

        /// <summary>
        /// While the flag is set, the change came from the view model and is not pushed back.
        /// Otherwise the new value goes into the view model through SetExpression.
        /// </summary>
        [DebuggerStepThrough]
        private static void OnExpressionPropertyChanged([NotNull] DependencyObject d, [NotNull] DependencyPropertyChangedEventArgs e)
        {
            MacrosEditorControl control = (MacrosEditorControl)d;
            if (control.SuppressExpressionChanged)
            {
                return;
            }
            control.OnExpressionPropertyChanged();
        }

        private void UpdateViewFromExpression()
        {
            expressionTextBox.Text = ViewModel.Expression;

            // Places the caret after the last character, so typing continues at the end.
            if (expressionTextBox.Text is not null)
            {
                expressionTextBox.CaretIndex = expressionTextBox.Text.Length;
            }

            // Selecting everything means the first keystroke replaces the whole expression.
            if (ViewModel.ShouldSelectAllOnShow)
            {
                Dispatcher.Invoke(() =>
                {
                    expressionTextBox.Focus();
                    expressionTextBox.SelectAll();
                });
            }

            // Multi-line mode gives a 96-unit tall, top-aligned box. Otherwise the box is a single
            // 24-unit line with centered text.
            if (ViewModel.IsMultiLine)
            {
                expressionTextBox.Height = 96;
                expressionTextBox.VerticalContentAlignment = VerticalAlignment.Top;
            }
            else
            {
                expressionTextBox.VerticalContentAlignment = VerticalAlignment.Center;
                expressionTextBox.Height = 24;
            }
        }

        /// <summary>
        /// Inserts the double-clicked macro's name at the caret, replacing any selected text, then
        /// puts the caret after the name. Example: text "A+B" with "B" selected (start 2, length 1)
        /// and macro "X" first gives "A+", then "A+X", with the caret at 3. SetCurrentValue changes
        /// Text without replacing a binding on it.
        /// </summary>
        private void Row_DoubleClick([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
        {
            var macroRow = (DataGridRow)sender;
            var currentMacro = (IMacro)macroRow.DataContext;
            var selectionStart = expressionTextBox.SelectionStart;
            var currentText = expressionTextBox.Text;
            if (!string.IsNullOrEmpty(expressionTextBox.SelectedText))
            {
                currentText = currentText.Remove(selectionStart, expressionTextBox.SelectionLength);
            }
            currentText = currentText.Insert(selectionStart, currentMacro.Name);
            expressionTextBox.SetCurrentValue(System.Windows.Controls.TextBox.TextProperty, currentText);
            expressionTextBox.SelectionStart = selectionStart + currentMacro.Name.Length;
            expressionTextBox.SelectionLength = 0;
            SetFocusToTextBox();
        }

        public void SetFocusToTextBox()
        {
            // Need to give the focus after the window is shown
            Dispatcher.Invoke(DispatcherPriority.Input, (Action)delegate
            {
                expressionTextBox.Focus();
            });
        }

        [DebuggerStepThrough]
        private void OnConfigurationPropertyChanged()
        {
            // A null configuration is ignored, leaving the view model and text box as they were.
            if (Configuration == null)
            {
                return;
            }
            // Loading comes first because UpdateViewFromExpression reads the newly loaded
            // expression and flags.
            ViewModel.LoadConfiguration(Configuration);
            UpdateViewFromExpression();
        }

        [DebuggerStepThrough]
        private void OnBundlePropertyChanged()
        {
            // Each bundle change replaces the grid's items with a freshly built source.
            macrosDataGrid.ItemsSource = SetupMacrosViewSource(Bundle!);
        }

        /// <summary>
        /// Returns the plain array when there are no macros or all of them share one group, so no
        /// group headers are shown. Otherwise it returns the array's default collection view
        /// grouped by Group, with the converter labelling null groups "Macros". Example: groups
        /// "Math", null and "Math" make two groups, giving "Math" and "Macros" headers. Groups null
        /// and null make one group, so the array is returned.
        /// </summary>
        private IEnumerable SetupMacrosViewSource(IMacroBundle bundle)
        {
            var macros = bundle!.Enumerate().ToArray();
            if (!macros.Any())
            {
                return macros;
            }

            // A null Group counts as the default group, matching the header the converter gives
            // it.
            var groups = macros.GroupBy(q => q.Group ?? DefaultMacroGroupName);
            if (groups.Count() <= 1)
            {
                return macros;
            }

            // A new array is built on each call, so its default view starts with no group
            // descriptions and the grouping is not added twice.
            var collectionViewSource = CollectionViewSource.GetDefaultView(macros);
            collectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription("Group", GroupValueConverter));
            return collectionViewSource;
        }

        /// <summary>
        /// Writes the new value into the Expression property with the flag raised, so
        /// OnExpressionPropertyChanged does not send it back through SetExpression. It then
        /// forwards the change to this control's subscribers.
        /// </summary>
        private void ViewModelOnExpressionChanged([CanBeNull] string oldValue, [CanBeNull] string newValue)
        {
            SuppressExpressionChanged = true;
            Expression = newValue;
            SuppressExpressionChanged = false;
            OnExpressionChanged(oldValue, newValue);
        }

        [DebuggerStepThrough]
        private void OnExpressionPropertyChanged()
        {
            ViewModel?.SetExpression(Expression);
        }

        #endregion
    }
}
