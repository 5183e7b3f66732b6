/*
 * Shows a heatmap colour legend: a gradient bar built from the scaler for the current scale type
 * and function, labels for the minimum and maximum that can be clicked to edit them inline, a
 * dropdown to pick the scale function, and a toggle for auto-scaling. OnApplyTemplate looks up the
 * named template parts, copies the current property values into them and hooks their handlers.
 * After that, the property-changed callbacks keep those parts in step, and each one does nothing
 * for a part the template lacks. In an edit, a label click calls BeginEdit and sets edit mode.
 * Enter or Done calls EndEdit with a TryApply predicate that checks the value against the other
 * bound. Escape or Cancel puts back the current value and then takes the same Done path.
 */
namespace NormeRex.Desktop.Analysis.Controls
{
    using NormeRex.Data;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Xml;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using Syncfusion.Windows.Shared;

    /// <summary>
    /// These parts are looked up by name in OnApplyTemplate and every one is optional.
    /// FunctionCollectionControl is read as a Selector, so an ItemsControl that is not a Selector
    /// leaves the function list unwired. The ToggleButton declared for MaximumEditDoneButton is
    /// read as a ButtonBase, which a ToggleButton derives from.
    /// </summary>
    [TemplatePart(Name = "FunctionDropdownToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "AdjustButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "MinimumEditBox", Type = typeof(DoubleTextBox))]
    [TemplatePart(Name = "FunctionCollectionControl", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "VerticalGradientShape", Type = typeof(Shape))]
    [TemplatePart(Name = "HorizontalPanel", Type = typeof(Panel))]
    [TemplatePart(Name = "VerticalPanel", Type = typeof(Panel))]
    [TemplatePart(Name = "MaximumEditDoneButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "MaximumEditCancelButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "MinimumEditCancelButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "LegendMaximumTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "LegendMinimumTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "MinimumEditDoneButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "MaximumEditBox", Type = typeof(DoubleTextBox))]
    [TemplatePart(Name = "HorizontalGradientShape", Type = typeof(Shape))]
    public class HeatmapScaleControl : Control
    {
        /// <summary>
        /// Lower bound shown in the minimum label, with a default of 0. Its callback sets the
        /// label's text and hides the label when the value is infinite.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty;

        public static readonly DependencyProperty MaximumProperty;

        /// <summary>
        /// Numeric format string for both labels, with a default of "F2". For example, 3.14159
        /// shows as "3.14", or "3,14" where the current culture uses a decimal comma.
        /// </summary>
        public static readonly DependencyProperty LegendStringFormatProperty;

        /// <summary>
        /// Scale type passed to the colour scaler. A change rebuilds both gradient brushes.
        /// </summary>
        public static readonly DependencyProperty TypeProperty;

        public static readonly DependencyProperty FunctionProperty;

        public static readonly DependencyProperty OrientationProperty;

        public static readonly DependencyProperty ScaleWidthProperty;

        /// <summary>
        /// Bubbling routed event, raised each time the adjust toggle becomes checked.
        /// </summary>
        public static readonly RoutedEvent AdjustButtonClickEvent;

        /// <summary>
        /// Run with a null parameter right after AdjustButtonClick, and only when CanExecute(null)
        /// returns true.
        /// </summary>
        public static readonly DependencyProperty AdjustCommandProperty;

        /// <summary>
        /// Kept equal to the adjust toggle's checked state in both directions: the callback pushes
        /// it to the toggle, and the toggle's Checked and Unchecked handlers push it back.
        /// </summary>
        public static readonly DependencyProperty AutoScaleProperty;

        private const Visibility HiddenControlsVisibility = Visibility.Collapsed;

        /// <summary>
        /// One list shared by all instances. Its order sets the selector's indices, and Function
        /// maps to SelectedIndex through FindIndex, so a function that is not in the list gives -1
        /// and clears the selection.
        /// </summary>
        private static readonly List<ScaleFunctionItem> _scaleFunctions;

