/*
 * Keeps items whose time stamp lies between StartDate and EndDate, with both ends inclusive.
 */
using System;

namespace NormeRex.Security.Common.Filtering
{
    public class DateRangeFilterOption : FilterOption
    {
        private DateTime startDate;
        private DateTime endDate;

        // ------------------ Constructor  -------------------

        internal DateRangeFilterOption()
        {}

        // --------------- Public properties -----------------

        public DateTime StartDate
        {
            get => startDate;
            set => startDate = value;
        }

        public DateTime EndDate
        {
            get => endDate;
            set => endDate = value;
        }

        public override bool Match(IFilterableItem item)
        {
            // With start 09:00 and end 17:00, items at exactly 09:00 or 17:00 pass. If the end
            // precedes the start, nothing can pass, and Validate reports that case.
            return item.TimeStamp >= StartDate && item.TimeStamp <= EndDate;
        }
    }
}
