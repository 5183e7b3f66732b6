using System.Collections.Generic;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.SecurityManagement.Transactions
{
    /// <summary>
    /// Checks a whole set of authorisation groups; returns null when the set is valid, else the reason it is not.
    /// </summary>
    public delegate string GroupCollectionValidator(IEnumerable<AuthorisationGroup> authorisations);
}
