namespace NormeRex.Desktop.QualityControl.Wizard.Models {
    using GalaSoft.MvvmLight;

    /// <summary>
    /// Both fields are set once in the constructor, so the instance never changes and raises no
    /// property notifications.
    /// </summary>
    public class StandardDeviationLimit : ViewModelBase {
        private readonly string name;
        private readonly double value;

        public StandardDeviationLimit(string name, double value) {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string Name {
            get { return name; }
        }

        /// <summary>
        /// Gets the value (affects the limits).
        /// </summary>
        public double Value {
            get { return value; }
        }
    }
}
