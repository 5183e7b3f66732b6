using System;

namespace NormeRex.PlugIns.Saam
{
    /// <summary>
    /// An interface for handling SAAM requests.
    /// </summary>
    public interface ISaamProvider
    {
        /// <summary>
        /// Binds the host.
        /// </summary>
        /// <param name="saamHostControl">The saam host control.</param>
        void BindHost(ISaamHostControl saamHostControl);
        /// <summary>
        /// Unbinds the host.
        /// </summary>
        /// <param name="saamHostControl">The saam host control.</param>
        void UnBindHost(ISaamHostControl saamHostControl = null);

        /// <summary>
        /// Displays the specified kind.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <param name="type">The type.</param>
        /// <param name="canClose">if set to <c>true</c> [can close].</param>
        /// <param name="canSuppress">if set to <c>true</c> [can suppress].</param>
        /// <param name="message">The message.</param>
        /// <param name="linkActions">The link actions.</param>
        void Display(
            NotificationKind kind,
            SaamMessageType type,
            bool canClose,
            bool canSuppress,
            string message,
            params LinkAction[] linkActions);

        /// <summary>
        /// Displays the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="canClose">if set to <c>true</c> [can close].</param>
        /// <param name="canSuppress">if set to <c>true</c> [can suppress].</param>
        /// <param name="message">The message.</param>
        /// <param name="linkActions">The link actions.</param>
        void Display(
            Guid id,
            SaamMessageType type,
            bool canClose,
            bool canSuppress,
            string message,
            params LinkAction[] linkActions);

        /// <summary>
        /// Removes the specified notification kind.
        /// </summary>
        /// <param name="notificationKind">Specifies which notification to remove.</param>
        void Remove(NotificationKind notificationKind);

        /// <summary>
        /// Removes the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        void Remove(Guid id);
        /// <summary>
        /// Removes all saams from the specified group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        void RemoveGroup(string groupName);
    }
}
