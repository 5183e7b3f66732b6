/*
 * Parses an operation title cell into its full text, detection technology and measurement type,
 * and gives the result value equality. TryParse matches the title against NamePattern, then
 * converts the technology and type captures to enum values. Any failure leaves details null and
 * returns false. Equality, hashing and both operators compare the same three fields.
 */
using System;
using System.Text.RegularExpressions;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx {
    internal class OperationDetails : IEquatable<OperationDetails> {
        /// <summary>
        /// Anchored only at the start, so trailing text is allowed. The pattern is an optional
        /// "Filter " prefix, the technology word, optional extra words or parentheses, a hyphen, an
        /// optional Plate, Well or Stacker, then the type and an optional count such as "(2)".
        /// </summary>
        private const string NamePattern = @"^(?:(Filter) )?(?<technology>[\w]+)([\w\(\)\s]+)?-(Plate|Well|Stacker)?\s*(?<type>Spectrum|EndPoint|Scan|Z-Focus Scan|Kinetics)(\s*\(\d+\))?";

        public string Name { get; }

        public DetectionTechnology Technology { get; }

        public MeasurementType Type { get; }

        public OperationDetails(string name, DetectionTechnology technology, MeasurementType type) {
            Name = name;
            Technology = technology;
            Type = type;
        }

        public static bool TryParse(string cellValue, out OperationDetails details) {
            details = null;

            // A null cellValue makes Regex.Match throw instead of returning false.
            Match match = Regex.Match(cellValue, NamePattern);

            if (!match.Success) {
                return false;
            }

            if (!TryParseDetectionTechnology(match.Groups["technology"].Value, out DetectionTechnology technology) ||
                    !TryParseOperationType(match.Groups["type"].Value, out MeasurementType type)) {
                return false;
            }

            // Name keeps the whole cell text, including anything outside the match, so titles that
            // differ only in trailing text are different operations.
            string name = cellValue;
            details = new OperationDetails(name, technology, type);

            return true;
        }

        private static bool TryParseOperationType(string stringValue, out MeasurementType type) {
            // This is checked before Enum.TryParse because the hyphen and space in "Z-Focus Scan"
            // cannot parse as an enum name.
            if (stringValue.Equals("Z-Focus Scan", StringComparison.CurrentCultureIgnoreCase)) {
                type = MeasurementType.ZFocusScan;
                return true;
            }

            return Enum.TryParse(stringValue, true, out type);
        }

        private static bool TryParseDetectionTechnology(string techString, out DetectionTechnology technology) {
            // Enum.TryParse ignores case here and also accepts numeric strings, even values
            // outside the defined members.
            return Enum.TryParse(techString, true, out technology);
        }

        public bool Equals(OperationDetails other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Name == other.Name && Technology == other.Technology && Type == other.Type;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, null)) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }
            // Requires an exact runtime type match, so a derived instance never equals a base one.
            if (obj.GetType() != GetType()) {
                return false;
            }

            return Equals((OperationDetails)obj);
        }

        public override int GetHashCode() {
            int hashCode;
            unchecked {
                // Combines the same fields Equals compares with multiply-and-xor; unchecked lets
                // the multiplication wrap instead of throwing.
                hashCode = Name != null ? Name.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (int)Technology;
                hashCode = (hashCode * 397) ^ (int)Type;
            }

            return hashCode;
        }

        public static bool operator ==(OperationDetails left, OperationDetails right) {
            // Static object.Equals handles a null on either side before calling the virtual
            // Equals.
            return Equals(left, right);
        }

        public static bool operator !=(OperationDetails left, OperationDetails right) {
            return !Equals(left, right);
        }
    }
}
