/*
 * Describes a provider request that has to wait for a host. An enum names the three request kinds,
 * and an immutable class carries the one payload each kind needs. Factory methods build that class
 * and fill the unused members with fixed defaults. Static holders supply the shared link-list and
 * text defaults that the factories and the provider reuse. The provider queues these objects and
 * later switches on their kind to replay them.
 */
namespace SaamNotifications
{
    internal static class BuildInfo
    {
        public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27);
    }

    internal sealed class NotificationDefaults
    {
        /// <summary>
        /// Shared default link list, passed by the provider when it builds a NotificationKind from
        /// a bare id.
        /// </summary>
        internal static System.Collections.Generic.IReadOnlyList<string> EmptyLinkList;
    }

    internal sealed class TextDefaults
    {
        /// <summary>
        /// Placeholder group name for queued actions that are not group removals.
        /// </summary>
        internal static string EmptyText;
    }

    internal enum QueuedActionKind
    {
        Add,
        Remove,
        RemoveGroup
    }

    /// <summary>
    /// All fields are readonly and exposed only through getters, so a queued action cannot change
    /// between enqueue and replay.
    /// </summary>
    internal class QueuedNotificationAction
    {
        private readonly QueuedActionKind actionType;

        private readonly NormeRex.PlugIns.Saam.SaamSettings saam;

        private readonly System.Guid id;

        private readonly string groupName;

        /// <summary>
        /// Private, so instances come only from the three factories, which keeps each kind paired
        /// with its payload.
        /// </summary>
        private QueuedNotificationAction(
            QueuedActionKind actionType,
            NormeRex.PlugIns.Saam.SaamSettings settings,
            System.Guid id,
            string groupName)
        {
            this.actionType = actionType;
            this.saam = settings;
            this.id = id;
            this.groupName = groupName;
        }

        public QueuedActionKind ActionType
        {
            get
            {
                return this.actionType;
            }
        }

        public NormeRex.PlugIns.Saam.SaamSettings Saam
        {
            get
            {
                return this.saam;
            }
        }

        public System.Guid Id
        {
            get
            {
                return this.id;
            }
        }

        public string GroupName
        {
            get
            {
                return this.groupName;
            }
        }

        public static QueuedNotificationAction CreateAdd(
            NormeRex.PlugIns.Saam.SaamSettings settings)
        {
            // An add needs only the settings. The id and group name get defaults that the
            // provider's Add case never reads.
            return new QueuedNotificationAction(
                QueuedActionKind.Add,
                settings,
                System.Guid.Empty,
                TextDefaults.EmptyText);
        }

        public static QueuedNotificationAction CreateRemove(
            System.Guid id)
        {
            // Settings stay null, since the provider's Remove case reads only the id.
            return new QueuedNotificationAction(
                QueuedActionKind.Remove,
                null,
                id,
                TextDefaults.EmptyText);
        }

        public static QueuedNotificationAction CreateRemoveGroup(
            string groupName)
        {
            // The group name is passed through unchanged, with an empty Guid and null settings as
            // filler.
            return new QueuedNotificationAction(
                QueuedActionKind.RemoveGroup,
                null,
                System.Guid.Empty,
                groupName);
        }
    }
}
