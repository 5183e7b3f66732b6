using System.Collections.Generic;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to definition to be passed to IAuthorisation
    /// </summary>
    public interface IAuthorisationDefinition
    {
        string Id { get; }

        /// <summary>
        /// Display name; lookups go by Id.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Operations whose permission is checked by id within this definition.
        /// </summary>
        IEnumerable<IAuthorisationOperation> Operations { get; }
    }
}
