/*
 * Maps numerical-formatting settings and their type enums between the matrix form,
 * MatrixNumericalFormatting, and three other forms: NumericalFormatting,
 * ObservationSettingsNumericalFormatting and the ProtocolWizardSettingsTechnologyFormatting enum.
 * Whole-object conversions copy Precision unchanged and send Type through the per-enum switch
 * methods below, so adding a formatting type means updating every switch. Each switch maps
 * DecimalPlaces, SignificantFigures and Scientific by name and sends any other value, including
 * All, to the target's All. Converting a matrix formatting into NumericalFormatting yields no
 * object when it equals the cached formatting, and the reverse conversions that check for null
 * turn a null input into the default.
 */
namespace NormeRex.Data.Xml {

    public  static class NumericalFormattingExtensions
    {
        /// <summary>
        /// Converts <see cref="MatrixNumericalFormatting"/> to <see cref="NumericalFormatting"/>
        /// </summary>
        public static NumericalFormatting Convert(this MatrixNumericalFormatting numericalFormatting)
        {
            // The comparison goes through the equality checker in Accessors against the formatting
            // held in MatrixNumericalFormattingCache, so a formatting that matches the cached one
            // is caught even when it is a different instance.
            if (Accessors.MatrixNumericalFormattingEqualityChecker.AreEqual(numericalFormatting, Accessors.MatrixNumericalFormattingCache.CachedFormatting))
            {
                // The reverse Convert tests NumericalFormatting with is null, so it is a reference
                // type and this returns null, the same value as DefaultNumericalFormatting;
                // callers must accept a null result.
                return default;
            }
            else
            {
                // Precision is copied as is and Type goes through ToMtaType; for example
                // Scientific with Precision 3 becomes Scientific with Precision 3, and the reverse
                // Convert restores the same pair.
                return new NumericalFormatting
                {
                    Type = ToMtaType(numericalFormatting.Type),
                    Precision = numericalFormatting.Precision
                };
            }
        }

        /// <summary>
        /// Converts <see cref="NumericalFormatting"/> to <see cref="MatrixNumericalFormatting"/>
        /// </summary>
        public static MatrixNumericalFormatting Convert(this NumericalFormatting numericalFormatting)
        {
            // A null input short-circuits to the default, so the null produced by the forward
            // Convert for a cached formatting can be passed back in without any member being read.
            if (numericalFormatting is null)
            {
                return default;
            }
            else
            {
                return new MatrixNumericalFormatting
                {
                    Type = ToAssayType(numericalFormatting.Type),
                    Precision = numericalFormatting.Precision
                };
            }
        }

        /// <summary>
        /// Converts <see cref="ObservationSettingsNumericalFormatting"/> to <see cref="MatrixNumericalFormatting"/>
        /// </summary>
        public static MatrixNumericalFormatting ToAssay(this ObservationSettingsNumericalFormatting numericalFormatting)
        {
            // Same guard as the reverse Convert: without it, reading Type from a null argument
            // would throw a NullReferenceException.
            if (numericalFormatting is null)
            {
                return default;
            }
            else
            {
                return new MatrixNumericalFormatting
                {
                    Type = ToAssayType(numericalFormatting.Type),
                    Precision = numericalFormatting.Precision
                };
            }
        }

        /// <summary>
        /// Converts <see cref="MatrixNumericalFormatting"/> to <see cref="ObservationSettingsNumericalFormatting"/>
        /// </summary>
        public static ObservationSettingsNumericalFormatting ToQc(this MatrixNumericalFormatting numericalFormatting)
        {
            // Pairs with ToAssay: a formatting passed through ToQc and then ToAssay keeps its Type
            // and Precision whenever Type is one of the three named values.
            return new ObservationSettingsNumericalFormatting
            {
                Type = ToQcType(numericalFormatting.Type),
                Precision = numericalFormatting.Precision
            };
        }

        /// <summary>
        /// Converts <see cref="MatrixNumericalFormattingType"/> to <see cref="NumericalFormattingType"/>
        /// </summary>
        public static NumericalFormattingType ToMtaType(this MatrixNumericalFormattingType type)
        {
            // Any value outside the three named cases, including All or an integer cast to the
            // enum that names no member, reaches the default branch and becomes All.
            switch (type)
            {
                case MatrixNumericalFormattingType.DecimalPlaces:
                    return NumericalFormattingType.DecimalPlaces;
                case MatrixNumericalFormattingType.SignificantFigures:
                    return NumericalFormattingType.SignificantFigures;
                case MatrixNumericalFormattingType.Scientific:
                    return NumericalFormattingType.Scientific;
                default:
                    return NumericalFormattingType.All;
            }
        }

