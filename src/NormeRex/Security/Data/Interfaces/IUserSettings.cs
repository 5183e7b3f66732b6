/*
 * Read-only view of one user's account: names, id, password and its history, enabled and locked
 * flags, group, level, last password change and last log-in attempt. UpdateUserId is its only
 * mutator and lets the id be replaced after creation.
 */
using NormeRex.Security.Data.Models;
using System;
using System.Collections.Generic;

namespace NormeRex.Security.Data.Interfaces
{
    public interface IUserSettings
    {
        string UserName { get; }

        string UserId { get; }

        string FullName { get; }

        string CustomFullName { get; }

        string Password { get; }

        bool IsEnabled { get; }

        bool IsLocked { get; }

        string Group { get; }

        UserLevel Level { get; }

        DateTime LastPasswordChange { get; }

        IEnumerable<string> PasswordHistory { get; }

        string LastLoginAttempt { get; }

        bool IsPasswordChangeRequired { get; }

        void UpdateUserId(string userId);
    }
}