        /// <summary>
        /// Set while Function is being copied into SelectedIndex. OnFunctionSelectionChanged then
        /// ignores the event that copy raises, so it neither writes Function back nor closes the
        /// dropdown.
        /// </summary>
        private bool _isUpdatingSelection;
        private Shape _horizontalGradientShape;
        private Shape _verticalGradientShape;
        private Panel _horizontalPanel;
        private Panel _verticalPanel;
        private Selector _functionSelector;
        private ToggleButton _functionDropdownToggle;
        private ToggleButton _adjustButton;
        private TextBlock _legendMinimumTextBlock;
        private DoubleTextBox _minimumEditBox;
        private ButtonBase _minimumEditDoneButton;
        private ButtonBase _minimumEditCancelButton;
        private TextBlock _legendMaximumTextBlock;
        private DoubleTextBox _maximumEditBox;
        private ButtonBase _maximumEditDoneButton;
        private ButtonBase _maximumEditCancelButton;
        /// <summary>
        /// Written only through IsInEditMode. Its true value blocks a second label click, so only
        /// one bound is edited at a time.
        /// </summary>
        private bool _isInEditMode;

        /// <summary>
        /// Restarted on each mouse-leave of the function toggle or list. Its Elapsed handler
        /// decides whether to close the dropdown.
        /// </summary>
        private readonly DelayOperationEngine _delayEngine;

        /// <summary>
        /// One entry of the function list. Tip holds the text to show and Path holds WPF path
        /// markup sketching the curve. For Linear, that markup is one straight line from (0,1) to
        /// (1,0).
        /// </summary>
        private class ScaleFunctionItem
        {
            public ScaleFunctionItem(MatrixViewHeatMapScaleFunction function, string tip, string path)
            {
                Tip = tip;
                Path = path;
                Function = function;
            }

            public MatrixViewHeatMapScaleFunction Function { get; private set; }
            public string Tip { get; private set; }
            public string Path { get; private set; }
        }

