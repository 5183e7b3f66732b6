/*
 * Reads the values of a type's public static fields whose declared type is exactly TNotification,
 * so fields of derived types are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NormeRex.PlugIns
{
    public static class NotificationExtensions
    {
        public static IEnumerable<TNotification> GetKnownNotifications<TNotification>(Type hostType)
        {
            return hostType.GetFields(BindingFlags.Static | BindingFlags.Public).Where(x => x.FieldType == typeof(TNotification))
                .Select(x => x.GetValue(null)).Cast<TNotification>();
        }
    }
}
