/*
 * Holds the identity fields shared by assembly view models and decides when two of them count as
 * the same assembly. The setters are protected, so values come from subclass factories.
 * AssemblyType is the only property that raises a change notification, and outside code can change
 * it through SetSource. Two models are equal when their Versions match and either DisplayName or
 * Path matches, ignoring case.
 */
using System;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public abstract class AssemblyViewModelBase : ScriptDependencyObjectModelBase, IEquatable<AssemblyViewModelBase>
    {
        private string _displayName;
        private string _path;
        private Version _version;
        private AssemblyType _assemblyType;

        protected AssemblyViewModelBase()
        {
        }

        public string DisplayName
        {
            get { return _displayName; }
            protected set { _displayName = value; }
        }

        public string Path
        {
            get { return _path; }
            protected set { _path = value; }
        }

        public Version Version
        {
            get { return _version; }
            protected set { _version = value; }
        }

        public AssemblyType AssemblyType
        {
            get { return _assemblyType; }
            protected set
            {
                _assemblyType = value;
                RaisePropertyChanged(() => AssemblyType);
            }
        }

        /// <summary>
        /// Only used for assemblies that were initially failed so the model should should use a different source type afterwards.
        /// </summary>
        /// <param name="type">Assembly source type to use</param>
        public void SetSource(AssemblyType type)
        {
            // Goes through the property setter so bound views receive the AssemblyType change
            // notification.
            AssemblyType = type;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AssemblyViewModelBase);
        }

        public bool Equals(AssemblyViewModelBase other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (string.Equals(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase) || string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase)) && Equals(Version, other.Version);
        }

        public override int GetHashCode()
        {
            // Only Version is hashed because it is the one field every equal pair must share;
            // names and paths may differ between equal models.
            return Version != null ? Version.GetHashCode() : 0;
        }

        public static bool operator ==(AssemblyViewModelBase left, AssemblyViewModelBase right)
        {
            // Calls the static object.Equals, which returns true for two nulls and false when only
            // one is null, before reaching the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(AssemblyViewModelBase left, AssemblyViewModelBase right)
        {
            return !Equals(left, right);
        }
    }
}
