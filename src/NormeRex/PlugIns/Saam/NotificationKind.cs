using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Saam
{
    /// <summary>
    /// Represents a notification's metadata.
    /// </summary>
    [Serializable]
    public class NotificationKind
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationKind"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="groups">The groups.</param>
        public NotificationKind(string id, string description = null, IReadOnlyList<string> groups = null)
        : this(new Guid(id), description, groups)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationKind"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="groups">The groups.</param>
        public NotificationKind(Guid id, string description = null, IReadOnlyList<string> groups = null)
        {
            // No validation happens here: the string overload throws when the id is not a valid
            // Guid format, but a null description or null groups are stored as given.
            Id = id;
            Description = description;
            // Groups is kept by reference, so a caller that later mutates the underlying list
            // changes this kind's groups; a null value means the kind belongs to no group.
            Groups = groups;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <value>The groups.</value>
        public IReadOnlyList<string> Groups { get; }
    }
}
