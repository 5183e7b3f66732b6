using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using NormeRex.Data;
using NormeRex.Data.Xml;
using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.ExcelChartEditor.ViewModel
{
    /// <summary>
    /// ViewModel for customization to an Excel curve fit plot.
    /// </summary>
    public class ChartCustomizationViewModel : DataValidationViewModel, IEquatable<ChartCustomizationViewModel>
    {
        /// <summary>
        /// Error text for a non numeric value.
        /// </summary>
        private const string ERROR_MUST_BE_NUMERIC = "should be numeric";

        /// <summary>
        /// Error text for a positive non zero value.
        /// </summary>
        private const string ERROR_POSITIVE_VALUE_REQUIRED = "with a value greater than zero";

        /// <summary>
        /// Holds the MainViewModel.
        /// </summary>
        private readonly MainViewModel _mainViewModel;

        /// <summary>
        /// Holds the chart customization information.
        /// </summary>
        private readonly ChartCustomization _chartCustomization;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartCustomizationViewModel" /> class.
        /// </summary>
        /// <param name="chartCustomization">The chart customization definition that is being populated.</param>
        /// <param name="mainViewModel">The Main View Model.</param>
        /// <exception cref="ArgumentNullException">Throws if <see paramref="chartCustomization" /> or <see paramref="mainViewModel" /> is <see langword="null" />.</exception>
        public ChartCustomizationViewModel(ChartCustomization chartCustomization, MainViewModel mainViewModel)
            : base(mainViewModel.Container)
        {
            // The wrapped model is required, because every property getter and setter reads or
            // writes through it.
            if (chartCustomization == null)
            {
                throw new ArgumentNullException("chartCustomization");
            }

            this._chartCustomization = chartCustomization;

            // The main view model is kept for the log settings used in the units and range rules.
            this._mainViewModel = mainViewModel ?? throw new ArgumentNullException("mainViewModel");

            // Rules are registered last, after both fields are set, because they capture this
            // instance and read the main view model.
            this.AddValidationRules();
        }

        /// <summary>
        /// Gets associated chart customization information.
        /// </summary>
        public ChartCustomization ChartCustomization
        {
            get { return this._chartCustomization; }
        }

        /// <summary>
        /// Gets the rule map to allow unit tests to proceed correctly.
        /// </summary>
        internal Dictionary<string, NormeRex.PlugIns.Validation.DataErrorInfoBinder> RuleMap
        {
            // Exposes the base map unchanged; it adds no rules of its own.
            get { return base.RuleMap; }
        }

        /// <summary>
        /// Add the validation rules.
        /// </summary>
        private void AddValidationRules()
        {
            // Each property gets exactly one validator; the property expression names the rule so
            // the binding layer can find it by property name.
            this.AddRule(() => ChartWidth, new List<Func<string>> { ValidateWidth });
            this.AddRule(() => ChartHeight, new List<Func<string>> { ValidateHeight });
            this.AddRule(() => HorizontalAxisCrossesValue, new List<Func<string>> { ValidateHorizontalAxisCrossesValue });
            this.AddRule(() => VerticalAxisCrossesValue, new List<Func<string>> { ValidateVerticalAxisCrossesValue });
            this.AddRule(() => XAxisMajorUnits, new List<Func<string>> { ValidateXAxisMajorUnits });
            this.AddRule(() => XAxisMinorUnits, new List<Func<string>> { ValidateXAxisMinorUnits });
            this.AddRule(() => YAxisMajorUnits, new List<Func<string>> { ValidateYAxisMajorUnits });
            this.AddRule(() => YAxisMinorUnits, new List<Func<string>> { ValidateYAxisMinorUnits });
            // Each lambda reads the log flag when the rule runs, not when it is registered, so
            // switching an axis to logarithmic changes the result of later validation.
            this.AddRule(() => XAxisRangeMin, new List<Func<string>> { () => this.ValidateXAxisRangeMin(this._mainViewModel.XAxisLog) });
            this.AddRule(() => XAxisRangeMax, new List<Func<string>> { () => this.ValidateXAxisRangeMax(this._mainViewModel.XAxisLog) });
            this.AddRule(() => YAxisRangeMin, new List<Func<string>> { () => this.ValidateYAxisRangeMin(this._mainViewModel.YAxisLog) });
            this.AddRule(() => YAxisRangeMax, new List<Func<string>> { () => this.ValidateYAxisRangeMax(this._mainViewModel.YAxisLog) });
        }
        #region Validation

        /// <summary>
        /// Validate the value of <see cref="ChartWidth"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateWidth()
        {
            string message;
            // An empty string means valid; otherwise the message from the shared width or height
            // check is returned.
            return InternalValidateWidthOrHeight(true, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="ChartHeight"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateHeight()
        {
            string message;
            return InternalValidateWidthOrHeight(false, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="HorizontalAxisCrossesValue"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateHorizontalAxisCrossesValue()
        {
            string message;
            // Valid when the horizontal crosses setting is not Autozero, whatever the text.
            return InternalValidateHorizontalOrVerticalAxisCrossesValue(true, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="VerticalAxisCrossesValue"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateVerticalAxisCrossesValue()
        {
            string message;
            return InternalValidateHorizontalOrVerticalAxisCrossesValue(false, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="XAxisMajorUnits"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateXAxisMajorUnits()
        {
            string message;
            // The argument order is axis first, then major or minor.
            return InternalValidateAxisUnits(true, true, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="XAxisMinorUnits"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateXAxisMinorUnits()
        {
            string message;
            return InternalValidateAxisUnits(true, false, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="YAxisMajorUnits"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateYAxisMajorUnits()
        {
            string message;
            return InternalValidateAxisUnits(false, true, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="YAxisMinorUnits"/>
        /// </summary>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateYAxisMinorUnits()
        {
            string message;
            return InternalValidateAxisUnits(false, false, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="XAxisRangeMin"/>
        /// </summary>
        /// <param name="isAxisLog">Indicate that axis is set to logarithmic.</param>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateXAxisRangeMin(bool isAxisLog)
        {
            string message;
            // The argument order is axis, then max or min, then the log flag supplied by the
            // caller.
            return InternalValidateAxisRange(true, false, isAxisLog, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="XAxisRangeMax"/>
        /// </summary>
        /// <param name="isAxisLog">Indicate that axis is set to logarithmic.</param>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateXAxisRangeMax(bool isAxisLog)
        {
            string message;
            // Only the Max variants also compare against the matching Min value.
            return InternalValidateAxisRange(true, true, isAxisLog, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="YAxisRangeMin"/>
        /// </summary>
        /// <param name="isAxisLog">Indicate that axis is set to logarithmic.</param>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateYAxisRangeMin(bool isAxisLog)
        {
            string message;
            return InternalValidateAxisRange(false, false, isAxisLog, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate the value of <see cref="YAxisRangeMax"/>
        /// </summary>
        /// <param name="isAxisLog">Indicate that axis is set to logarithmic.</param>
        /// <returns>Empty string if value is valid</returns>
        public string ValidateYAxisRangeMax(bool isAxisLog)
        {
            string message;
            return InternalValidateAxisRange(false, true, isAxisLog, out message) ? string.Empty : message;
        }

        /// <summary>
        /// Validate a string to see if it is a valid number.
        /// </summary>
        /// <param name="testValue">The string value to test.</param>
        /// <param name="isPositiveValueRequired">if set to <see langword="true" /> then positive values are required.</param>
        /// <param name="numericValue">The numeric value of the string (if it is indeed a valid number).</param>
        /// <returns><see langword="true" /> if the passed string is numeric.</returns>
        private bool InternalValidateNumeric(string testValue, bool isPositiveValueRequired, out double numericValue)
        {
            // The out value is set before any return so callers always get an assigned value; a
            // failed TryParse overwrites it with 0.
            numericValue = double.MinValue;

            // Null, empty or white-space text counts as not numeric here. Every caller checks for
            // blank text first and treats blank as valid.
            if (string.IsNullOrWhiteSpace(testValue))
            {
                return false;
            }

            // The text is first translated from the current culture to invariant form and then
            // parsed with the invariant culture, so a user's local decimal separator is accepted.
            // NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding white
            // space, but no thousands separators; for example "1.5e3" gives 1500. When positive
            // values are required, zero fails as well as negatives.
            return ((double.TryParse(testValue.TranslateFromCurrentToInvariant(), NumberStyles.Float, CultureInfo.InvariantCulture, out numericValue)) &&
                            (!isPositiveValueRequired || (numericValue > 0)));

        }

        /// <summary>
        /// Validate the value of <see cref="ChartWidth"/> or <see cref="ChartHeight"/>
        /// </summary>
        /// <param name="isWidthRequired"><see langword="true" /> for Width, <see langword="false" /> for Height</param>
        /// <param name="validationMessage">The validation message (if any).</param>
        /// <returns><see langword="false" /> if invalid (setting the out parameter at the same time).</returns>
        /// <remarks>If <see paramref="isWidthRequired"/> is not <see langword="true"/> then the value of <see cref="ChartHeight"/> is validated instead.</remarks>
        private bool InternalValidateWidthOrHeight(bool isWidthRequired, out string validationMessage)
        {
            string testValue = isWidthRequired ? this.ChartWidth : this.ChartHeight;
            // A blank width or height is treated as valid and gets no message.
            if (!string.IsNullOrWhiteSpace(testValue))
            {
                int testValueNumeric;
                // A trailing "pt" is stripped before parsing, so "300pt" and "300pt " both parse
                // as 300 and "300" alone is accepted as well. Only whole numbers pass, so "12.5pt"
                // fails.
                if (!int.TryParse(testValue.TrimEnd().EndsWith("pt") ? testValue.TrimEnd().Remove(testValue.TrimEnd().Length - 2, 2) : testValue, out testValueNumeric))
                {
                    validationMessage = "Chart " + (!isWidthRequired ? "Height" : "Width") + " should be set in points (e.g. 300pt) or be a numeric value with a value greater than zero.";
                    return false;
                }
            }

            validationMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Validate the value of <see cref="HorizontalAxisCrossesValue"/> or <see cref="VerticalAxisCrossesValue"/>.
        /// </summary>
        /// <param name="checkHorizontalCrossesValue"><see langword="true" /> for Horizontal, <see langword="false" /> for Vertical.</param>
        /// <param name="validationMessage">The validation message (if any).</param>
        /// <returns><see langword="false" /> if invalid (setting the out parameter at the same time).</returns>
        private bool InternalValidateHorizontalOrVerticalAxisCrossesValue(bool checkHorizontalCrossesValue, out string validationMessage)
        {
            // The crosses value is checked only when its crosses setting is Autozero; with any
            // other setting any text is accepted, because the value is used only in Autozero mode.
            if (((checkHorizontalCrossesValue) && (this.HorizontalAxisCrosses == CurveFitAxisCrosses.AxisValue)) ||
                ((!checkHorizontalCrossesValue) && (this.VerticalAxisCrosses == CurveFitAxisCrosses.AxisValue)))
            {
                string testValue = checkHorizontalCrossesValue ? this.HorizontalAxisCrossesValue : this.VerticalAxisCrossesValue;
                // A blank crosses value is valid; any sign or zero is allowed, since positive
                // values are not required here.
                if (!string.IsNullOrWhiteSpace(testValue))
                {
                    double numericValue;
                    if (!this.InternalValidateNumeric(testValue, false, out numericValue))
                    {
                        validationMessage = string.Concat(checkHorizontalCrossesValue ? "Horizontal" : "Vertical", " Axis Crosses Value should be numeric.");
                        return false;
                    }
                }
            }


            validationMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Validate the value of <see cref="XAxisMajorUnits"/>, <see cref="XAxisMinorUnits"/>, <see cref="YAxisMajorUnits"/>, or <see cref="YAxisMinorUnits"/>.
        /// </summary>
        /// <param name="isXAxisRequired"><see langword="true" /> for X-Axis, <see langword="false" /> for Y-Axis.</param>
        /// <param name="isMajorRequired"><see langword="true" /> for Major, <see langword="false" /> for Minor.</param>
        /// <param name="validationMessage">The validation message (if any).</param>
        /// <returns><see langword="false" /> if invalid (setting the out parameter at the same time).</returns>
        private bool InternalValidateAxisUnits(bool isXAxisRequired, bool isMajorRequired, out string validationMessage)
        {
            validationMessage = string.Empty;
            var axis = isXAxisRequired ? "X" : "Y";
            var majorOrMinor = isMajorRequired ? "Major" : "Minor";
            var axisUnit = isXAxisRequired ? isMajorRequired ? this.XAxisMajorUnits : this.XAxisMinorUnits : isMajorRequired ? this.YAxisMajorUnits : this.YAxisMinorUnits;
            if (!string.IsNullOrWhiteSpace(axisUnit))
            {
                double userValue;
                // Units must parse to a value greater than zero on any axis, not only a
                // logarithmic one.
                if (!this.InternalValidateNumeric(axisUnit, true, out userValue))
                {
                    validationMessage = string.Concat(axis, " Axis ", majorOrMinor, " Units should be numeric with a value greater than zero.");
                    return false;
                }

                // Log mode and log base are read from the main view model each time, so the result
                // depends on the current axis settings and not on the state at construction.
                var axisInLogMode = isXAxisRequired ? this._mainViewModel.XAxisLog : this._mainViewModel.YAxisLog;
                var axisLogBaseValue = isXAxisRequired ? this._mainViewModel.XAxisLogBaseValue : this._mainViewModel.YAxisLogBaseValue;
                var logBaseValue = axisLogBaseValue;
                // On a logarithmic axis the unit may not be smaller than the log base: with base
                // 10, a unit of 5 fails while 10 or 100 pass.
                if (axisInLogMode && userValue < logBaseValue)
                {
                    validationMessage = string.Format("{0} Axis {1} Units for logarithmic axis should be greater or equal to {2} Axis Log Base value (current is {3})", axis, majorOrMinor, axis, logBaseValue);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validate the value of <see cref="XAxisRangeMin"/>, <see cref="XAxisRangeMax"/>, <see cref="YAxisRangeMin"/>, or <see cref="YAxisRangeMax"/>.
        /// </summary>
        /// <param name="isXAxisRequired"><see langword="true" /> for X-Axis, <see langword="false" /> for Y-Axis.</param>
        /// <param name="isMaxRequired"><see langword="true" /> for Max, <see langword="false" /> for Min.</param>
        /// <param name="isAxisLog">if set to <see langword="true" /> then the axis is a logarithmic axis.</param>
        /// <param name="validationMessage">The validation message (if any).</param>
        /// <returns><see langword="false" /> if invalid (setting the out parameter at the same time).</returns>
        private bool InternalValidateAxisRange(bool isXAxisRequired, bool isMaxRequired, bool isAxisLog, out string validationMessage)
        {
            var axis = isXAxisRequired ? "X" : "Y";
            var minOrMax = isMaxRequired ? "Max" : "Min";
            string testValue = isXAxisRequired ? (isMaxRequired ? this.XAxisRangeMax : this.XAxisRangeMin) : (isMaxRequired ? this.YAxisRangeMax : this.YAxisRangeMin);

            validationMessage = string.Empty;
            if (!string.IsNullOrWhiteSpace(testValue))
            {
                double numericValue;
                // Positive values are required only when the axis is logarithmic; on a linear axis
                // 0 or -5 pass, on a logarithmic axis 0 fails.
                if (!this.InternalValidateNumeric(testValue, isAxisLog, out numericValue))
                {
                    validationMessage = string.Concat(axis, " Axis Range ", minOrMax, " should be numeric with a value greater than zero for a logarithmic axis.");
                    return false;
                }
            }

            // The min-versus-max cross-check runs only in the Max rule, so an inverted range is
            // reported against Max and never against Min.
            if (isMaxRequired)
            {
                string testMinValue = isXAxisRequired ? this.XAxisRangeMin : this.YAxisRangeMin;
                double numericMinValue;
                double numericMaxValue;
                // The cross-check runs only when both ends are present and numeric; if either is
                // blank or unparsable it is skipped, and that end's own check reports it instead.
                // Positive values are not required here, since log positivity is handled above.
                if (!string.IsNullOrEmpty(testMinValue) && !string.IsNullOrEmpty(testValue) && this.InternalValidateNumeric(testMinValue, false, out numericMinValue) && this.InternalValidateNumeric(testValue, false, out numericMaxValue))
                {
                    // Equal ends also fail: min 10 with max 10 is rejected, as is min 10 with max
                    // 5; min 10 with max 10.5 passes.
                    if (numericMinValue >= numericMaxValue)
                    {
                        validationMessage = string.Concat(axis, " Axis Range Max value should be greater than ", axis, " Axis Range Min value.");
                        return false;
                    }
                }
            }


            return true;
        }

        #endregion

        #region ChartCustomization Properties

        /// <summary>
        /// Gets or sets a value indicating the vertical axis crosses setting for the curve fit.
        /// </summary>
        /// <value>The setting of <see cref="CurveFitAxisCrosses"/>.</value>
        public CurveFitAxisCrosses VerticalAxisCrosses
        {
            get { return this.ChartCustomization.VerticalAxisCrosses; }
            // Every value setter writes to the wrapped model first and then raises the change, so
            // listeners and validation see the new value.
            set { this.ChartCustomization.VerticalAxisCrosses = value; RaisePropertyChanged("VerticalAxisCrosses"); }
        }

        /// <summary>
        /// Gets or sets the vertical axis crosses value.
        /// This value is used only when <see cref="VerticalAxisCrosses"/> is set to <see cref="CurveFitAxisCrosses.AxisValue"/>
        /// </summary>
        /// <value>The value for the vertical axis where it meets the horizontal axis. Default is 0 (normal rectangular axis).</value>
        public string VerticalAxisCrossesValue
        {
            get { return this.ChartCustomization.VerticalAxisCrossesValue; }
            set { this.ChartCustomization.VerticalAxisCrossesValue = value; RaisePropertyChanged("VerticalAxisCrossesValue"); }
        }

        /// <summary>
        /// Gets or sets a value indicating the horizontal axis crosses setting for the curve fit.
        /// </summary>
        /// <value>The setting of <see cref="CurveFitAxisCrosses"/>.</value>
        public CurveFitAxisCrosses HorizontalAxisCrosses
        {
            get { return this.ChartCustomization.HorizontalAxisCrosses; }
            set { this.ChartCustomization.HorizontalAxisCrosses = value; RaisePropertyChanged("HorizontalAxisCrosses"); }
        }

        /// <summary>
        /// Gets or sets the horizontal axis crosses value.
        /// This value is used only when <see cref="HorizontalAxisCrosses"/> is set to <see cref="CurveFitAxisCrosses.AxisValue"/>
        /// </summary>
        /// <value>The value for the horizontal axis where it meets the vertical axis. Default is 0.
        /// </value>
        public string HorizontalAxisCrossesValue
        {
            get { return this.ChartCustomization.HorizontalAxisCrossesValue; }
            set { this.ChartCustomization.HorizontalAxisCrossesValue = value; RaisePropertyChanged("HorizontalAxisCrossesValue"); }
        }

        /// <summary>
        /// Gets or sets the X axis major units.
        /// </summary>
        /// <value>The major unit for the plot X axis.</value>
        public string XAxisMajorUnits
        {
            get { return this.ChartCustomization.XAxisMajorUnits; }
            set { this.ChartCustomization.XAxisMajorUnits = value; RaisePropertyChanged("XAxisMajorUnits"); }
        }

        /// <summary>
        /// Gets or sets the X axis minor units.
        /// </summary>
        /// <value>The minor unit for the plot X axis.</value>
        public string XAxisMinorUnits
        {
            get { return this.ChartCustomization.XAxisMinorUnits; }
            set { this.ChartCustomization.XAxisMinorUnits = value; RaisePropertyChanged("XAxisMinorUnits"); }
        }

        /// <summary>
        /// Gets or sets the X axis number format.
        /// </summary>
        /// <value>The number format for the plot X axis.</value>
        public string XAxisNumberFormat
        {
            get { return this.ChartCustomization.XAxisNumberFormat; }
            set { this.ChartCustomization.XAxisNumberFormat = value; RaisePropertyChanged("XAxisNumberFormat"); }
        }

        /// <summary>
        /// Gets or sets the Y axis major units.
        /// </summary>
        /// <value>The major unit for the plot Y axis.</value>
        public string YAxisMajorUnits
        {
            get { return this.ChartCustomization.YAxisMajorUnits; }
            set { this.ChartCustomization.YAxisMajorUnits = value; RaisePropertyChanged("YAxisMajorUnits"); }
        }

        /// <summary>
        /// Gets or sets the Y axis minor units.
        /// </summary>
        /// <value>The minor unit for the plot Y axis.</value>
        public string YAxisMinorUnits
        {
            get { return this.ChartCustomization.YAxisMinorUnits; }
            set { this.ChartCustomization.YAxisMinorUnits = value; RaisePropertyChanged("YAxisMinorUnits"); }
        }

        /// <summary>
        /// Gets or sets the Y axis number format.
        /// </summary>
        /// <value>The number format for the plot Y axis.</value>
        public string YAxisNumberFormat
        {
            get { return this.ChartCustomization.YAxisNumberFormat; }
            set { this.ChartCustomization.YAxisNumberFormat = value; RaisePropertyChanged("YAxisNumberFormat"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show legends for the plot.
        /// </summary>
        /// <value><c>true</c> if show legends; otherwise, <c>false</c>.</value>
        public bool ShowLegends
        {
            get { return this.ChartCustomization.ShowLegends; }
            set { this.ChartCustomization.ShowLegends = value; RaisePropertyChanged("ShowLegends"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show title for the plot.
        /// </summary>
        /// <value><c>true</c> if show title; otherwise, <c>false</c>.</value>
        public bool ShowTitle
        {
            get { return this.ChartCustomization.ShowTitle; }
            set { this.ChartCustomization.ShowTitle = value; RaisePropertyChanged("ShowTitle"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show X axis title for the plot.
        /// </summary>
        /// <value><c>true</c> if show X axis title; otherwise, <c>false</c>.</value>
        public bool ShowXAxisTitle
        {
            get { return this.ChartCustomization.ShowXAxisTitle; }
            set { this.ChartCustomization.ShowXAxisTitle = value; RaisePropertyChanged("ShowXAxisTitle"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show Y axis title for the plot.
        /// </summary>
        /// <value><c>true</c> if show Y axis title; otherwise, <c>false</c>.</value>
        public bool ShowYAxisTitle
        {
            get { return this.ChartCustomization.ShowYAxisTitle; }
            set { this.ChartCustomization.ShowYAxisTitle = value; RaisePropertyChanged("ShowYAxisTitle"); }
        }

        /// <summary>
        /// Gets or sets the width of the chart.
        /// </summary>
        /// <value>The width of the chart.</value>
        public string ChartWidth
        {
            get { return this.ChartCustomization.ChartWidth; }
            set { this.ChartCustomization.ChartWidth = value; RaisePropertyChanged("ChartWidth"); }
        }

        /// <summary>
        /// Gets or sets the height of the chart.
        /// </summary>
        /// <value>The height of the chart.</value>
        public string ChartHeight
        {
            get { return this.ChartCustomization.ChartHeight; }
            set { this.ChartCustomization.ChartHeight = value; RaisePropertyChanged("ChartHeight"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show X scale for the plot.
        /// </summary>
        /// <value><c>true</c> if show X scale; otherwise, <c>false</c>.</value>
        public bool ShowXAxisScale
        {
            get { return this.ChartCustomization.ShowXAxisScale; }
            set { this.ChartCustomization.ShowXAxisScale = value; RaisePropertyChanged("ShowXAxisScale"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show Y scale for the plot.
        /// </summary>
        /// <value><c>true</c> if show Y scale; otherwise, <c>false</c>.</value>
        public bool ShowYAxisScale
        {
            get { return this.ChartCustomization.ShowYAxisScale; }
            set { this.ChartCustomization.ShowYAxisScale = value; RaisePropertyChanged("ShowYAxisScale"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show vertical (X axis) major grid lines for the plot.
        /// </summary>
        /// <value><c>true</c> if show X axis major axis grid lines; otherwise, <c>false</c>.</value>
        public bool ShowVerticalGridLinesMajor
        {
            get { return this.ChartCustomization.ShowVerticalGridLinesMajor; }
            set { this.ChartCustomization.ShowVerticalGridLinesMajor = value; RaisePropertyChanged("ShowVerticalGridLinesMajor"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show vertical (X axis) minor grid lines for the plot.
        /// </summary>
        /// <value><c>true</c> if show X axis minor grid lines; otherwise, <c>false</c>.</value>
        public bool ShowVerticalGridLinesMinor
        {
            get { return this.ChartCustomization.ShowVerticalGridLinesMinor; }
            set { this.ChartCustomization.ShowVerticalGridLinesMinor = value; RaisePropertyChanged("ShowVerticalGridLinesMinor"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show horizontal (Y axis) major grid lines for the plot.
        /// </summary>
        /// <value><c>true</c> if show Y axis major axis grid lines; otherwise, <c>false</c>.</value>
        public bool ShowHorizontalGridLinesMajor
        {
            get { return this.ChartCustomization.ShowHorizontalGridLinesMajor; }
            set { this.ChartCustomization.ShowHorizontalGridLinesMajor = value; RaisePropertyChanged("ShowHorizontalGridLinesMajor"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show horizontal (Y axis) minor grid lines for the plot.
        /// </summary>
        /// <value><c>true</c> if show Y axis minor grid lines; otherwise, <c>false</c>.</value>
        public bool ShowHorizontalGridLinesMinor
        {
            get { return this.ChartCustomization.ShowHorizontalGridLinesMinor; }
            set { this.ChartCustomization.ShowHorizontalGridLinesMinor = value; RaisePropertyChanged("ShowHorizontalGridLinesMinor"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show border (which is the box around the graph).
        /// </summary>
        /// <value><c>true</c> if show border; otherwise, <c>false</c>.</value>
        public bool ShowBorder
        {
            get { return this.ChartCustomization.ShowBorder; }
            set { this.ChartCustomization.ShowBorder = value; RaisePropertyChanged("ShowBorder"); }
        }

        /// <summary>
        /// Gets or sets the X axis range minimum.
        /// </summary>
        /// <value>The X axis range minimum.</value>
        public string XAxisRangeMin
        {
            get { return this.ChartCustomization.XAxisRangeMin; }
            // Changing Min also raises Max, because the Max rule compares against Min and must be
            // re-evaluated; without it a stale range error would stay on Max.
            set { this.ChartCustomization.XAxisRangeMin = value; RaisePropertyChanged("XAxisRangeMin"); RaisePropertyChanged("XAxisRangeMax"); }
        }

        /// <summary>
        /// Gets or sets the X axis range maximum.
        /// </summary>
        /// <value>The X axis range maximum.</value>
        public string XAxisRangeMax
        {
            get { return this.ChartCustomization.XAxisRangeMax; }
            // Max also raises Min so both fields refresh together when the range changes.
            set { this.ChartCustomization.XAxisRangeMax = value; RaisePropertyChanged("XAxisRangeMax"); RaisePropertyChanged("XAxisRangeMin"); }
        }

        /// <summary>
        /// Gets or sets the Y axis range minimum.
        /// </summary>
        /// <value>The Y axis range minimum.</value>
        public string YAxisRangeMin
        {
            get { return this.ChartCustomization.YAxisRangeMin; }
            // Changing Min also raises Max so the Y range cross-check on Max is re-evaluated.
            set { this.ChartCustomization.YAxisRangeMin = value; RaisePropertyChanged("YAxisRangeMin"); RaisePropertyChanged("YAxisRangeMax"); }
        }

        /// <summary>
        /// Gets or sets the Y axis range maximum.
        /// </summary>
        /// <value>The Y axis range maximum.</value>
        public string YAxisRangeMax
        {
            get { return this.ChartCustomization.YAxisRangeMax; }
            // Max also raises Min so both Y range fields refresh together.
            set { this.ChartCustomization.YAxisRangeMax = value; RaisePropertyChanged("YAxisRangeMax"); RaisePropertyChanged("YAxisRangeMin"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="VerticalAxisCrosses"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="VerticalAxisCrosses"/> is specified; otherwise, <c>false</c>.</value>
        public bool VerticalAxisCrossesSpecified
        {
            get { return this.ChartCustomization.VerticalAxisCrossesSpecified; }
            // The specified flags write straight through to the model and raise no change
            // notification, unlike the value properties.
            set { this.ChartCustomization.VerticalAxisCrossesSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="HorizontalAxisCrosses"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="HorizontalAxisCrosses"/> is specified; otherwise, <c>false</c>.</value>
        public bool HorizontalAxisCrossesSpecified
        {
            get { return this.ChartCustomization.HorizontalAxisCrossesSpecified; }
            set { this.ChartCustomization.HorizontalAxisCrossesSpecified = value; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowLegends"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowLegends"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowLegendsSpecified
        {
            get { return this.ChartCustomization.ShowLegendsSpecified; }
            set { this.ChartCustomization.ShowLegendsSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowTitle"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowTitle"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowTitleSpecified
        {
            get { return this.ChartCustomization.ShowTitleSpecified; }
            set { this.ChartCustomization.ShowTitleSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowXAxisTitle"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowXAxisTitle"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowXAxisTitleSpecified
        {
            get { return this.ChartCustomization.ShowXAxisTitleSpecified; }
            set { this.ChartCustomization.ShowXAxisTitleSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowYAxisTitle"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowYAxisTitle"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowYAxisTitleSpecified
        {
            get { return this.ChartCustomization.ShowYAxisTitleSpecified; }
            set { this.ChartCustomization.ShowYAxisTitleSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowXAxisScale"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowXAxisScale"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowXAxisScaleSpecified
        {
            get { return this.ChartCustomization.ShowXAxisScaleSpecified; }
            set { this.ChartCustomization.ShowXAxisScaleSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowYAxisScale"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowYAxisScale"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowYAxisScaleSpecified
        {
            get { return this.ChartCustomization.ShowYAxisScaleSpecified; }
            set { this.ChartCustomization.ShowYAxisScaleSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowVerticalGridLinesMajor"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowVerticalGridLinesMajor"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowVerticalGridLinesMajorSpecified
        {
            get { return this.ChartCustomization.ShowVerticalGridLinesMajorSpecified; }
            set { this.ChartCustomization.ShowVerticalGridLinesMajorSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowVerticalGridLinesMinor"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowVerticalGridLinesMinor"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowVerticalGridLinesMinorSpecified
        {
            get { return this.ChartCustomization.ShowVerticalGridLinesMinorSpecified; }
            set { this.ChartCustomization.ShowVerticalGridLinesMinorSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowHorizontalGridLinesMajor"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowHorizontalGridLinesMajor"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowHorizontalGridLinesMajorSpecified
        {
            get { return this.ChartCustomization.ShowHorizontalGridLinesMajorSpecified; }
            set { this.ChartCustomization.ShowHorizontalGridLinesMajorSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowHorizontalGridLinesMinor"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowHorizontalGridLinesMinor"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowHorizontalGridLinesMinorSpecified
        {
            get { return this.ChartCustomization.ShowHorizontalGridLinesMinorSpecified; }
            set { this.ChartCustomization.ShowHorizontalGridLinesMinorSpecified = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="ShowBorder"/> property is specified.
        /// </summary>
        /// <value><c>true</c> if <see cref="ShowBorder"/> is specified; otherwise, <c>false</c>.</value>
        public bool ShowBorderSpecified
        {
            get { return this.ChartCustomization.ShowBorderSpecified; }
            set { this.ChartCustomization.ShowBorderSpecified = value; }
        }

        #endregion

        #region IEquatable<> implementation

        /// <summary>
        /// Does value equality.
        /// </summary>
        /// <param name="other">The other <see cref="ChartCustomizationViewModel"/> to compare with.</param>
        /// <returns><see langword="true" /> if they are the same.</returns>
        public bool Equals(ChartCustomizationViewModel other)
        {
            // A null argument is never equal.
            if (other == null)
            {
                return false;
            }

            // The same instance is equal without the reflection walk.
            if (ReferenceEquals(this, other))
            {
                return true;
            }


            // Only public instance properties declared on this class whose type is a value type or
            // string take part, and any name ending in "Specified" is dropped. So the
            // ChartCustomization property, the internal RuleMap and the specified flags never
            // affect equality; a new property of another reference type would be ignored too.
            var propertyNames = this.GetType()
                .GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
                .Where(property => property.PropertyType.IsValueType || (property.PropertyType.Name.Equals("String")))
                .Select(property => property.Name).Where(name => !name.EndsWith("Specified")).ToArray();

            // Comparison is by the collected property names only, so two view models wrapping
            // different ChartCustomization instances are equal when those values match.
            return this.AreEqual(other, propertyNames);
        }


        #endregion


    }
}
