using System;

namespace NormeRex.PlugIns.Saam
{
    /// <summary>
    /// A storage container for a SAAM
    /// </summary>
    public class SaamSettings
    {
        /// <summary>
        /// All fields are readonly and have no setters, so a settings instance keeps the values it
        /// was built with; only the link action array contents can still change through the shared
        /// reference.
        /// </summary>
        private readonly NotificationKind kind;
        private readonly SaamMessageType type;
        private readonly bool canClose;
        private readonly bool canSuppress;
        private readonly string message;
        private readonly LinkAction[] linkActions;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaamSettings"/> class.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <param name="type">The type.</param>
        /// <param name="canClose">if set to <c>true</c> [can close].</param>
        /// <param name="canSuppress">if set to <c>true</c> [can suppress].</param>
        /// <param name="message">The message.</param>
        /// <param name="linkActions">The link actions.</param>
        /// <exception cref="ArgumentNullException">kind</exception>
        public SaamSettings(
            NotificationKind kind,
            SaamMessageType type,
            bool canClose,
            bool canSuppress,
            string message,
            params LinkAction[] linkActions)
        {
            // Kind is the only argument checked: a null message is accepted, and type is not
            // range-checked, so a cast integer outside the defined message types is stored as is.
            if (kind == null)
            {
                throw new ArgumentNullException(nameof(kind));
            }

            this.kind = kind;
            this.type = type;
            this.canClose = canClose;
            this.canSuppress = canSuppress;
            this.message = message;
            // The params array is stored without copying. Calling with no link actions yields an
            // empty array, while passing an explicit null stores null, so readers of LinkActions
            // must handle both.
            this.linkActions = linkActions;
        }

        /// <summary>
        /// Gets the kind.
        /// </summary>
        /// <value>The kind.</value>
        public NotificationKind NotificationKind => kind;

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public SaamMessageType Type => type;

        /// <summary>
        /// Gets a value indicating whether this instance can close.
        /// </summary>
        /// <value><c>true</c> if this instance can close; otherwise, <c>false</c>.</value>
        public bool CanClose => canClose;

        /// <summary>
        /// Gets a value indicating whether this instance can suppress.
        /// </summary>
        /// <value><c>true</c> if this instance can suppress; otherwise, <c>false</c>.</value>
        public bool CanSuppress => canSuppress;

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message => message;

        /// <summary>
        /// Gets the link actions.
        /// </summary>
        /// <value>The link actions.</value>
        public LinkAction[] LinkActions => linkActions;
    }
}
