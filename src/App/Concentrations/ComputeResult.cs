/*
 * Holds the outcome of one computation as an object whose values can't change after creation and
 * that is built only through two factory methods. Success keeps the value along with a flag state
 * chosen by the caller. Failure always marks the result flagged with a label.
 */
namespace App.Concentrations
{
    /// <summary>
    /// Result of a single computation, either successful with a value or failed with a flag label.
    /// </summary>
    internal class ComputeResult
    {
        /// <summary>
        /// Private, so every instance comes from Success or Failure.
        /// </summary>
        private ComputeResult()
        {
        }

        public bool IsSuccessful { get; private set; }

        public double Result { get; private set; }

        public bool IsFlagged { get; private set; }

        public string FlagLabel { get; private set; }

        public static ComputeResult Success(double result, bool isFlagged, string flagLabel)
        {
            return new ComputeResult
            {
                IsSuccessful = true,
                Result = result,
                IsFlagged = isFlagged,
                FlagLabel = flagLabel
            };
        }

        public static ComputeResult Failure(string flagLabel)
        {
            // Result is never assigned on failure, so it stays at 0.0.
            return new ComputeResult
            {
                IsSuccessful = false,
                IsFlagged = true,
                FlagLabel = flagLabel
            };
        }
    }
}
