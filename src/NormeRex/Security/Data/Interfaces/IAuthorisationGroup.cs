using System.Collections.Generic;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to group of definitions and operations assigned to it
    /// </summary>
    public interface IAuthorisationGroup
    {
        /// <summary>
        /// Groups are looked up by this id; Name is for display.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Display name of the group.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Free text shown alongside the group name.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Definitions with the operation values granted to this group.
        /// </summary>
        IEnumerable<IAuthorisationDefinition> Definitions { get; }
    }
}
