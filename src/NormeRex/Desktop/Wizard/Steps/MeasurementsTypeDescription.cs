/*
 * Immutable pairing of a display description with an optional array of predefined matrices. A null
 * array marks a type without predefined matrices, which the second Build overload turns into one
 * entry with a null Matrix.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MeasurementsTypeDescription
    {
        private readonly string description;
        private readonly Matrix[] measurements;

        public MeasurementsTypeDescription(
            string description,
            Matrix[] measurements)
        {
            this.description = description;
            this.measurements = measurements;
        }

        /// <summary>
        /// A type with no predefined measurements.
        /// </summary>
        public MeasurementsTypeDescription(string description)
            : this(description, null)
        {
        }

        public string Description
        {
            get => description;
        }

        /// <summary>
        /// The stored array itself is returned, not a copy.
        /// </summary>
        public Matrix[] Measurements
        {
            get => measurements;
        }
    }
}
