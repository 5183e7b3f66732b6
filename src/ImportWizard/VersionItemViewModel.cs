/*
 * Holds one results version with its index and a display name such as "Version 3 (pending)".
 * ToString returns that name, so plain-text displays show it.
 */
using GalaSoft.MvvmLight;
using NormeRex.PlugIns.Packages;

namespace ImportWizard
{
    internal class VersionItemViewModel : ViewModelBase
    {
        private readonly string _name;
        private IAssayPackageResultsVersion _version;
        private int _index;

        public VersionItemViewModel(int index, IAssayPackageResultsVersion version, bool isPending = false)
        {
            _index = index;
            // isPending only changes the label; index 2 without it gives "Version 2".
            _name = "Version " + index + (isPending ? " (pending)" : "");
            Version = version;
        }

        public string Name => _name;
        public IAssayPackageResultsVersion Version { get => _version; set => _version = value; }
        public int Index { get => _index; private set => _index = value; }

        public override string ToString()
        {
            return Name;
        }
    }
}
