/*
 * Builds an assembly entry from a reflection AssemblyName. The short name becomes DisplayName, the
 * full name becomes Path and the type is always Gac. The AssemblyName itself is kept alongside
 * these fields.
 */
using System.Reflection;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class GacAssemblyViewModel : AssemblyViewModelBase
    {
        private AssemblyName _assemblyName;

        public GacAssemblyViewModel()
        {
        }

        public AssemblyName AssemblyName
        {
            get { return _assemblyName; }
            private set { _assemblyName = value; }
        }

        public static GacAssemblyViewModel CreateSuccessModel(AssemblyName name)
        {
            return new GacAssemblyViewModel
            {
                DisplayName = name.Name,
                Path = name.FullName,
                Version = name.Version,
                AssemblyType = AssemblyType.Gac,
                AssemblyName = name
            };
        }
    }
}
