/*
 * Immutable pair of flags reporting a data load: whether it succeeded and whether access was
 * limited, both fixed when it is constructed.
 */
namespace NormeRex.Security.Data.Interfaces
{
    public class DataLoadSummary
    {
        private readonly bool _success;
        private readonly bool _hasLimitedAccess;
        public DataLoadSummary(bool success, bool hasLimitedAccess)
        {
            _success = success;
            _hasLimitedAccess = hasLimitedAccess;
        }

        public bool Success => _success;
        public bool HasLimitedAccess => _hasLimitedAccess;
    }
}
