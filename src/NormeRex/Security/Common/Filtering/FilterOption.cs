/*
 * Base for filter options. Each subclass decides how to match, and IsActive, false by default,
 * tells LogFilterManager whether Match is consulted at all.
 */
namespace NormeRex.Security.Common.Filtering
{
    public abstract class FilterOption
    {
        private bool isActive;

        // ------------------ Public methods  ----------------

        public abstract bool Match(IFilterableItem item);

        // --------------- Public properties -----------------

        public bool IsActive
        {
            get => isActive;
            set => isActive = value;
        }
    }
}
