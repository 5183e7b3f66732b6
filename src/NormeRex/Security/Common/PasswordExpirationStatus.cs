/*
 * Tracks, case-insensitively, which user names are flagged. Setting the indexer to true adds the
 * lowercased name, setting it to false removes it, and getting it reports membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Security.Common
{
    public class PasswordExpirationStatus
    {
        readonly HashSet<string> userNames = new HashSet<string>();

        public PasswordExpirationStatus()
        {}

        public bool this[string userName]
        {
            get => userNames.Contains(GetUserNameLower(userName));

            set
            {
                var userNameLower = GetUserNameLower(userName);
                // The set holds each name once, so repeating a true or false assignment changes
                // nothing.
                if (value)
                {
                    var added = userNames.Add(userNameLower);
                }
                else
                {
                    var removed = userNames.Remove(userNameLower);
                }
            }
        }

        private string GetUserNameLower(string s)
        {
            return s?.ToLowerInvariant();
        }
    }
}
