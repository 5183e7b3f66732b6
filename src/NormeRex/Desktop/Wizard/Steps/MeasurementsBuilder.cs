/*
 * Creates and prepares the matrix definitions used by the wizard's measurement step. BuildMatrix
 * makes a new matrix from a type, a detection technology and the matrices already present.
 * NextFreeId gives it an Id, and the highest trailing number in the names of same-type matrices
 * sets its display name. The two Build overloads pair matrices with a technology. One looks up the
 * technology by name for existing details and fills in units and the kinetic axis. The other
 * clones a type's predefined matrices with the technology's units and formatting.
 * GetOriginalUnits, which both overloads use, takes units from the technology record or from its
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public static partial class MeasurementsBuilder
    {
        /// <summary>
        /// Id and display number are counted independently: Id starts from the count of all field or
        /// all numeric matrices and skips Ids already in use, while the display number follows the
        /// highest trailing number among matrices of the same type, so after a deletion no Id is
        /// given twice and no higher display number is reused.
        /// </summary>
        public static MatrixDetails BuildMatrix(
            MatrixType type,
            ProtocolWizardSettingsTechnology technology,
            IReadOnlyCollection<MatrixDetails> existingMatrices)
        {
            // Example: existing Kinetics matrices named "Kinetic 1" and "Kinetic 3" make the new
            // name "Kinetic 4", because GetMeasurementCount returns the highest trailing number,
            // 3, not the count, 2.
            var matrix = new MatrixDetails
            {
                Id = GenerateMeasurementName(type, existingMatrices),
                Name = String.Format(
                    "{0} {1}",
                    GetMeasurementTypeDescription(type),
                    GetMeasurementCount(type, existingMatrices) + 1),
                Type = type,
                NumericalFormatting = new MatrixNumericalFormatting
                {
                    Type = technology.Formatting.ToAssayType(),
                    Precision = technology.Precision,
                },
                DetectionTechnologyName = technology.Name,
            };
            return matrix;
        }

        private static String GenerateMeasurementName(
            MatrixType type,
            IEnumerable<MatrixDetails> matrices)
        {
            // Field types draw Ids from the "Field" series, starting from the number of field
            // matrices plus one; every other type uses the "Raw" series, starting from the number
            // of numeric matrices plus one.
            if (type.IsField())
            {
                return NextFreeId(
                    "Field", matrices.Count(c => c.IsField()) + 1, matrices);
            }

            return NextFreeId(
                "Raw", matrices.Count(c => c.IsNumeric()) + 1, matrices);
        }

        private static String NextFreeId(
            string prefix,
            int number,
            IEnumerable<MatrixDetails> matrices)
        {
            // Used Ids are gathered once across all prefixes, so the loop only moves forward.
            // Example: Ids Raw1 and Raw3 with two numeric matrices start at Raw3, which is taken,
            // so the result is Raw4.
            var used = new HashSet<string>(matrices.Select(c => c.Id));
            var id = String.Format("{0}{1}", prefix, number);
            while (used.Contains(id))
            {
                number++;
                id = String.Format("{0}{1}", prefix, number);
            }

            return id;
        }

        private static string GetMeasurementTypeDescription(MatrixType type)
        {
            // Kinetics is shortened to "Kinetic"; any other type shows its enum member name.
            return type == MatrixType.Kinetics ? "Kinetic" : String.Format("{0}", type);
        }

        private static int GetMeasurementCount(
            MatrixType type,
            IEnumerable<MatrixDetails> matrices)
        {
            var inType = matrices.Where(c => c.Type == type).ToList();
            // Max throws on an empty sequence, so this check is needed; returning 0 makes the
            // first matrix of a type number 1.
            if (!inType.Any())
            {
                return 0;
            }

            return inType.Max(ParseTrailingNumber);
        }

        public static IEnumerable<MatrixWithDetectionTechnology> Build(
            IEnumerable<MatrixDetails> matrices,
            MeasurementsBuildOptions options,
            ProtocolWizardSettingsTechnology[] technologies)
        {
            // The iterator is lazy: matrices are changed only as the result is enumerated, and
            // again on each new enumeration.
            foreach (var matrix in matrices)
            {
                MarkKineticAxis(matrix, options);

                // Technology is null when no name matches ignoring case; GetOriginalUnits then
                // returns an empty string.
                var technology = FindTechnology(technologies, matrix.DetectionTechnologyName);
                // The "Other" check is an exact, case-sensitive match, and matrices that pass it
                // keep their current Units.
                if (!matrix.DetectionTechnologyName.Equals("Other")) 
                {
                    matrix.Units = GetOriginalUnits(technology);
                }

                yield return new MatrixWithDetectionTechnology
                {
                    Matrix = matrix,
                    Technology = technology,
                };
            }
        }

        private static void MarkKineticAxis(
            MatrixDetails matrix,
            MeasurementsBuildOptions options)
        {
            // Only kinetic matrices are changed; the Specified flag is set together with the axis,
            // which is Time when timestamps are included and Cycle otherwise.
            if (matrix.Type == MatrixType.Kinetics)
            {
                matrix.XAxisTypeSpecified = true;
                matrix.XAxisType = options.KineticsIncludeTimeStamp
                    ? AxisType.Time
                    : AxisType.Cycle;
            }
        }

        private static ProtocolWizardSettingsTechnology FindTechnology(
            ProtocolWizardSettingsTechnology[] technologies,
            string detectionTechnologyName)
        {
            var technology = technologies.FirstOrDefault(candidate =>
                string.Equals(
                    candidate.Name,
                    detectionTechnologyName,
                    StringComparison.OrdinalIgnoreCase));
            return technology;
        }

        public static IEnumerable<MatrixWithDetectionTechnology> Build(
            MeasurementsTypeDescription type,
            ProtocolWizardSettingsTechnology technology)
        {
            if (type.Measurements == null)
            {
                // A type without predefined measurements still yields one entry, with a null
                // Matrix, so the technology is still passed through.
                return new[]
                {
                    new MatrixWithDetectionTechnology
                    {
                        Matrix = null,
                        Technology = technology,
                    },
                };
            }

            // Select is deferred, so each enumeration clones the predefined matrices again; the
            // originals held by the description stay unchanged.
            return type.Measurements.Select(measurement => new MatrixWithDetectionTechnology
            {
                Matrix = UpdateMatrix(measurement, technology),
                Technology = technology,
            });
        }

        private static Matrix UpdateMatrix(
            Matrix matrix,
            ProtocolWizardSettingsTechnology technology)
        {
            var clone = ModelSerializer.Clone(matrix, false);
            clone.Units = GetOriginalUnits(technology);
            clone.NumericalFormatting = GetNumericalNumericalFormatting(technology);
            return clone;
        }

        private static MatrixNumericalFormatting GetNumericalNumericalFormatting(
            ProtocolWizardSettingsTechnology technology)
        {
            var formatting = technology != null
                ? technology.Formatting.ToAssayType()
                : default(MatrixNumericalFormattingType);
            // Without a technology the format falls back to the enum default and the precision to
            // 3.
            var precision = technology != null ? technology.Precision : (byte)3;
            return new MatrixNumericalFormatting
            {
                Type = formatting,
                Precision = precision,
            };
        }

        private static string GetOriginalUnits(ProtocolWizardSettingsTechnology technology)
        {
            if (technology == null)
            {
                return string.Empty;
            }

            // Units are chosen in this order: the technology's own Units, then the exact name
            // "Counts", then a suffix in parentheses at the end of the name. Example: "Absorbance
            // (OD)" gives "OD", while a name with text after the closing parenthesis gives an
            // empty string.
            if (!string.IsNullOrEmpty(technology.Units))
            {
                return technology.Units;
            }

            if (technology.Name.Equals("Counts"))
            {
                return technology.Name;
            }

            const string pattern = @"\((?<Units>[\w\- ]+)\)$";
            var match = Regex.Match(technology.Name, pattern);
            if (!match.Success)
            {
                return string.Empty;
            }

            return match.Groups["Units"].Value;
        }

        internal static int ParseTrailingNumber(MatrixDetails matrix)
        {
            // Example: "Kinetic 12" gives 12 and "Kinetic" gives 0; a digit run above int.MaxValue
            // makes int.Parse throw OverflowException.
            var matching = new Regex("[0-9]+$").Match(matrix.Name);
            if (!matching.Success)
            {
                return 0;
            }

            return int.Parse(matching.Value);
        }
    }

    public class MeasurementsBuildOptions
    {
        private bool kineticsIncludeTimeStamp;
        /// <summary>
        /// MarkKineticAxis reads this to give kinetic matrices a Time x axis instead of a Cycle
        /// one.
        /// </summary>
        public bool KineticsIncludeTimeStamp
        {
            get => kineticsIncludeTimeStamp;
            set => kineticsIncludeTimeStamp = value;
        }
    }
}
