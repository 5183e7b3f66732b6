/*
 * Immutable pair of an integer index and a string identifier that is compared by value. Two
 * instances are equal when both index and identifier match, and equal instances get equal hash
 * codes, so they work as dictionary or set keys. Undefined builds a new instance with index 0 and
 * a null identifier on every access.
 */
using System;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class ContainerData.
    /// </summary>
    internal class ContainerData : IEquatable<ContainerData>
    {
        #region Ctors and Dtor
        public ContainerData(int index, string id)
        {
            Index = index;
            Id = id;
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; }

        /// <summary>
        /// Gets the undefined.
        /// </summary>
        /// <value>The undefined.</value>
        public static ContainerData Undefined => new ContainerData(0, null);
        #endregion
        #region Equality members

        /// <summary>
        /// Id is compared with string ==, which is ordinal, so two null identifiers count as equal.
        /// A null other is never equal.
        /// </summary>
        public bool Equals(ContainerData other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Index == other.Index && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // An exact type check, so an instance of a derived class never equals a base-class
            // instance, even with the same values.
            if (obj.GetType() != GetType())
                return false;
            return Equals((ContainerData)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id adds 0 to the hash. unchecked lets Index * 397 wrap on overflow
                // instead of throwing under checked arithmetic.
                return (Index * 397) ^ (Id != null ? Id.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Uses the static object.Equals, which handles null on either side before it calls the
        /// override.
        /// </summary>
        public static bool operator ==(ContainerData left, ContainerData right) =>
            Equals(left, right);

        public static bool operator !=(ContainerData left, ContainerData right) =>
            !Equals(left, right);
        #endregion
    }
}
