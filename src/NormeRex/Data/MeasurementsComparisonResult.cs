/*
 * Describes the outcome of comparing measurements as one of the four kinds the factory methods
 * produce, and the private constructor means those internal factories are the only way to build
 * one. Callers read Type directly, or use AreEqual for a strict match and AreNumericalEqual for a
 * looser one. Only results built by CreateNotEqual carry an error message.
 */
namespace NormeRex.Data
{
    public class MeasurementsComparisonResult
    {
        private MeasurementsComparisonResult(MeasurementsComparisonResultType type, string errorMessage)
        {
            Type = type;
            ErrorMessage = errorMessage;
        }

        internal static MeasurementsComparisonResult CreateEqual()
        {
            return new MeasurementsComparisonResult(MeasurementsComparisonResultType.Equal, null);
        }

        internal static MeasurementsComparisonResult CreateMissingField()
        {
            return new MeasurementsComparisonResult(MeasurementsComparisonResultType.MissingFieldData, null);
        }

        internal static MeasurementsComparisonResult CreateExcessField()
        {
            return new MeasurementsComparisonResult(MeasurementsComparisonResultType.ExcessFieldData, null);
        }

        /// <summary>
        /// The only factory that stores a message; the other three leave ErrorMessage null.
        /// </summary>
        internal static MeasurementsComparisonResult CreateNotEqual(string errorMessage)
        {
            return new MeasurementsComparisonResult(MeasurementsComparisonResultType.NotEqual, errorMessage);
        }

        public MeasurementsComparisonResultType Type { get; }

        public bool AreEqual => Type == MeasurementsComparisonResultType.Equal;

        /// <summary>
        /// Treats missing or excess field data as a match, so only differing values count. Equal,
        /// MissingFieldData and ExcessFieldData give true, while NotEqual or any other type gives
        /// false.
        /// </summary>
        public bool AreNumericalEqual
        {
            get
            {
                switch (Type)
                {
                    case MeasurementsComparisonResultType.Equal:
                    case MeasurementsComparisonResultType.MissingFieldData:
                    case MeasurementsComparisonResultType.ExcessFieldData:
                        return true;
                    default:
                        return false;
                }              
            }
        }

        public string ErrorMessage { get; }
    }
}