        /// <summary>
        /// Converts <see cref="ProtocolWizardSettingsTechnologyFormatting"/> to <see cref="MatrixNumericalFormattingType"/>
        /// </summary>
        public static MatrixNumericalFormattingType ToAssayType(this ProtocolWizardSettingsTechnologyFormatting type)
        {
            // This overload and ToPwsType are inverses for DecimalPlaces, SignificantFigures and
            // Scientific; every other value collapses to All on both sides, so an unrecognized
            // value does not survive a round trip.
            switch (type)
            {
                case ProtocolWizardSettingsTechnologyFormatting.DecimalPlaces:
                    return MatrixNumericalFormattingType.DecimalPlaces;
                case ProtocolWizardSettingsTechnologyFormatting.SignificantFigures:
                    return MatrixNumericalFormattingType.SignificantFigures;
                case ProtocolWizardSettingsTechnologyFormatting.Scientific:
                    return MatrixNumericalFormattingType.Scientific;
                default:
                    return MatrixNumericalFormattingType.All;
            }
        }

        /// <summary>
        /// Converts <see cref="MatrixNumericalFormattingType"/> to <see cref="ProtocolWizardSettingsTechnologyFormatting"/>
        /// </summary>
        public static ProtocolWizardSettingsTechnologyFormatting ToPwsType(this MatrixNumericalFormattingType type)
        {
            // Used the other way from the ProtocolWizardSettingsTechnologyFormatting overload of
            // ToAssayType; for example Scientific goes to Scientific and comes back as Scientific.
            switch (type)
            {
                case MatrixNumericalFormattingType.DecimalPlaces:
                    return ProtocolWizardSettingsTechnologyFormatting.DecimalPlaces;
                case MatrixNumericalFormattingType.SignificantFigures:
                    return ProtocolWizardSettingsTechnologyFormatting.SignificantFigures;
                case MatrixNumericalFormattingType.Scientific:
                    return ProtocolWizardSettingsTechnologyFormatting.Scientific;
                default:
                    return ProtocolWizardSettingsTechnologyFormatting.All;
            }
        }

        /// <summary>
        /// Converts <see cref="MatrixNumericalFormattingType"/> to <see cref="ObservationSettingsNumericalFormattingType"/>
        /// </summary>
        public static ObservationSettingsNumericalFormattingType ToQcType(this MatrixNumericalFormattingType type)
        {
            // ToQc relies on this switch for its Type member, and the
            // ObservationSettingsNumericalFormattingType overload of ToAssayType reverses it for
            // the three named values.
            switch (type)
            {
                case MatrixNumericalFormattingType.DecimalPlaces:
                    return ObservationSettingsNumericalFormattingType.DecimalPlaces;
                case MatrixNumericalFormattingType.SignificantFigures:
                    return ObservationSettingsNumericalFormattingType.SignificantFigures;
                case MatrixNumericalFormattingType.Scientific:
                    return ObservationSettingsNumericalFormattingType.Scientific;
                default:
                    return ObservationSettingsNumericalFormattingType.All;
            }
        }

        /// <summary>
        /// Converts <see cref="ObservationSettingsNumericalFormattingType"/> to <see cref="MatrixNumericalFormattingType"/>
        /// </summary>
        public static MatrixNumericalFormattingType ToAssayType(this ObservationSettingsNumericalFormattingType type)
        {
            // ToAssay relies on this switch, so an observation-settings type that is not one of
            // the three named values becomes All in the matrix formatting.
            switch (type)
            {
                case ObservationSettingsNumericalFormattingType.DecimalPlaces:
                    return MatrixNumericalFormattingType.DecimalPlaces;
                case ObservationSettingsNumericalFormattingType.SignificantFigures:
                    return MatrixNumericalFormattingType.SignificantFigures;
                case ObservationSettingsNumericalFormattingType.Scientific:
                    return MatrixNumericalFormattingType.Scientific;
                default:
                    return MatrixNumericalFormattingType.All;
            }
        }

        /// <summary>
        /// Converts <see cref="NumericalFormattingType"/> to <see cref="MatrixNumericalFormattingType"/>
        /// </summary>
        public static MatrixNumericalFormattingType ToAssayType(this NumericalFormattingType type)
        {
            // Inverse of ToMtaType and used by the reverse Convert; for example
            // NumericalFormattingType.SignificantFigures becomes
            // MatrixNumericalFormattingType.SignificantFigures, and All, like any unnamed value,
            // becomes All.
            switch (type)
            {
                case NumericalFormattingType.DecimalPlaces:
                    return MatrixNumericalFormattingType.DecimalPlaces;
                case NumericalFormattingType.SignificantFigures:
                    return MatrixNumericalFormattingType.SignificantFigures;
                case NumericalFormattingType.Scientific:
                    return MatrixNumericalFormattingType.Scientific;
                default:
                    return MatrixNumericalFormattingType.All;
            }
        }

        /// <summary>
        /// The default formatting of a matrix's settings: none written, so the analysis applies its default (as
        /// <see cref="Convert(MatrixNumericalFormatting)"/> gives for an unchanged formatting).
        /// </summary>
        public static NumericalFormatting DefaultNumericalFormatting => default;
    }
}
