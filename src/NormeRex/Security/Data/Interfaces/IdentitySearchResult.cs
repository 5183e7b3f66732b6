/*
 * Immutable, enumerable collection of security identities with completeness and success flags.
 * Each Append builds a new result instead of changing this one, so results from several searches
 * can be combined by chaining calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Security.Data.Interfaces
{
    public class IdentitySearchResult : IEnumerable<ISecurityIdentity>
    {
        private readonly IReadOnlyList<ISecurityIdentity> _result;
        private readonly bool _isComplete;
        private readonly bool _isSuccess;

        public IdentitySearchResult(IReadOnlyList<ISecurityIdentity> result, bool isComplete, bool isSuccess)
        {
            // A null list becomes empty, so enumeration and Append never meet a null source. A
            // non-null list is kept by reference.
            _result = result ?? new List<ISecurityIdentity>();
            _isComplete = isComplete;
            _isSuccess = isSuccess;
        }

        private IReadOnlyList<ISecurityIdentity> Result => _result;

        public bool IsComplete => _isComplete;

        public bool IsSuccess => _isSuccess;

        public IdentitySearchResult Append(IdentitySearchResult other)
        {
            var result = this.Concat(other).ToList();
            // Merged flags are true only when both sides are true, so a complete result appended
            // with an incomplete one has IsComplete false. A null other makes Concat throw.
            var isComplete = IsComplete && other.IsComplete;
            var isSuccess = IsSuccess && other.IsSuccess;

            return new IdentitySearchResult(result, isComplete, isSuccess);
        }

        public IdentitySearchResult Append(IEnumerable<ISecurityIdentity> identities)
        {
            var result = this.Concat(identities).ToList();
            return new IdentitySearchResult(result, IsComplete, IsSuccess);
        }

        #region IEnumerable implementation

        public IEnumerator<ISecurityIdentity> GetEnumerator() => Result.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion
    }
}