        /// <summary>
        /// Registers the dependency properties with their defaults: bounds 0, format "F2", type
        /// DataPoint, function Linear, horizontal orientation and AutoScale false. Overriding
        /// DefaultStyleKey makes the control take the default style keyed by its own type.
        /// </summary>
        static HeatmapScaleControl()
        {
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(HeatmapScaleControl), new PropertyMetadata(0d, MinimumChangedCallback));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(HeatmapScaleControl), new PropertyMetadata(0d, MaximumChangedCallback));
            LegendStringFormatProperty = DependencyProperty.Register("LegendStringFormat", typeof(string), typeof(HeatmapScaleControl), new PropertyMetadata("F2", LegendStringFormatChangedCallback));
            // Unlike the other properties, Type has no named callback. Its lambda only rebuilds
            // the gradients.
            TypeProperty = DependencyProperty.Register("Type", typeof(HeatmapSettings.ScaleType), typeof(HeatmapScaleControl), new PropertyMetadata(HeatmapSettings.ScaleType.DataPoint, (d, e) => ((HeatmapScaleControl)d).UpdateGradients()));
            FunctionProperty = DependencyProperty.Register("Function", typeof(MatrixViewHeatMapScaleFunction), typeof(HeatmapScaleControl), new PropertyMetadata(MatrixViewHeatMapScaleFunction.Linear, FunctionChangedCallback));
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(HeatmapScaleControl), new PropertyMetadata(Orientation.Horizontal, OrientationChangedCallback));
            ScaleWidthProperty = DependencyProperty.Register("ScaleWidth", typeof(double), typeof(HeatmapScaleControl), new PropertyMetadata(0d));
            AdjustButtonClickEvent = EventManager.RegisterRoutedEvent("AdjustButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HeatmapScaleControl));
            AdjustCommandProperty = DependencyProperty.Register("AdjustCommand", typeof(ICommand), typeof(HeatmapScaleControl), new PropertyMetadata(default(ICommand)));
            AutoScaleProperty = DependencyProperty.Register("AutoScale", typeof(bool), typeof(HeatmapScaleControl), new PropertyMetadata(false, AutoScaleChangedCallback));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeatmapScaleControl), new FrameworkPropertyMetadata(typeof(HeatmapScaleControl)));
            // The Log10 entry joins move, line and cubic-curve commands into one path string. The
            // concatenation has no effect beyond building that string.
            _scaleFunctions = new List<ScaleFunctionItem>
            {
                new ScaleFunctionItem(MatrixViewHeatMapScaleFunction.Linear, "Linear scale", "M 0,1 " + "1,0"),
                new ScaleFunctionItem(MatrixViewHeatMapScaleFunction.Log10, "Log10 scale", "M 0,6.21 " + "0.01,3 " + "C 0.1,2 1,1 " + "2,0.7 " + "L 3,0.53 " + "L 6,0.21")
            };
        }

        public HeatmapScaleControl()
        {
            // Each instance has its own delay engine. It is subscribed here because the handler
            // reads this instance's template parts.
            _delayEngine = new DelayOperationEngine(800d);
            _delayEngine.Elapsed += OnDelayElapsed;
        }

        /// <summary>
        /// Before the template is applied the label is null and nothing happens here;
        /// OnApplyTemplate later formats the Minimum value it reads then. Negative or positive
        /// infinity collapses the label. NaN is not infinite, so it stays visible as the culture's
        /// NaN symbol.
        /// </summary>
        private static void MinimumChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HeatmapScaleControl)d;
            if (control._legendMinimumTextBlock != null)
            {
                var value = (double)e.NewValue;
                control._legendMinimumTextBlock.Text = value.ToString(control.LegendStringFormat, CultureInfo.CurrentCulture);
                control._legendMinimumTextBlock.Visibility = double.IsInfinity(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private static void MaximumChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HeatmapScaleControl)d;
            if (control._legendMaximumTextBlock != null)
            {
                var value = (double)e.NewValue;
                control._legendMaximumTextBlock.Text = value.ToString(control.LegendStringFormat, CultureInfo.CurrentCulture);
                control._legendMaximumTextBlock.Visibility = double.IsInfinity(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Re-formats both labels with the new format but leaves their visibility alone, because
        /// visibility depends only on whether the value is infinite.
        /// </summary>
        private static void LegendStringFormatChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HeatmapScaleControl)d;
            if (control._legendMinimumTextBlock != null)
            {
                control._legendMinimumTextBlock.Text = control.Minimum.ToString(control.LegendStringFormat, CultureInfo.CurrentCulture);
            }

            if (control._legendMaximumTextBlock != null)
            {
                control._legendMaximumTextBlock.Text = control.Maximum.ToString(control.LegendStringFormat, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Copies the new function into the selector under the re-entry guard, then rebuilds the
        /// gradients. The gradients are rebuilt even when there is no selector.
        /// </summary>
        private static void FunctionChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HeatmapScaleControl)d;
            if (control._functionSelector != null)
            {
                control._isUpdatingSelection = true;
                // Gives -1, which clears the selection, if the function is missing from
                // _scaleFunctions.
                control._functionSelector.SelectedIndex = _scaleFunctions.FindIndex(cf => cf.Function == control.Function);
                control._isUpdatingSelection = false;
            }

            control.UpdateGradients();
        }

        private static void OrientationChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HeatmapScaleControl)d).UpdatePanelsVisibility();
        }

        /// <summary>
        /// Changing IsChecked here fires the toggle's Checked or Unchecked handler. So setting
        /// AutoScale to true from outside also raises AdjustButtonClick and runs AdjustCommand. The
        /// handler's SetCurrentValue writes the same value, so the change does not loop.
        /// </summary>
        private static void AutoScaleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HeatmapScaleControl)d;
            if (control._adjustButton != null)
            {
                control._adjustButton.IsChecked = (bool)e.NewValue;
            }
        }

        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }

            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }

            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        public string LegendStringFormat
        {
            get
            {
                return (string)GetValue(LegendStringFormatProperty);
            }

            set
            {
                SetValue(LegendStringFormatProperty, value);
            }
        }

        public HeatmapSettings.ScaleType Type
        {
            get
            {
                return (HeatmapSettings.ScaleType)GetValue(TypeProperty);
            }

            set
            {
                SetValue(TypeProperty, value);
            }
        }

        public MatrixViewHeatMapScaleFunction Function
        {
            get
            {
                return (MatrixViewHeatMapScaleFunction)GetValue(FunctionProperty);
            }

            set
            {
                SetValue(FunctionProperty, value);
            }
        }

        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }

            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        public double ScaleWidth
        {
            get
            {
                return (double)GetValue(ScaleWidthProperty);
            }

            set
            {
                SetValue(ScaleWidthProperty, value);
            }
        }

        public event RoutedEventHandler AdjustButtonClick
        {
            add
            {
                AddHandler(AdjustButtonClickEvent, value);
            }

            remove
            {
                RemoveHandler(AdjustButtonClickEvent, value);
            }
        }

        public ICommand AdjustCommand
        {
            get
            {
                return (ICommand)GetValue(AdjustCommandProperty);
            }

            set
            {
                SetValue(AdjustCommandProperty, value);
            }
        }

        public bool AutoScale
        {
            get
            {
                return (bool)GetValue(AutoScaleProperty);
            }

            set
            {
                SetValue(AutoScaleProperty, value);
            }
        }

        /// <summary>
        /// The setter turns off both toggles and both labels while an edit is open. A disabled
        /// label gets no mouse clicks, on top of the guard in the label click handlers. Every part
        /// is null-checked, so this is safe to set before the template is applied.
        /// </summary>
        private bool IsInEditMode
        {
            get
            {
                return _isInEditMode;
            }

            set
            {
                _isInEditMode = value;

                if (_adjustButton != null)
                {
                    _adjustButton.IsEnabled = !_isInEditMode;
                }

                if (_functionDropdownToggle != null)
                {
                    _functionDropdownToggle.IsEnabled = !_isInEditMode;
                }

                if (_legendMinimumTextBlock != null)
                {
                    _legendMinimumTextBlock.IsEnabled = !_isInEditMode;
                }

                if (_legendMaximumTextBlock != null)
                {
                    _legendMaximumTextBlock.IsEnabled = !_isInEditMode;
                }
            }
        }

        /// <summary>
        /// Closes the dropdown only when the pointer is over neither the list nor the toggle.
        /// Moving from the toggle into the list within the delay therefore keeps it open. The close
        /// is queued on the control's dispatcher, so the toggle is changed on that thread whichever
        /// thread raised Elapsed.
        /// </summary>
        private void OnDelayElapsed(object state)
        {
            if (_functionDropdownToggle != null)
            {
                if (_functionSelector != null)
                {
                    if (!_functionSelector.IsMouseOver)
                    {
                        if (!_functionDropdownToggle.IsMouseOver)
                        {
                            Dispatcher.BeginInvoke(new Action(CloseFunctionDropdown));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Can run again when the template is replaced. For several parts, the handlers are taken
        /// off the old element before its field is overwritten, so events are not handled twice.
        /// The order matters: gradients are rebuilt once the shapes are found, and panel visibility
        /// is set last.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _horizontalGradientShape = GetTemplateChild("HorizontalGradientShape") as Shape;

            _verticalGradientShape = GetTemplateChild("VerticalGradientShape") as Shape;
            // Has to come after both shape fields are assigned, because UpdateGradient skips a
            // null shape.
            UpdateGradients();

            _horizontalPanel = GetTemplateChild("HorizontalPanel") as Panel;
            _verticalPanel = GetTemplateChild("VerticalPanel") as Panel;

            _legendMinimumTextBlock = GetTemplateChild("LegendMinimumTextBlock") as System.Windows.Controls.TextBlock;

            if (_legendMinimumTextBlock != null)
            {
                // Sets the label's first state from the current Minimum, since
                // MinimumChangedCallback had no label to update before this.
                _legendMinimumTextBlock.Visibility = double.IsInfinity(Minimum) ? Visibility.Collapsed : Visibility.Visible;
                _legendMinimumTextBlock.Text = Minimum.ToString(LegendStringFormat, CultureInfo.CurrentCulture);
                _legendMinimumTextBlock.MouseLeftButtonDown += OnLegendMinimumClick;
            }

            _legendMaximumTextBlock = GetTemplateChild("LegendMaximumTextBlock") as System.Windows.Controls.TextBlock;

            if (_legendMaximumTextBlock != null)
            {
                _legendMaximumTextBlock.Visibility = double.IsInfinity(Maximum) ? Visibility.Collapsed : Visibility.Visible;
                _legendMaximumTextBlock.Text = Maximum.ToString(LegendStringFormat, CultureInfo.CurrentCulture);
                _legendMaximumTextBlock.MouseLeftButtonDown += OnLegendMaximumClick;
            }

            if (_functionSelector != null)
            {
                _functionSelector.SelectionChanged -= OnFunctionSelectionChanged;
            }

            _functionSelector = GetTemplateChild("FunctionCollectionControl") as Selector;

            if (_functionSelector != null)
            {
                // SelectedIndex is set before SelectionChanged is subscribed. The first selection
                // therefore neither writes Function nor closes the dropdown.
                _functionSelector.ItemsSource = _scaleFunctions;
                _functionSelector.SelectedIndex = _scaleFunctions.FindIndex(cf => cf.Function == Function);
                _functionSelector.SelectionChanged += OnFunctionSelectionChanged;
                _functionSelector.MouseLeave += OnFunctionControlsMouseLeave;
            }

            if (_functionDropdownToggle != null)
            {
                _functionDropdownToggle.MouseLeave -= OnFunctionControlsMouseLeave;
            }

            _functionDropdownToggle = GetTemplateChild("FunctionDropdownToggle") as ToggleButton;

            if (_functionDropdownToggle != null)
            {
                _functionDropdownToggle.MouseLeave += OnFunctionControlsMouseLeave;
            }

            if (_adjustButton != null)
            {
                _adjustButton.Checked -= OnAdjustButtonChecked;
                _adjustButton.Unchecked -= OnAdjustButtonUnchecked;
            }

            _adjustButton = GetTemplateChild("AdjustButton") as ToggleButton;

            if (_adjustButton != null)
            {
                // IsChecked is set before Checked is subscribed. Copying AutoScale true at startup
                // therefore raises no AdjustButtonClick and runs no command.
                _adjustButton.IsChecked = AutoScale;
                _adjustButton.Checked += OnAdjustButtonChecked;
                _adjustButton.Unchecked += OnAdjustButtonUnchecked;
            }

            if (_minimumEditBox != null)
            {
                _minimumEditBox.PreviewKeyDown -= OnMinimumEditBoxPreviewKeyDown;
            }

            _minimumEditBox = GetTemplateChild("MinimumEditBox") as DoubleTextBox;

            if (_minimumEditBox != null)
            {
                // The edit boxes start Hidden, which keeps their layout space. The Done and Cancel
                // buttons start Collapsed. EndEdit later collapses the box.
                _minimumEditBox.Visibility = Visibility.Hidden;
                _minimumEditBox.PreviewKeyDown += OnMinimumEditBoxPreviewKeyDown;
            }

            if (_maximumEditBox != null)
            {
                _maximumEditBox.PreviewKeyDown -= OnMaximumEditBoxPreviewKeyDown;
            }

            _maximumEditBox = GetTemplateChild("MaximumEditBox") as DoubleTextBox;

            if (_maximumEditBox != null)
            {
                _maximumEditBox.Visibility = Visibility.Hidden;
                _maximumEditBox.PreviewKeyDown += OnMaximumEditBoxPreviewKeyDown;
            }

            if (_minimumEditDoneButton != null)
            {
                _minimumEditDoneButton.Click -= OnMinimumEditDoneButtonClick;
            }

            _minimumEditDoneButton = GetTemplateChild("MinimumEditDoneButton") as ButtonBase;

            if (_minimumEditDoneButton != null)
            {
                _minimumEditDoneButton.Click += OnMinimumEditDoneButtonClick;
                _minimumEditDoneButton.Visibility = Visibility.Collapsed;
            }

            if (_maximumEditDoneButton != null)
            {
                _maximumEditDoneButton.Click -= OnMaximumEditDoneButtonClick;
            }

            _maximumEditDoneButton = GetTemplateChild("MaximumEditDoneButton") as ButtonBase;

            if (_maximumEditDoneButton != null)
            {
                _maximumEditDoneButton.Click += OnMaximumEditDoneButtonClick;
                _maximumEditDoneButton.Visibility = Visibility.Collapsed;
            }

            if (_minimumEditCancelButton != null)
            {
                _minimumEditCancelButton.Click -= OnMinimumCancelButtonClick;
            }

            _minimumEditCancelButton = GetTemplateChild("MinimumEditCancelButton") as ButtonBase;

            if (_minimumEditCancelButton != null)
            {
                _minimumEditCancelButton.Visibility = Visibility.Collapsed;
                _minimumEditCancelButton.Click += OnMinimumCancelButtonClick;
            }

            if (_maximumEditCancelButton != null)
            {
                _maximumEditCancelButton.Click -= OnMaximumCancelButtonClick;
            }

            _maximumEditCancelButton = GetTemplateChild("MaximumEditCancelButton") as ButtonBase;

            if (_maximumEditCancelButton != null)
            {
                _maximumEditCancelButton.Visibility = Visibility.Collapsed;
                _maximumEditCancelButton.Click += OnMaximumCancelButtonClick;
            }

            // Applied last, once both panel fields exist, so the panel for the current Orientation
            // is the one shown.
            UpdatePanelsVisibility();
        }

        /// <summary>
        /// Enter commits through the Done path and Escape cancels through the Cancel path. The key
        /// event is not marked handled.
        /// </summary>
        private void OnMaximumEditBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                OnMaximumEditDoneButtonClick(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                OnMaximumCancelButtonClick(sender, e);
            }
        }

        private void OnMinimumEditBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                OnMinimumEditDoneButtonClick(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                OnMinimumCancelButtonClick(sender, e);
            }
        }

        private void OnFunctionControlsMouseLeave(object sender, MouseEventArgs e)
        {
            // Each leave starts the delay over again, so only the last leave in a burst leads to
            // the hover check.
            _delayEngine.Restart(null);
        }

        private void OnAdjustButtonChecked(object sender, RoutedEventArgs e)
        {
            // SetCurrentValue is used instead of the setter, so a binding on AutoScale is kept
            // rather than replaced by a local value.
            SetCurrentValue(AutoScaleProperty, true);

            RaiseEvent(new RoutedEventArgs(AdjustButtonClickEvent, this));

            if (AdjustCommand != null)
            {
                if(AdjustCommand.CanExecute(null))
                {
                    AdjustCommand.Execute(null);
                }
            }
        }

        private void OnAdjustButtonUnchecked(object sender, RoutedEventArgs e)
        {
            SetCurrentValue(AutoScaleProperty, false);
        }

        /// <summary>
        /// Fills the editor with the current Minimum and swaps it in for the label. Edit mode is
        /// set after BeginEdit, which disables the label and the toggles.
        /// </summary>
        private void OnLegendMinimumClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsInEditMode)
            {
                BeginEdit(_minimumEditDoneButton, _minimumEditCancelButton, _legendMinimumTextBlock, _minimumEditBox, Minimum);
                IsInEditMode = true;
            }
        }

        private void OnLegendMaximumClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsInEditMode)
            {
                BeginEdit(_maximumEditDoneButton, _maximumEditCancelButton, _legendMaximumTextBlock, _maximumEditBox, Maximum);
                IsInEditMode = true;
            }
        }

        /// <summary>
        /// Puts the box back to the current Minimum and then commits through the normal Done path.
        /// That path goes through TryApplyMinimum, so Cancel also unchecks the adjust toggle and
        /// sets AutoScale to false. If Minimum already exceeds Maximum, the check fails and the
        /// editor stays open.
        /// </summary>
        private void OnMinimumCancelButtonClick(object sender, RoutedEventArgs e)
        {
            _minimumEditBox.Value = Minimum;
            OnMinimumEditDoneButtonClick(_minimumEditDoneButton, null);
        }

        private void OnMaximumCancelButtonClick(object sender, RoutedEventArgs e)
        {
            _maximumEditBox.Value = Maximum;
            OnMaximumEditDoneButtonClick(_maximumEditDoneButton, null);
        }

        /// <summary>
        /// Passes the bound-specific check as a predicate, so EndEdit serves both bounds.
        /// TryApplyMinimum also clears edit mode on success.
        /// </summary>
        private void OnMinimumEditDoneButtonClick(object sender, RoutedEventArgs e)
        {
            Predicate<double?> validationProc = TryApplyMinimum;
            EndEdit(_minimumEditDoneButton, _minimumEditCancelButton, _legendMinimumTextBlock, _minimumEditBox, validationProc);
        }

        private void OnMaximumEditDoneButtonClick(object sender, RoutedEventArgs e)
        {
            Predicate<double?> validationProc = TryApplyMaximum;
            EndEdit(_maximumEditDoneButton, _maximumEditCancelButton, _legendMaximumTextBlock, _maximumEditBox, validationProc);
        }

        /// <summary>
        /// Builds a popup that is not attached to the tree, placed 4 units above the top of the
        /// edit box, and drives it with one storyboard that lasts 3 seconds. The box's background
        /// fades from half-transparent red to fully transparent red over the first 2 seconds. The
        /// message stays fully opaque for 1 second, fades over the next 2 seconds, and the popup
        /// closes at 3 seconds. The end values are held, so the box's background stays transparent
        /// afterwards.
        /// </summary>
        private static void ShowValidationError(DoubleTextBox editBox, string message)
        {
            var border = new Border()
            {
                Background = new SolidColorBrush(Color.FromArgb(128, 255, 0, 0)),
                BorderThickness = new Thickness(0.5),
                BorderBrush = new SolidColorBrush(Color.FromArgb(192, 255, 0, 0)),
                Child = new TextBlock()
                {
                    Text = message,
                    Foreground = Brushes.White
                }
            };

            var popup = new Popup()
            {
                AllowsTransparency = true,
                VerticalOffset = -4,
                Child = border,
                Placement = PlacementMode.Top,
                PlacementTarget = editBox
            };

            var storyboard = new Storyboard
            {
                Children = new TimelineCollection()
                {
                    new ColorAnimation(Color.FromArgb(128, 255, 0, 0), Color.FromArgb(0, 255, 0, 0), new Duration(TimeSpan.FromSeconds(2))){ EasingFunction = new QuadraticEase() },
                    new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(2))){ BeginTime = TimeSpan.FromSeconds(1) },
                    new BooleanAnimationUsingKeyFrames()
                    {
                         Duration = new Duration(TimeSpan.FromSeconds(3)),
                         KeyFrames = new BooleanKeyFrameCollection
                         {
                             new DiscreteBooleanKeyFrame(true, KeyTime.FromPercent(0)),

                             new DiscreteBooleanKeyFrame(false, KeyTime.FromPercent(1))
                         }
                    }
                }
            };

            // This child has no target of its own, so it acts on the element passed to Begin, the
            // edit box, and animates the colour of its Background brush.
            Storyboard.SetTargetProperty(storyboard.Children[0], new PropertyPath("Background.(SolidColorBrush.Color)"));

            Storyboard.SetTarget(storyboard.Children[1], popup.Child);
            Storyboard.SetTargetProperty(storyboard.Children[1], new PropertyPath("Opacity"));

            Storyboard.SetTarget(storyboard.Children[2], popup);
            Storyboard.SetTargetProperty(storyboard.Children[2], new PropertyPath("IsOpen"));

            // Puts a fresh brush on the box for the first animation to recolour, so its starting
            // value becomes the red in the animation.
            editBox.Background = new SolidColorBrush(Colors.White);
            storyboard.Begin(editBox);
        }

        /// <summary>
        /// Shows the editor with the given value and focuses it. It also collapses the label and
        /// shows the Done and Cancel buttons. Each part is optional, so the same code serves either
        /// bound.
        /// </summary>
        private static void BeginEdit(ButtonBase doneButton,
            ButtonBase cancelButton, TextBlock legendTextBlock,
            DoubleTextBox editBox, double value)
            {

            if (editBox != null)
            {
                editBox.Visibility = Visibility.Visible;
                editBox.Value = value;
                editBox.Focus();
            }

            if (legendTextBlock != null)
            {
                legendTextBlock.Visibility = Visibility.Collapsed;
            }

            if (doneButton != null)
            {
                doneButton.Visibility = Visibility.Visible;
            }

            if (cancelButton != null)
            {
                cancelButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs the predicate on the box's value. If the predicate fails, it returns at once,
        /// leaving the editor, buttons and edit mode as they were. Only the predicate applies the
        /// value and clears edit mode. On success, it swaps the label back in and moves focus to
        /// it.
        /// </summary>
        private static void EndEdit(ButtonBase doneButton,
            ButtonBase cancelButton, TextBlock legendTextBlock,
            DoubleTextBox editBox, Predicate<double?> validationProc)
        {
            if (editBox != null)
            {
                // The value is a nullable double. An empty box gives null, which both TryApply
                // methods reject.
                if (!validationProc(editBox.Value))
                {
                    return;
                }

                editBox.Visibility = Visibility.Collapsed;
            }

            if (legendTextBlock != null)
            {
                legendTextBlock.Visibility = Visibility.Visible;
                legendTextBlock.Focus();
            }

            if (doneButton != null)
            {
                doneButton.Visibility = Visibility.Collapsed;
            }

            if (cancelButton != null)
            {
                cancelButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A pick by the user writes Function. That runs FunctionChangedCallback, which sets the
        /// same index under the guard and rebuilds the gradients. The dropdown then closes.
        /// </summary>
        private void OnFunctionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdatingSelection)
            {
                return;
            }

            if (_functionSelector.SelectedIndex > -1)
            {
                Function = _scaleFunctions[_functionSelector.SelectedIndex].Function;
            }

            if (_functionDropdownToggle != null)
            {
                _functionDropdownToggle.IsChecked = false;
            }
        }

        /// <summary>
        /// For a Horizontal or Vertical Orientation, exactly one of the two panels is visible.
        /// </summary>
        private void UpdatePanelsVisibility()
        {
            if (_horizontalPanel != null)
            {
                _horizontalPanel.Visibility = Orientation == Orientation.Horizontal ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_verticalPanel != null)
            {
                _verticalPanel.Visibility = Orientation == Orientation.Vertical ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Both shapes are rebuilt whatever the Orientation is, so switching Orientation only swaps
        /// panel visibility and needs no rebuild.
        /// </summary>
        private void UpdateGradients()
        {
            UpdateGradient(_horizontalGradientShape, Orientation.Horizontal, Type, Function);
            UpdateGradient(_verticalGradientShape, Orientation.Vertical, Type, Function);
        }

        /// <summary>
        /// Horizontal brushes run left to right, from (0,0) to (1,0). Vertical brushes run bottom
        /// to top, from (0,1) to (0,0), so the low end of the scale is at the bottom.
        /// </summary>
        private static void UpdateGradient(Shape shape, Orientation orientation,
            HeatmapSettings.ScaleType scaleType,
            MatrixViewHeatMapScaleFunction function)
        {
            if (shape == null)
            {
                return;
            }

            var brush = new LinearGradientBrush
            {
                StartPoint = new Point(0, orientation == Orientation.Horizontal ? 0 : 1),
                EndPoint = new Point(orientation == Orientation.Horizontal ? 1 : 0, 0)
            };

            // The steps are 0, 0.05, ... and the limit is 1.01 rather than 1, so the last step is
            // kept even when adding 0.05 repeatedly lands slightly above or below 1.0. The next
            // step, about 1.05, stops the loop, giving 21 stops.
            for (double predefinedOffset = 0; predefinedOffset < 1.01; predefinedOffset += 0.05)
            {
                // The scaler for this type and function maps each fractional position to a colour.
                // ConvertColorType turns that colour into the WPF Color a GradientStop needs.
                var gradientStrip = HeatmapSettings.ColorScaleMapperBase.GetScaler(scaleType, function).Convert(predefinedOffset);
                brush.GradientStops.Add(new GradientStop(ColorsHelper.ConvertColorType(gradientStrip), predefinedOffset));
            }

            shape.Fill = brush;
        }

        /// <summary>
        /// Reached through the dispatcher from OnDelayElapsed, which has already checked that the
        /// toggle exists.
        /// </summary>
        private void CloseFunctionDropdown()
        {
            _functionDropdownToggle.IsChecked = false;
        }

        /// <summary>
        /// Rejects an empty value or one above Maximum; a value equal to Maximum is allowed. With
        /// Maximum 10, 10 is accepted and 10.5 shows the popup. Minimum is set before EndEdit shows
        /// the label, so the label already has its new text. Unchecking the adjust toggle sets
        /// AutoScale to false, so a bound typed by hand turns auto-scaling off.
        /// </summary>
        private bool TryApplyMinimum(double? value)
        {
            if (!value.HasValue || value > Maximum)
            {
                ShowValidationError(_minimumEditBox,
                    "Minimum value must be less than Maximum.");
                return false;
            }

            Minimum = value.Value;

            IsInEditMode = false;

            if (_adjustButton != null)
            {
                _adjustButton.IsChecked = false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors TryApplyMinimum. It rejects an empty value or one below Minimum, and a value
        /// equal to Minimum is allowed. With Minimum 2, 1.5 is refused and 2 is accepted. Applying
        /// a value ends edit mode and turns off the adjust toggle, and with it AutoScale.
        /// </summary>
        private bool TryApplyMaximum(double? value)
        {
            if (!value.HasValue || value < Minimum)
            {
                ShowValidationError(_maximumEditBox,
                    "Maximum value must be greater than Minimum.");
                return false;
            }

            Maximum = value.Value;

            IsInEditMode = false;

            if (_adjustButton != null)
            {
                _adjustButton.IsChecked = false;
            }

            return true;
        }
    }
}
