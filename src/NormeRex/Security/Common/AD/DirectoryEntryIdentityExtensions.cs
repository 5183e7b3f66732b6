/*
 * Converts a directory entry into a security identity. The SID, full name and disabled flag are
 * each read through a guard that logs any exception, swallows it and returns the type's default
 * instead. All three reads share one failure flag passed by reference, so HasExtendedProps is
 * false if any read failed. Name and Domain come straight from the entry.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;

using System.DirectoryServices;
using System.IO;
using ActiveDirectory;

namespace NormeRex.Security.Common.AD
{
    using Data.Interfaces;
    using PlugIns.Logging;

    public static class DirectoryEntryIdentityExtensions
    {
        public static ISecurityIdentity Parse(this DirectoryEntry entry, ILog log)
        {
            // Starts false and can only turn true inside ParseObject. Domain is the path segment
            // just before the last one.
            var propertiesParseFailed = false;

            return new SecurityIdentity
            {
                Id = SafeGetSid(entry, log, ref propertiesParseFailed),
                Name = entry.Name,
                Domain = Path.GetFileName(Path.GetDirectoryName(entry.Path)),
                DisplayName = SafeGetFullName(entry, log, ref propertiesParseFailed),
                IsDisabled = SafeGetIsDisabled(entry, log, ref propertiesParseFailed),
                HasExtendedProps = !propertiesParseFailed
            };
        }

        private static string SafeGetSid(DirectoryEntry dirEntry, ILog log, ref bool hasExceptions)
        { 
            return ParseObject(() => new SecurityIdentifier((byte[])dirEntry.Properties["objectSid"].Value, 0).ToString(), log, ref hasExceptions);
        }

        private static string SafeGetFullName(DirectoryEntry dirEntry, ILog log, ref bool hasExceptions)
        {
            return ParseObject(() => (string)dirEntry.Properties["FullName"].Value, log, ref hasExceptions);
        }

        private static bool SafeGetIsDisabled(DirectoryEntry dirEntry, ILog log, ref bool hasExceptions)
        {
            return ParseObject(() => ((NativeMethods.UserFlags)dirEntry.Properties["UserFlags"].Value & NativeMethods.UserFlags.AccountDisable) > 0, log, ref hasExceptions);
        }
        /// <summary>
        /// callingMethod is filled at each call site, so the debug log names the SafeGet method
        /// that failed. A failed SID or full-name read yields null, and a failed flag read yields
        /// false.
        /// </summary>
        private static T ParseObject<T>(Func<T> func, ILog log, ref bool hasExceptions, [CallerMemberName] string callingMethod = "")
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                log.Debug(callingMethod + " failed.", e);
                hasExceptions = true;
                return default;
            }
        }
    }
}
