/*
 * Matches an item by user id or by user name, comparing both case-insensitively under invariant
 * culture rules.
 */
using System;

namespace NormeRex.Security.Common.Filtering
{
    public class UserFilterOption : FilterOption
    {
        private string userId;
        private string userName;
            
        // ------------------ Constructor  -------------------

        internal UserFilterOption()
        {}

        // --------------- Public properties -----------------

        public string UserId
        {
            get => userId;
            set => userId = value;
        }

        public string UserName
        {
            get => userName;
            set => userName = value;
        }

        // ------------------ Public methods  ----------------

        public override bool Match(IFilterableItem item)
        {
            // A set UserId that matches returns true straight away; for example, id "S-1" matches
            // item id "s-1" whatever the names. Otherwise, including when the id is unset or
            // differs, the user name decides.
            if (!string.IsNullOrEmpty(UserId) && StringComparer.InvariantCultureIgnoreCase.Equals(item.UserId, UserId))
                return true;

            return StringComparer.InvariantCultureIgnoreCase.Equals(item.UserName, UserName);
        }
    }
}
