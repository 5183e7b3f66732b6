/*
 * Carries single imported values, numeric in ImportedResult and text in ImportedFieldResult, each
 * tied to a plate number and a position. Both derive from IterationResult, so the base iteration
 * numbers decide equality and hashing; plate, position and value play no part. Constructors
 * without iteration data pass -1, -1 and null to the base and set Time to -1.
 */
using NormeRex.Data;

namespace NormeRex.ImportMethods.Custom.EnSight30
{
    class ImportedResult : IterationResult
    {
        /// <summary>
        /// With this overload PositionX and PositionY keep their default of 0.
        /// </summary>
        public ImportedResult(int plateNum, int position, double result) : base(-1, -1, null)
        {
            this.PlateNum = plateNum;
            this.Position = position;
            this.Result = result;
            this.Time = -1;
        }
        /// <summary>
        /// Same as the first overload, and also stores the X and Y coordinates as given.
        /// </summary>
        public ImportedResult(int plateNum, int position, double result, double positionX, double positionY) : base(-1, -1, null)
        {
            this.PlateNum = plateNum;
            this.Position = position;
            this.Result = result;
            this.Time = -1;
            this.PositionX = positionX;
            this.PositionY = positionY;
        }

        /// <summary>
        /// Base equality uses only these iteration values, so two results of the same type with
        /// equal iterations compare equal even when their plates, positions or values differ.
        /// </summary>
        public ImportedResult(int plateNum, int position, double result, int plateIteration, int iteration, double time, string plateIterationStart) : base(plateIteration, iteration, plateIterationStart)
        {
            this.PlateNum = plateNum;
            this.Position = position;
            this.Result = result;
            this.Time = time;
        }

        public int Position { get; private set; }
        public double Result { get; private set; }
        public double Time { get; private set; }
        public int PlateNum { get; private set; }
        public double PositionX { get; private set; }
        public double PositionY { get; private set; }
    }

    /// <summary>
    /// Holds the value as a string; base Equals never matches it with an ImportedResult because the
    /// runtime types differ.
    /// </summary>
    class ImportedFieldResult : IterationResult
    {
        public ImportedFieldResult(int plateNum, int position, string result) : base(-1, -1, null)
        {
            this.PlateNum = plateNum;
            this.Position = position;
            this.Result = result;
            this.Time = -1;
        }
        public ImportedFieldResult(int plateNum, int position, string result, int plateIteration, int iteration, double time, string plateIterationStart) : base(plateIteration, iteration, plateIterationStart)
        {
            this.PlateNum = plateNum;
            this.Position = position;
            this.Result = result;
            this.Time = time;
        }

        public int Position { get; private set; }
        public string Result { get; private set; }
        public double Time { get; private set; }
        public int PlateNum { get; private set; }
    }

}
