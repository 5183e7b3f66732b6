using NormeRex.Data.Pmc;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// Result of blank correction.<para/>
    /// <see cref="Value"/> contains the calculated value.<para/>
    /// <see cref="IsSuccess"/> indicate whether calculation was successful.<para/>
    /// </summary>
    public class BlankCorrectionResult
    {
        private readonly Position1D<decimal> value;
        private readonly bool success;

        /// <summary>
        /// Initializes a new instance of <see cref="BlankCorrectionResult"/> class.<para/>
        /// </summary>
        /// <param name="value">The blank correction value.</param>
        /// <param name="isSuccess">if set to <c>true</c> [is success].</param>
        public BlankCorrectionResult(Position1D<decimal> value, bool isSuccess)
        {
            this.value = value;
            this.success = isSuccess;
        }

        /// <summary>
        /// the calculated blank correction value.
        /// </summary>         
        public Position1D<decimal> Value
        {
            get { return value; }
        }

        /// <summary>
        /// Indicates whether blank was calculated successfully.
        /// </summary>
        public bool IsSuccess
        {
            get { return success; }
        }
    }
}
