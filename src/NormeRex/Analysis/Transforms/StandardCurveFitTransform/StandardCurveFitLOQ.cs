/*
 * Holds the result of a limit-of-quantitation calculation and can only be built through its two
 * factories. A singlet has IsSinglet true and LLOQ and ULOQ left at 0, while a multiplet carries
 * both limits.
 */
namespace NormeRex.Analysis.Transforms.StandardCurveFitTransform
{
    public class StandardCurveFitLOQ
    {
        private StandardCurveFitLOQ(bool isSinglet)
        {
            IsSinglet = isSinglet;
        }

        private StandardCurveFitLOQ(bool isSinglet, double lloq, double uloq) : this(isSinglet)
        {
            LLOQ = lloq;
            ULOQ = uloq;
        }

        public bool IsSinglet { get; }

        public double LLOQ { get; }

        public double ULOQ { get; }

        public static StandardCurveFitLOQ Singlet()
        {
            return new StandardCurveFitLOQ(true);
        }

        public static StandardCurveFitLOQ Multiplet(double lowerLOQ, double upperLOQ)
        {
            return new StandardCurveFitLOQ(false, lowerLOQ, upperLOQ);
        }
    }
}
