/*
 * Turns assembly paths or loaded assembly definitions into assembly view models, each listing the
 * namespaces found in that assembly. A path is first loaded through the loader, then its
 * namespaces are read with "A" and "XamlGeneratedNamespace" filtered out. Any namespace that also
 * appears in the default references is flagged as default and included. When loading or namespace
 * lookup fails, the user sees an error notification and the caller gets a failed model, so nothing
 * is thrown. The message text uses the event type and destination stored by SetEventDetails, so
 * that call should come before any model is built.
 */
namespace Converters
{
    using NormeRex;
    using NormeRex.PlugIns.Saam;
    using NormeRex.Scripting;
    using NormeRex.Scripting.Ui.ViewModels;
    using NormeRex.Data.Roslyn;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using EnumExtensions = NormeRex.Desktop.Tools.EnumExtensions;

    /// <summary>
    /// Holds the default namespace list, the exclusion list and the last event details across
    /// calls, so one instance keeps producing messages for the same event until SetEventDetails is
    /// called again.
    /// </summary>
    internal class AssemblyNamespaceProvider
    {
        private readonly NamespaceViewModel[] defaultNamespaces;
        private readonly string[] excludedNamespaces;
        private readonly AssemblyLoader loader;
        private readonly ISaamProvider saamProvider;
        private EventType eventType;
        private EventDestinationType eventDestinationType;

        public AssemblyNamespaceProvider(
            AssemblyLoader loader,
            ISaamProvider saamProvider)
        {
            // Each default reference namespace becomes a view model marked included and default;
            // only their names are later compared in CreateNamespaceViewModels.
            defaultNamespaces = DefaultReferences.Namespaces
                .Select(name => new NamespaceViewModel(name, false)
                {
                    IsIncluded = true,
                    IsDefault = true
                })
                .ToArray();

            excludedNamespaces = new[] { "A", "XamlGeneratedNamespace" };
            this.loader = loader ?? throw new System.ArgumentNullException(nameof(loader));
            this.saamProvider = saamProvider ?? throw new System.ArgumentNullException(nameof(saamProvider));
        }

        private AssemblyLoader Loader => loader;
        private ISaamProvider SaamProvider => saamProvider;
        private EventType EventType { get => eventType; set => eventType = value; }
        private EventDestinationType EventDestinationType { get => eventDestinationType; set => eventDestinationType = value; }

        /// <summary>
        /// Only affects the wording of later load error notifications; until it is called, both
        /// values are their enum defaults.
        /// </summary>
        public void SetEventDetails(EventType type, EventDestinationType destinationType)
        {
            EventType = type;
            EventDestinationType = destinationType;
        }

        public List<AssemblyViewModel> CreateAssemblyViewModels(string[] assemblies, AssemblyType? assemblyType)
        {
            // Each path is marked included, and input order is kept; a path that fails still
            // yields a failed model in the list.
            return assemblies.Select(assembly =>
                this.CreateAssemblyViewModel(assembly, assemblyType, true)).ToList();
        }

        public AssemblyViewModel CreateAssemblyViewModel(string assemblyPath, AssemblyType? assemblyType, bool isIncluded)
        {
            if (Loader.TryLoadAssembly(assemblyPath, out var definition))
                return this.CreateAssemblyViewModel(definition, assemblyType, isIncluded);

            var assemblyName = GetAssemblyName(assemblyPath);
            this.ShowLoadError(assemblyName);
            return AssemblyViewModel.CreateFailedModel(assemblyPath, assemblyName);
        }

        public AssemblyViewModel CreateAssemblyViewModel(AssemblyDefinitionModel definition, AssemblyType? assemblyType, bool isIncluded)
        {
            // A GAC assembly is located by its full name rather than a file path, and that string
            // is what the namespace lookup and the error model receive.
            var location = definition.IsGac ? definition.FullName : definition.Path;

            if (!TryGetNamespaces(location, out var namespaces))
            {
                var assemblyName = GetAssemblyName(location);
                this.ShowLoadError(assemblyName);
                return AssemblyViewModel.CreateFailedModel(location, assemblyName);
            }

            var namespaceViewModels = CreateNamespaceViewModels(namespaces)
                .ToArray();

            return AssemblyViewModel.CreateSuccessModel(definition, namespaceViewModels, isIncluded, assemblyType);
        }

        /// <summary>
        /// Any exception from the loader is logged and becomes false, so a bad assembly never
        /// aborts the batch in CreateAssemblyViewModels.
        /// </summary>
        private bool TryGetNamespaces(string location, out string[] namespaces)
        {
            try
            {
                namespaces = Loader.GetAssemblyNamespaces(location, excludedNamespaces)
                    .ToArray();

                return true;
            }
            catch (System.Exception exception)
            {
                namespaces = null;
                NormeRex.Common.Logger.Error($"Failed to resolve {location} namespaces: {exception.Message}", exception);
                return false;
            }
        }

        /// <summary>
        /// If the location cannot be parsed as a path and the call throws, the whole location
        /// string is used as the name instead.
        /// </summary>
        private string GetAssemblyName(string location)
        {
            try
            {
                return Path.GetFileNameWithoutExtension(location);
            }
            catch
            {
                return location;
            }
        }

        private void ShowLoadError(string assemblyName)
        {
            var message =
                $"{EnumExtensions.GetEnumDescription(EventDestinationType)} {EventType} event script could not load the specified assembly {assemblyName}";

            // Each notification gets a fresh Guid, so repeated failures are shown as separate
            // notifications.
            SaamProvider.Display(
                new NotificationKind(System.Guid.NewGuid(), null, "ScriptModuleLoadingError".AsArray()),
                SaamMessageType.Error,
                true,
                false,
                message);
        }

        /// <summary>
        /// The sequence is built lazily and is forced by the ToArray call in
        /// CreateAssemblyViewModel; an empty array yields nothing. Default namespaces missing from
        /// the assembly are not added.
        /// </summary>
        private IEnumerable<NamespaceViewModel> CreateNamespaceViewModels(string[] namespaces)
        {
            if (namespaces.Any())
            {
                foreach (var namespaceName in namespaces)
                {
                    var viewModel = new NamespaceViewModel(namespaceName, false);

                    // The name match is an exact, case-sensitive string comparison, and each match
                    // gets a new view model rather than the shared default instance.
                    if (defaultNamespaces.Any(defaultNamespace => string.Equals(defaultNamespace.Name, namespaceName)))
                    {
                        viewModel.IsDefault = true;
                        viewModel.IsIncluded = true;
                    }

                    yield return viewModel;
                }
            }
        }
    }
}
