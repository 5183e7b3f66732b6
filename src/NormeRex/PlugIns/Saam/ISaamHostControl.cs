using System;

namespace NormeRex.PlugIns.Saam
{
    /// <summary>
    /// An interface responsible for handling plugin operations to the host SAAM services.
    /// </summary>
    public interface ISaamHostControl
    {
        /// <summary>
        /// Enqueues the add SAAM.
        /// </summary>
        /// <param name="saam">The saam.</param>
        void EnqueueAddSaam(SaamSettings saam);

        /// <summary>
        /// Removes the specified saam identifier.
        /// </summary>
        /// <param name="saamId">The saam identifier.</param>
        void Remove(Guid saamId);

        /// <summary>
        /// Removes all of the SAAMs belonging to the specified group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        void RemoveGroup(string groupName);
    }
}
