/*
 * Holds the blank-correction options. At construction it classifies the blank group text into a
 * group type and a group number, and BlankCorrectionCalculator later switches on these.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.Analysis.Transforms
{
    public class BlankCorrectionSettings<TMatrix> where TMatrix : IMatrix<double>
    {
        public BlankCorrectionSettings(TMatrix inputMatrixData,
                                       BlankCorrectionCalculationType blankCorrectionCalculationType,
                                       int blankType, 
                                       string blankGroup)
        {
            this.inputMatrixData = inputMatrixData;
            this.blankCorrectionCalculationType = blankCorrectionCalculationType;
            this.blankType = blankType;
            this.blankGroup = blankGroup;
            this.blankGroupType = GetBlankCorrectionGroupType(blankGroup, out int result);
            this.blankGroupNumber = result;
        }

        private readonly TMatrix inputMatrixData;
        public TMatrix InputMatrixData
        {
            get { return inputMatrixData; }
        }

        private readonly BlankCorrectionCalculationType blankCorrectionCalculationType;
        public BlankCorrectionCalculationType BlankCorrectionCalculationType
        {
            get { return blankCorrectionCalculationType; }
        }

        private readonly int blankType;
        public int BlankType
        {
            get { return blankType; }
        }

        private readonly string blankGroup;
        public string BlankGroup
        {
            get { return blankGroup; }
        }

        private readonly BlankCorrectionGroupType blankGroupType;
        public BlankCorrectionGroupType BlankGroupType
        {
            get { return blankGroupType; }
        }

        private readonly int blankGroupNumber;
        public int BlankGroupNumber
        {
            get { return blankGroupNumber; }
        }

        /// <summary>
        /// Exactly "x" (case-sensitive) gives X with number 1. Text that int.TryParse accepts gives
        /// Number with the parsed value, so "3" gives 3. Anything else, null included, gives
        /// Expression. In that case the failed parse sets result to 0, so BlankGroupNumber is 0;
        /// the initial 1 survives only for X.
        /// </summary>
        private BlankCorrectionGroupType GetBlankCorrectionGroupType(string blankGroup, out int result)
        {
            result = 1;
            if (blankGroup == "x")
            {
                return BlankCorrectionGroupType.X;
            }

            var isNumber = int.TryParse(blankGroup, out result);
            if (isNumber)
            {
                return BlankCorrectionGroupType.Number;
            }

            return BlankCorrectionGroupType.Expression;           
        }
    }
}
