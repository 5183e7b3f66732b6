/*
 * Represents a loaded or failed assembly for display, together with its namespace list.
 * CreateSuccessModel fills the identity fields from an AssemblyDefinitionModel and stores the
 * given namespaces. CreateFailedModel marks the entry as Error, with a zero version and no
 * namespaces. Namespaces is rebuilt from AssemblyType and the stored list on every read, so a view
 * always gets at least one entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class AssemblyViewModel : AssemblyViewModelBase
    {
        private IReadOnlyList<NamespaceViewModel> _loadedNamespaces;

        public AssemblyViewModel()
        {
        }

        private IReadOnlyList<NamespaceViewModel> LoadedNamespaces
        {
            get { return _loadedNamespaces; }
            set { _loadedNamespaces = value; }
        }

        public IReadOnlyList<NamespaceViewModel> Namespaces
        {
            get
            {
                if (AssemblyType != AssemblyType.Error)
                {
                    // A null or empty list yields a single placeholder namespace that carries an
                    // explanatory message, so the bound list still has one entry.
                    return LoadedNamespaces != null && LoadedNamespaces.Any() ? LoadedNamespaces : new[] { NamespaceWithCorruptedReasonCreate("(This assembly does not contain any namespaces.)") };
                }

                // For Error assemblies the stored list is ignored and the placeholder names the
                // path. For example, a failed "lib/a.dll" yields one entry saying that it couldn't
                // be processed.
                return new[] { NamespaceWithCorruptedReasonCreate($"The assembly {Path} couldn't be processed.") };
            }
        }

        public static AssemblyViewModel CreateSuccessModel(AssemblyDefinitionModel model, IReadOnlyList<NamespaceViewModel> namespaces, bool isIncluded, AssemblyType? type = default)
        {
            // An explicit type wins; otherwise GAC models become Gac and all others File. GAC
            // entries take FullName as Path instead of a file path.
            var assemblyType = type ?? (model.IsGac ? AssemblyType.Gac : AssemblyType.File);

            return new AssemblyViewModel
            {
                DisplayName = model.DisplayName,
                Path = model.IsGac ? model.FullName : model.Path,
                Version = model.Version,
                IsIncluded = isIncluded,
                AssemblyType = assemblyType,
                LoadedNamespaces = namespaces
            };
        }

        public static AssemblyViewModel CreateFailedModel(string assembly, string displayName)
        {
            // Version is fixed at 0.0 (new Version()) and IsIncluded at true. LoadedNamespaces
            // stays null, which Namespaces never reads for Error entries.
            return new AssemblyViewModel
            {
                DisplayName = displayName,
                Path = assembly,
                Version = new System.Version(),
                IsIncluded = true,
                AssemblyType = AssemblyType.Error
            };
        }

        /// <summary>
        /// Moves the assembly to a fully qualified new path.
        /// </summary>
        /// <param name="newPath">Fully qualified path</param>
        public void Move(string newPath)
        {
            // Only Path changes, so Equals can still match this model through DisplayName and
            // Version.
            Path = newPath;
        }

        private static NamespaceViewModel NamespaceWithCorruptedReasonCreate(string corruptedMessageReason)
        {
            // Builds a namespace entry whose content is only the reason message.
            return new NamespaceViewModel(null, true)
            {
                CorruptedReasonMessage = corruptedMessageReason
            };
        }
    }
}
