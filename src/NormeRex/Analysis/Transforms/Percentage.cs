namespace NormeRex.Analysis.Transforms
{
    using System.Collections.Generic;
    using Data.Pmc;
    using Data.Xml;

    /// <summary>
    /// The percentage transform.
    /// </summary>
    public sealed class Percentage : ForEachPositionTransformBase
    {
        #region Private fields

        private double p0;
        private double p100;
        private double @base;
        private double factor;
        private TransformSettingsPercentage transformSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public Percentage(Transform transform, PlugIns.ITransformContext transformContext) : base(transform, transformContext) {}

        #endregion

        #region Private properties

        /// <summary>
        /// Gets or sets the base value.
        /// </summary>
        private double Base
        {
            get { return this.@base; }
            set { this.@base = value; }
        }

        /// <summary>
        /// Gets or sets the factor.
        /// </summary>
        private double Factor
        {
            get { return this.factor; }
            set { this.factor = value; }
        }

        /// <summary>
        /// Gets or sets the transform settings.
        /// </summary>
        private TransformSettingsPercentage TransformSettings
        {
            get { return this.transformSettings; }
            set { this.transformSettings = value; }
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Gets a value indicating whether the current data flow must traverse the entire hierarchy.
        /// </summary>
        protected override bool FlagCascade
        {
            // Always true, so this transform processes the full hierarchy rather than one level.
            get { return true; }
        }

        /// <summary>
        /// Calculates the percentage value at each position.
        /// </summary>
        protected override PointBase CalculatePoint(PointBase point, IPosition position, int zPositionIndex)
        {
            var input = this.GetVariable(point, position);
            var result = this.CalculatePercentage(input.Value);

            this.CurrentLog.Write(string.Format("Input value = {0}, Percentage = {1}", input.Value, result));

            return new Point1D<double>(result);
        }

        /// <summary>
        /// Converts a value to a percentage relative to the P0 and P100 values.
        /// </summary>
        private double CalculatePercentage(double value)
        {
            // Both Base and Factor are set only in ValidateSettings, so validation has to run
            // before any point is calculated. Values outside the P0 to P100 range come out below 0
            // or above 100 and are not clamped.
            return (value - this.Base) * this.Factor;
        }

        /// <summary>
        /// Validates the input of this transform.
        /// </summary>
        protected override bool ValidateSettings(out string error)
        {
            // Fail if the settings are of unexpected type
            if (!this.ValidateSettingsOfType<TransformSettingsPercentage>(out error))
                return false;

            // Retrieve the transform settings
            this.TransformSettings = this.Transform.Settings?.Item as TransformSettingsPercentage;

            if (this.TransformSettings == null)
            {
                error = "The percentage settings are not specified.";
                return false;
            }

            // Get the values for p0 and p100
            if (!this.tryEvaluateP0(out error) || !this.tryEvaluateP100(out error))
                return false;

            // Calculate the base and factor value.
            this.Base = this.p0;
            // Maps P0 to 0 and P100 to 100, e.g. P0 = 20 and P100 = 70 give a factor of 2, so an
            // input of 45 becomes 50. If P0 equals P100 the division is by zero and the factor is
            // infinite or NaN, and the check does not stop that case.
            this.Factor = 100f / (this.p100 - this.p0);

            return true;
        }

        /// <summary>
        /// Tries to evaluate the P0 value.
        /// </summary>
        private bool tryEvaluateP0(out string error)
        {
            // Writes straight into the p0 field through the out parameter. The field is read later
            // by the Base setup and by the settings log.
            return this.tryEvaluateP(this.TransformSettings.P0, nameof(TransformSettings.P0), out this.p0, out error);
        }

        /// <summary>
        /// Tries to evaluate the P100 value.
        /// </summary>
        private bool tryEvaluateP100(out string error)
        {
            return this.tryEvaluateP(this.TransformSettings.P100, nameof(TransformSettings.P100), out this.p100, out error);
        }

        /// <summary>
        /// Tries to evaluate a number from the transform settings.
        /// </summary>
        private bool tryEvaluateP(string toEvaluate, string parameterName, out double result, out string error)
        {
            // Parses the expression with the current culture's number format, so the same settings
            // text can give different values or fail on machines with other regional settings.
            var message = this.GetEvaluator().TryEvaluateInCurrentCulture(toEvaluate, out result);

            // A non-empty message is the only sign of failure here, and the evaluator's own text
            // is appended to the error.
            if (!string.IsNullOrEmpty(message))
            {
                error = $"The specified {parameterName} value was not recognized as a valid number. " + message;
                return false;
            }
            else
            {
                error = null;
                return true;
            }
        }

        /// <summary>
        /// Enumerates the transform settings for logging purposes.
        /// </summary>
        protected override IEnumerable<string> EnumerateTransformSettings()
        {
            // Shows the expression as entered next to its evaluated number, so this must only be
            // enumerated after a successful validation.
            yield return $"P0: {this.TransformSettings.P0} = {this.p0}";
            yield return $"P100: {this.TransformSettings.P100} = {this.p100}";
        }

        /// <summary>
        /// Gets the excluded results settings for a specific transform.
        /// </summary>
        protected override TransformSettingsExcludedResults GetExcludedResults()
        {
            // Reads Settings without a null check, unlike ValidateSettings, which uses the
            // null-conditional operator.
            if (this.Transform.Settings.ExcludedResultsSpecified)
            {
                return this.Transform.Settings.ExcludedResults;
            }
            else
            {
                return TransformSettingsExcludedResults.None;
            }
        }

        #endregion
    }
}
