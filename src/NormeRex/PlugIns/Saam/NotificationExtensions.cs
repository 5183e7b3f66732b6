using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NormeRex.PlugIns.Saam
{
    /// <summary>	
    /// Contains logic for handling Notifications 
    /// </summary>	
    public static class NotificationExtensions
    {
        /// <summary>
        /// Gets the host's known notifications of a specific type.
        /// </summary>
        /// <typeparam name="TNotification">Type of the notification.</typeparam>
        /// <param name="hostType">Type of the host.</param>
        /// <returns>IEnumerable of the host's known notifications of a specific type.</returns>
        public static IEnumerable<TNotification> GetKnownNotifications<TNotification>(Type hostType)
        {
            // Only public static fields whose declared type is exactly TNotification match; fields
            // of a derived type are skipped. The query is lazy, so fields are read on each
            // enumeration, and a null field value is passed through by Cast.
            return hostType
                .GetFields(BindingFlags.Static | BindingFlags.Public)
                .Where(field => field.FieldType == typeof(TNotification))
                .Select(field => field.GetValue(null))
                .Cast<TNotification>();
        }
    }
}
