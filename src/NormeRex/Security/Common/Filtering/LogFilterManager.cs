/*
 * Holds its own copy of log items plus one date, user and content filter, and yields the items
 * that pass every active filter. Callers load items with Initialize and set up and activate
 * filters through the exposed options. They can check the setup with Validate, then call
 * GetFilteredCollection.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Security.Common.Filtering
{
    public class LogFilterManager<T> where T:IFilterableItem
    {
        private readonly DateRangeFilterOption dateRangeFilter;
        private readonly UserFilterOption userFilter;
        private readonly ContentFilterOption contentFilter;

        private readonly List<T> filterableList = new List<T>();

        // ------------------ Constructor  -------------------

        public LogFilterManager()
        {
            dateRangeFilter = new DateRangeFilterOption();
            userFilter = new UserFilterOption();
            contentFilter = new ContentFilterOption();
        }

        // --------------- Public properties -----------------

        public DateRangeFilterOption DateRangeFilter => dateRangeFilter;

        public UserFilterOption UserFilter => userFilter;

        public ContentFilterOption ContentFilter => contentFilter;

        // --------------- Public methods  -------------------

        public void Initialize(IEnumerable<T> source)
        {
            // Clearing first makes each call replace the loaded items rather than append to them.
            filterableList.Clear();
            filterableList.AddRange(source);
        }

        /// <summary>
        /// Returns null when filtering can proceed, otherwise the first problem found. The user
        /// filter is never checked.
        /// </summary>
        public string Validate()
        {
            if (filterableList.Count == 0)
                return "Filters can not be applied if the source log is empty";

            if (DateRangeFilter.IsActive)
            {
                if (DateRangeFilter.EndDate < DateRangeFilter.StartDate)
                    return "The start date must be before the end date";
            }

            if (ContentFilter.IsActive)
            {
                if (string.IsNullOrEmpty(ContentFilter.Content))
                    return "Unable to search over an empty string pattern. Please add any string for filtering or disable the content filter";
            }

            return null;
        }
        
        public IEnumerable<T> GetFilteredCollection()
        {
            FilterOption[] filters = { DateRangeFilter, UserFilter, ContentFilter };
            // The query is deferred and reads the list and filter settings only when enumerated,
            // so later changes to either show up. Inactive filters pass every item, so with none
            // active the whole list is returned.
            return filterableList.Where(item => filters.All(filter => !filter.IsActive || filter.Match(item)));
        }
    }
}
