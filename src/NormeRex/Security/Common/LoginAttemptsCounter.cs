/*
 * Counts login attempts per user name, lowercasing names with invariant rules so that keys are
 * case-insensitive. Increment reads the current count and writes it back plus one, Reset writes
 * zero, and Get reads. For example, calling Increment("Alice") twice and then Get("ALICE") returns
 * 2.
 */
using System;
using System.Collections.Generic;
using NormeRex.Security.Data.Helpers;

namespace NormeRex.Security.Common
{
    public class LoginAttemptsCounter
    {
        readonly Dictionary<string, int> loginAttempts = new Dictionary<string, int>();

        public LoginAttemptsCounter()
        {}

        public void Increment(string identityName)
        {
            var userNameLower = GetUserNameLower(identityName);

            var attempts = GetUnlocked(userNameLower);

            SetUnlocked(userNameLower, attempts + 1);
        }

        public void Reset(string identityName)
        {
            SetUnlocked(GetUserNameLower(identityName), 0);
        }

        public int Get(string userName)
        {
            return GetUnlocked(GetUserNameLower(userName));
        }

        private void SetUnlocked(string userNameLower, int attempts)
        {
            if (Str.E(userNameLower))
                return;

            loginAttempts[userNameLower] = attempts;
        }

        /// <summary>
        /// Reading an unknown name stores a zero entry, so Get also adds names. Names for which
        /// Str.E holds read as 0 and are never stored.
        /// </summary>
        private int GetUnlocked(string userNameLower)
        {
            if (Str.E(userNameLower))
                return 0;

            if (!loginAttempts.ContainsKey(userNameLower))
                loginAttempts[userNameLower] = 0;

            return loginAttempts[userNameLower];
        }

        private string GetUserNameLower(string s)
        {
            return s?.ToLowerInvariant();
        }
    }
}
