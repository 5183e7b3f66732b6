/*
 * Builds two dictionaries once, at type initialisation, each with one NotificationKind per
 * EventType value. Every kind gets a fresh Guid, a null second argument and the single string
 * "<NotificationHide/>". As a result, the Global and Local entries for the same event type differ
 * only by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns.Saam;

namespace NormeRex.PlugIns.Scripts
{
    public static class ScriptNotifications
    {
        private static readonly IReadOnlyDictionary<EventType, NotificationKind> GlobalImpl = BuildDictionary();
        private static readonly IReadOnlyDictionary<EventType, NotificationKind> LocalImpl = BuildDictionary();

        private static Dictionary<EventType, NotificationKind> BuildDictionary()
            => Enum.GetValues(typeof(EventType))
                   .Cast<EventType>()
                   .ToDictionary(x => x,
                                 x => new NotificationKind(Guid.NewGuid(), null, new[] { "<NotificationHide/>" }));

        public static IReadOnlyDictionary<EventType, NotificationKind> Global => GlobalImpl;
        public static IReadOnlyDictionary<EventType, NotificationKind> Local => LocalImpl;
    }
}
