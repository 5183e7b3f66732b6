using System;

namespace NormeRex.Scripting.Ui.ViewModels
{
    /// <summary>
    /// Equality and hashing use only Name and IsMessageItem. The mutable IsCorrupted and IsDefault
    /// flags are left out, so an item's hash does not change while it sits in a set.
    /// </summary>
    public class NamespaceViewModel : ScriptDependencyObjectModelBase, IEquatable<NamespaceViewModel>
    {
        private readonly string name;
        private readonly bool isMessageItem;
        private bool isCorrupted;
        private bool isDefault;

        public NamespaceViewModel(string name, bool isMessageItem = false)
        {
            this.name = name;
            this.isMessageItem = isMessageItem;
        }

        /// <summary>
        /// Gets the name of the Namespace.
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// Gets whether this instance is a message item, whether a <c>Namespace</c> could not be found in the assembly.
        /// </summary>
        public bool IsMessageItem { get { return isMessageItem; } }

        /// <summary>
        /// Gets or sets whether the assembly is corrupted or not.
        /// </summary>
        public bool IsCorrupted
        {
            get { return this.isCorrupted; }
            set { this.isCorrupted = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the context of the current <c>Script</c> event.
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NamespaceViewModel);
        }

        /// <summary>
        /// Goes through the static object.Equals, which handles null on either side before calling
        /// the instance override.
        /// </summary>
        public static bool operator ==(NamespaceViewModel left, NamespaceViewModel right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(NamespaceViewModel left, NamespaceViewModel right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns a model instance that signifies an empty <c>AssemblyDefinitionModel</c> message.
        /// </summary>
        public static NamespaceViewModel GetEmptyNamespaceModel()
        {
            // A message item has a null Name. Any two empty models therefore compare equal through
            // IEquatable.
            return new NamespaceViewModel(null, true) { CorruptedReasonMessage = "(This assembly does not contain any namespaces.)" };
        }

        public bool Equals(NamespaceViewModel other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Name, other.Name) && IsMessageItem == other.IsMessageItem;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Name counts as 0, so an empty message item hashes to (0 * 397) ^
                // true.GetHashCode().
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ IsMessageItem.GetHashCode();
            }
        }
    }
}
