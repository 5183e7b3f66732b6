namespace Reporting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using NormeRex.Security.Common.Filtering;

    /// <summary>
    /// Compares two items for the security log containing <see cref="IFilterableItem" /> by their timestamps.
    /// </summary>
    internal class TimeStampComparer : IComparer<IFilterableItem>, IComparer<object>, IComparer
    {
        #region IComparer Members

        /// <summary>
        /// Creates a timestamp comparison index between two <see cref="IFilterableItem" /> items.
        /// </summary>
        /// <param name="x">First item to compare.</param>
        /// <param name="y">Item to compare against.</param>
        /// <returns>A negative value when the first item is earlier, zero when both timestamps are equal,
        /// and a positive value when the first item is later, is <see langword="null" />, or the second item
        /// is <see langword="null" />.</returns>
        public int Compare(IFilterableItem x, IFilterableItem y)
        {
            // A null first item always sorts after the second, even when both are null, so two
            // nulls never compare as equal.
            if (x is null)
            {
                return 1;
            }

            var xTimeStamp = x.TimeStamp;
            // A non-null timestamp compares greater than null, so a null second item gives a
            // positive result and null items sort last.
            var yTimeStamp = y is null ? (DateTime?)null : y.TimeStamp;

            return xTimeStamp.CompareTo(yTimeStamp);
        }

        /// <summary>
        /// Creates a timestamp comparison index between two items that are expected to be
        /// <see cref="IFilterableItem" />.
        /// </summary>
        /// <param name="x">First item to compare.</param>
        /// <param name="y">Item to compare against.</param>
        /// <returns>The result of comparing the items as <see cref="IFilterableItem" />.</returns>
        public int Compare(object x, object y)
        {
            // Objects that are not IFilterableItem become null here and sort as null items.
            var xFilterable = x as IFilterableItem;
            var yFilterable = y as IFilterableItem;

            return this.Compare(xFilterable, yFilterable);
        }

        #endregion
    }
}
