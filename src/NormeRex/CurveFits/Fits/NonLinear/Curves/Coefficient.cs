/*
 * Holds an immutable name and description for one fitted parameter; the curve classes build arrays
 * of these in the same order as their model parameters.
 */
namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class Coefficient
    {
        private readonly string name;
        private readonly string description;

        public Coefficient(string name, string description)
        {
            this.name = name;
            this.description = description;
        }

        /// <summary>
        /// Uses the name as the description as well, so Coefficient("b") reports "b" for both.
        /// </summary>
        public Coefficient(string name) : this(name, name)
        {
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }
    }
}
