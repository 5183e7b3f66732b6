/*
 * Base for imported results that records a plate iteration, an iteration index and a plate
 * iteration start string, and defines identity by the two integers alone.
 */
namespace NormeRex.ImportMethods.Custom.EnSight30
{
    class IterationResult
    {
        public IterationResult(int plateIteration, int iteration, string plateIterationStart)
        {
            this.PlateIteration = plateIteration;
            this.Iteration = iteration;
            this.PlateIterationStart = plateIterationStart;
        }

        public int PlateIteration { get; private set; }
        public string PlateIterationStart { get; private set; }
        public int Iteration { get; private set; }

        public override string ToString()
        {
            return string.Format("PlateIteration: {0} Iteration: {1}", this.PlateIteration, this.Iteration);
        }

        /// <summary>
        /// The exact runtime types must match, and PlateIterationStart is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            IterationResult c = obj as IterationResult;
            return (this.Iteration == c.Iteration) && (this.PlateIteration == c.PlateIteration);
        }

        /// <summary>
        /// XOR of the same two fields that Equals compares, e.g. 3 ^ 5 = 6; the -1, -1 default
        /// gives 0.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Iteration ^ this.PlateIteration;

        }


    }
}
