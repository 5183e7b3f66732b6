using System;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Defines the base of a point.
    /// </summary>
    [Serializable]
    public abstract class PointBase
    {
        /// <summary>
        /// Both flags are fixed at construction; derived points change state only by creating a new
        /// instance.
        /// </summary>
        protected PointBase(bool hasValue = false, bool isFlagged = false)
        {
            HasValue = hasValue;
            IsFlagged = isFlagged;
        }
        protected const string FlaggedFriendlyString = "Flagged";
        protected const string NoValueFriendlyString = "N/A";

        /// <summary>
        /// Gets whether the instance holds a value.
        /// </summary>
        public bool HasValue { get; }
        /// <summary>
        /// Gets whether the instance is flagged.
        /// </summary>
        public bool IsFlagged { get; }
    }
}
