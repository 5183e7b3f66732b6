namespace NormeRex.Scripting.Ui.ViewModels
{
    /// <summary>
    /// Entry for a recently loaded or commonly used assembly, keeping the definition needed to load
    /// it again.
    /// </summary>
    public class RecentAssemblyViewModel : AssemblyViewModelBase
    {
        private bool _isCommon;
        private AssemblyDefinitionModel _definitionModel;

        public RecentAssemblyViewModel()
        {
        }

        /// <summary>
        /// IsCommon property differentiates a recently accessed assembly or a commonly used assembly for grouping
        /// </summary>
        public bool IsCommon
        {
            get { return _isCommon; }
            private set { _isCommon = value; }
        }

        /// <summary>
        /// <see cref="GroupStyle"/> will use this to categorize commonly used assemblies and recently loaded assemblies
        /// </summary>
        public string AssemblyGroup => IsCommon ? "Common" : "Recent";

        /// <summary>
        /// Definition model provides information about how to load the assembly
        /// </summary>
        public AssemblyDefinitionModel DefinitionModel
        {
            get { return _definitionModel; }
            private set { _definitionModel = value; }
        }

        public static RecentAssemblyViewModel CreateSuccessModel(AssemblyDefinitionModel model, bool isIncluded = false)
        {
            // GAC entries are keyed by full name, file entries by path, matching
            // AssemblyViewModel.CreateSuccessModel.
            AssemblyType assemblyType = model.IsGac ? AssemblyType.Gac : AssemblyType.File;
            
            return new RecentAssemblyViewModel
            {
                DisplayName = model.DisplayName,
                Path = model.IsGac ? model.FullName : model.Path,
                Version = model.Version,
                IsIncluded = isIncluded,
                AssemblyType = assemblyType,
                DefinitionModel = model
            };
        }

        /// <summary>
        /// Changes the recently loaded assembly to a commonly used one
        /// </summary>
        public void MakeCommon()
        {
            // One-way change with no notification, so grouping updates only when the view reads
            // AssemblyGroup again.
            IsCommon = true;
        }
    }
}
