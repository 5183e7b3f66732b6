namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using Mono.Cecil;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.MatrixTransform.EditorControl;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.PropertyGrid;
    using NormeRex.PlugIns.Saam;
    using Xunit;
    using static AnswerFakes;

    /// <summary>
    /// The views' bindings, read from their XAML (WPF does not run here): each path names a public property of the view
    /// model the view is given. The members are read with Cecil from the built library, since a view model whose
    /// fields or properties name WPF types does not load under Mono.
    /// </summary>
    public class ViewBindingsTests
    {
        private const string EditorViewModels = "NormeRex.MatrixTransform.EditorControl.ViewModels.";
        private const string EditorViews = "src/NormeRex/MatrixTransform/EditorControl/";
        private static readonly XNamespace Design = "http://schemas.microsoft.com/expression/blend/2008";

        /// <summary>
        /// A row: the XAML file (from the repository's top folder) and the full name of the view model it is given.
        /// </summary>
        [Theory]
        [InlineData(EditorViews + "EditorControl.xaml", EditorViewModels + "MainWindowViewModel")]
        [InlineData(EditorViews + "Views/TransformSection.xaml", EditorViewModels + "TransformSectionViewModel")]
        [InlineData(EditorViews + "Views/MatrixSection.xaml", EditorViewModels + "MatrixSectionViewModel")]
        [InlineData(EditorViews + "Views/ReportSection.xaml", EditorViewModels + "ReportSectionViewModel")]
        [InlineData(EditorViews + "Views/XmlSection.xaml", EditorViewModels + "XmlSectionViewModel")]
        [InlineData(EditorViews + "Views/TableTreeSection.xaml", EditorViewModels + "EvaluationSectionViewModel")]
        [InlineData(EditorViews + "Views/ConfigurationManager.xaml", EditorViewModels + "ConfigurationViewModelBase")]
        [InlineData("src/NormeRex/Scripting/Ui/EventScriptingControl.xaml", "NormeRex.Scripting.Ui.ViewModels.EventScriptingViewModel")]
        [InlineData("src/NormeRex/Desktop/Analysis/Views/ParamEntryListControl.xaml", "ImportWizard.TransformParameterEditor")]
        [InlineData("src/ImportWizard/MainWindow.xaml", "ImportWizard.AnalysisViewModel")]
        [InlineData("src/ImportWizard/SampleTypeEditorWindow.xaml", "ImportWizard.SampleTypeSelectionViewModel")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/WarningStepControl.xaml", "NormeRex.Desktop.Wizard.Steps.WarningStepViewModel")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/FailureStepControl.xaml", "NormeRex.Desktop.Wizard.Steps.FailureStepViewModel")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/DataTypeSelectionStepControl.xaml", "ImportWizard.DataTypeSelectionStep")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/LayoutsManagementControl.xaml", "ImportWizard.LayoutManagementViewModel")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/LayoutsManagementControl.xaml", "ImportWizard.LayoutManagementSectionViewModel")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/SampleTypeSelectionControl.xaml", "ImportWizard.SampleTypeSelectionStep")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/ExcelTextImportConfigurationControl.xaml", "NormeRex.Desktop.Wizard.Steps.ExcelTextImportConfigurationViewModel")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/TemplatedDestinationControl.xaml", "NormeRex.Desktop.Wizard.Steps.TemplatedDestinationViewModel")]
        [InlineData("src/NormeRex/Desktop/Controls/FolderPollIntegrationControl.xaml", "NormeRex.Desktop.Controls.FolderPollIntegrationViewModel")]
        [InlineData("src/NormeRex/Desktop/Wizard/Steps/WorkbookMeasurementsSelectionStepControl.xaml", "NormeRex.Desktop.Wizard.Steps.MeasurementsCellsStepViewModelBase")]
        [InlineData("src/NormeRex/Scripting/Ui/BrowseAssembliesControl.xaml", "NormeRex.Scripting.Ui.ViewModels.GacAssemblyViewModel")]
        [InlineData("src/ImportWizard/ResultsNamingWindow.xaml", "ImportWizard.PackageNamingViewModel")]
        [InlineData("src/Security/Common/Support/loginwindow.xaml", "Security.Common.Support.AuthenticationContext")]
        [InlineData("src/NormeRex/Desktop/QualityControl/Wizard/Views/DataSpecificationStepControl.xaml", "NormeRex.Desktop.QualityControl.Wizard.ViewModels.DataSpecificationStepViewModel")]
        [InlineData("src/NormeRex/Desktop/QualityControl/Wizard/Views/ObservationStepControl.xaml", "NormeRex.Desktop.QualityControl.Wizard.ViewModels.ObservationStepViewModel")]
        [InlineData("src/NormeRex/Desktop/QualityControl/Wizard/Views/FinishStepControl.xaml", "NormeRex.Desktop.QualityControl.Wizard.ViewModels.FinishStepViewModel")]
        [InlineData("src/NormeRex/Desktop/ProtocolWizard/Views/DataOriginStepControl.xaml", "ImportWizard.DataSourceStep")]
        [InlineData("src/NormeRex/Desktop/ProtocolWizard/Views/DataTypeConfigurationStepControl.xaml", "ImportWizard.DataTypeConfigurationStep")]
        [InlineData("src/NormeRex/Desktop/ProtocolWizard/Views/LayoutDimensionsStepControl.xaml", "ImportWizard.RackDimensionsViewModel")]
        [InlineData("src/NormeRex/Desktop/ProtocolWizard/Views/ImportScriptSelectionStepControl.xaml", "NormeRex.Desktop.Wizard.Steps.ViewModels.ImportScriptSelectionViewModel")]
        [InlineData("src/NormeRex/Desktop/ProtocolWizard/Views/ExampleMeasurementsStepControl.xaml", "ImportWizard.ExampleMeasurementsStepViewModel")]
        [InlineData("src/NormeRex/Desktop/ProtocolWizard/Views/DataReviewStepControl.xaml", "ImportWizard.DataReviewStep")]
        [InlineData("src/NormeRex/Desktop/ProtocolWizard/Views/FinishStepControl.xaml", "ImportWizard.ProtocolSummaryStep")]
        [InlineData("src/NormeRex/Security/Common/UI/filtercontrol.xaml", "Reporting.AuditTrailReport")]
        [InlineData("src/NormeRex/Security/Common/UI/filtercontrol.xaml", "Reporting.LoginLogProvider")]
        [InlineData("src/App/Archiving/ArchiveSettingsWindow.xaml", "App.Archiving.ArchiveViewModel")]
        [InlineData("src/FillSettingsEditorHost/FillSettingsEditorWindow.xaml", "FillSettingsEditorHost.FillSettingsEditor")]
        [InlineData("src/NormeRex/Desktop/Explorer/Views/LocalResultsPreviewControl.xaml", "NormeRex.Desktop.Explorer.ViewModels.LocalResultsPreviewViewModel")]
        [InlineData("src/NormeRex/Desktop/Security/ConfigurationSummary/ConfigurationSummaryWindow.xaml", "NormeRex.Desktop.Security.ConfigurationSummary.ViewModels.ConfigurationSummaryMainViewModel")]
        [InlineData("src/NormeRex/Desktop/Explorer/Views/FileExplorerControl.xaml", "NormeRex.Desktop.Explorer.ViewModels.FolderStepViewModel")]
        [InlineData("src/NormeRex/Desktop/Analysis/Launcher/MainWindow.xaml", "NormeRex.Desktop.Analysis.Launcher.ViewModels.MainViewModel")]
        [InlineData("src/NormeRex/Desktop/Explorer/Views/AssayProtocolPreviewControl.xaml", "NormeRex.Desktop.Explorer.ViewModels.LocalProtocolPreviewViewModel")]
        [InlineData("src/App/MainWindow.xaml", "NormeRex.Desktop.Nivo.Launcher.ViewModels.MainWindowViewModel")]
        [InlineData("src/NormeRex/Desktop/Controls/CommandLine/AnalysisLaunchParametersEditor.xaml", "App.ParameterEditorHost")]
        [InlineData("src/NormeRex/Desktop/Explorer/Views/NivoPageControl.xaml", "NormeRex.Desktop.Explorer.ViewModels.NivoStepViewModel")]
        [InlineData("src/NormeRex/Desktop/Licensing/UI/Views/LicenseWizardWindow.xaml", "Activation.Wizard.LicenseWizardViewModel")]
        [InlineData("src/Activation/Wizard/SubscriptionLicenseActivationControl.xaml", "Activation.Wizard.SubscriptionLoginStepViewModel")]
        [InlineData("src/Activation/Wizard/UserRegistrationControl.xaml", "Activation.Wizard.RegistrationStepViewModel")]
        [InlineData("src/Activation/Wizard/SuccessfulCompletionDetailsControl.xaml", "Activation.Wizard.ActivationResultViewModel")]
        [InlineData("src/NormeRex/Desktop/Licensing/UI/Views/licensetypeselectioncontrol.xaml", "Activation.Wizard.LicenseActivationChoiceViewModel")]
        [InlineData("src/NormeRex/Desktop/Licensing/UI/Views/SerialLicenseActivationControl.xaml", "Activation.Wizard.SerialActivationStep")]
        [InlineData("src/NormeRex/Desktop/Licensing/UI/Views/ManualLicenseActivationControl.xaml", "Activation.Wizard.ManualActivationStepViewModel")]
        [InlineData("src/NormeRex/Desktop/Licensing/UI/Views/OfflineOperationUriControl.xaml", "Activation.Wizard.ActivationLinkStepViewModel")]
        [InlineData("src/NormeRex/Desktop/Licensing/UI/Views/PerformingOperationControl.xaml", "Activation.Wizard.BackgroundOperationStep")]
        [InlineData("src/NormeRex/Desktop/DataCertification/Validator/MainWindow.xaml", "NormeRex.Desktop.DataCertification.Validator.ViewModels.MainWindowViewModel")]
        [InlineData("src/NormeRex/Desktop/Controls/LayoutEditor/LayoutEditor.xaml", "NormeRex.Desktop.Controls.LayoutEditor.LayoutEditorViewModel")]
        [InlineData("src/NormeRex/Scripting/Ui/ScriptCodeEditorControl.xaml", "NormeRex.Scripting.Ui.ViewModels.ScriptCodeEditorViewModel")]
        public void EachBindingOfTheViewNamesAPublicPropertyOfItsViewModel(string xaml, string viewModel)
        {
            var type = LibraryResourcesTests.LibraryModule.Value.GetType(viewModel);
            Assert.NotNull(type);
            var view = XDocument.Load(Path.Combine(LibraryResourcesTests.RepositoryRoot(), xaml));
            var checkedPaths = new List<string>();

            var faults = Faults(view.Root, type, checkedPaths).ToList();

            Assert.Empty(faults);
            Assert.NotEmpty(checkedPaths);
        }

        /// <summary>
        /// A row: the XAML file, an event one of its elements names and the handler it names for it. The handler is a
        /// method of the view's class (x:Class) taking the sender and the event's arguments. An event of WPF's own
        /// elements is subscribed by the class's connector (compiled from the XAML); one of an element of the library's
        /// own types is hooked by name as the page loads, so the method's parameters are those of the event's delegate.
        /// </summary>
        [Theory]
        [InlineData("src/NormeRex/Desktop/Analysis/Views/ParamEntryListControl.xaml", "PreviewTextInput", "NumericTextBoxPreviewTextInput")]
        [InlineData("src/NormeRex/Desktop/Analysis/Views/ParamEntryListControl.xaml", "PreviewKeyDown", "NumericTextBoxPreviewKeyDown")]
        [InlineData("src/NormeRex/Desktop/AnalysisControls/AnalysisControl.xaml", "ZoomOccurred", "OnZoomOccurred")]
        [InlineData("src/NormeRex/Desktop/AnalysisControls/AnalysisControl.xaml", "ZoomSkipped", "OnZoomSkipped")]
        [InlineData("src/NormeRex/Desktop/PlateControl/PlateControl3D.xaml", "SizeChanged", "BasicPlateControl_SizeChanged")]
        public void EachHandlerTheViewNamesIsAMethodOfItsClassThatTakesTheEvent(string xaml, string eventName, string handler)
        {
            var library = LibraryResourcesTests.LibraryModule.Value;
            var view = XDocument.Load(Path.Combine(LibraryResourcesTests.RepositoryRoot(), xaml));
            var type = library.GetType((string)view.Root.Attribute(XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Class"));
            var method = type.Methods.Single(m => m.Name == handler);
            var elements = view.Descendants().Where(e => (string)e.Attribute(eventName) == handler).ToList();

            Assert.NotEmpty(elements);
            Assert.Equal(2, method.Parameters.Count);
            Assert.EndsWith("EventArgs", method.Parameters[1].ParameterType.Name);
            foreach (var element in elements)
            {
                var clr = Regex.Match(element.Name.NamespaceName, "^clr-namespace:([^;]+)$");
                var own = clr.Success ? library.GetType(clr.Groups[1].Value + "." + element.Name.LocalName) : null;
                if (own == null)
                {
                    Assert.Contains(type.Methods.Where(m => m.HasBody && m.Name.EndsWith("Connect")).SelectMany(m => m.Body.Instructions),
                        i => i.OpCode == Mono.Cecil.Cil.OpCodes.Ldftn && ((MethodReference)i.Operand).Name == handler);
                    continue;
                }

                var declared = own.Events.SingleOrDefault(e => e.Name == eventName);
                if (declared != null)
                {
                    var invoke = Resolve(declared.EventType).Methods.Single(m => m.Name == "Invoke");
                    Assert.Equal(invoke.Parameters.Select(p => p.ParameterType.FullName), method.Parameters.Select(p => p.ParameterType.FullName));
                }
            }
        }

        /// <summary>
        /// The XML tab as the editor builds it: EditorControl.xaml gives its XmlSection the main view model's property of
        /// the type the section's Save casts its DataContext to, and the editor's container (a child of the protocol's,
        /// where the hub stands once, with the main view model as its singleton) makes that view model on the editor's
        /// hub. Mono cannot make MainWindowViewModel itself (its transform and report sections hold WPF's Run); the view
        /// derives from WPF's UserControl, so its cast is read with Cecil.
        /// </summary>
        [Fact]
        public void TheXmlTabIsGivenTheXmlSectionViewModelItsSaveCastsTo()
        {
            var editorControl = XDocument.Load(Path.Combine(LibraryResourcesTests.RepositoryRoot(), EditorViews + "EditorControl.xaml"));
            var section = editorControl.Descendants().Single(e => e.Name.LocalName == "XmlSection");
            var given = typeof(TransformsDataHub).Assembly.GetType(EditorViewModels + "MainWindowViewModel", true)
                .GetProperty(BindingPath((string)section.Attribute("DataContext"))).PropertyType;
            var castTo = LibraryResourcesTests.LibraryModule.Value.GetType("NormeRex.MatrixTransform.EditorControl.Views.XmlSection")
                .Properties.Single(p => p.Name == "ViewModel").PropertyType.FullName;
            Assert.Equal(castTo, given.FullName);

            var protocol = new MatrixTransformAnalysis { Raw = new[] { new RawMatrix { Id = "Raw1", Name = "Raw1", Type = RawMatrixType.Endpoint } } };
            using (var host = new DependencyContainer())
            {
                host.RegisterInstance(Fake<ICommonSettings>());
                host.RegisterInstance(Fake<ISaamProvider>());
                host.RegisterInstance(Fake<INotificationService>());
                host.RegisterInstance(Fake<ILocalSettingsProvider>());
                host.RegisterInstance(Fake<ILicenseFeatures>());
                // The security client names WPF's Window and cannot load here.
                host.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);
                host.RegisterSingleton<TransformsDataHub>();
                var hub = host.Resolve<TransformsDataHub>();
                hub.ApplyExternalContext(Fake<IExternalContext>());
                hub.ApplySupportedMeasurements(new SupportedMeasurements(protocol.GetRawMatrices(), 12, 8));
                hub.ApplyConfigXml(ModelSerializer.SerializeToString(protocol));
                var editor = host.CreateChildContainer();
                typeof(IDependencyContainer).GetMethods().Single(m => m.Name == "RegisterSingleton" && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0)
                    .MakeGenericMethod(typeof(TransformsDataHub).Assembly.GetType(EditorViewModels + "MainWindowViewModel", true)).Invoke(editor, null);

                var xmlSection = typeof(IDependencyContainer).GetMethods().Single(m => m.Name == "Resolve" && m.GetParameters().Length == 0)
                    .MakeGenericMethod(given).Invoke(editor, null);

                Assert.IsType(given, xmlSection);
                Assert.Contains("Raw1", hub.ConfigXml);
                Assert.Equal(hub.ConfigXml, given.GetProperty("ConfigXml").GetValue(xmlSection));
                // Unedited, leaving the tab saves nothing (Save returns at once).
                Assert.False((bool)given.GetProperty("IsApplyEnabled").GetValue(xmlSection));
            }
        }

        /// <summary>
        /// The faults of an element's bindings and of its children's, each path checked against the view model type its
        /// element is given, member by member (a dotted path through the type of each property, as far as it is read
        /// here). The type an element's bindings run on is, in this order: the type its d:DataContext names
        /// ({d:DesignInstance p:T}), the type its DataType names ({x:Type p:T}), none within a template or style that
        /// names neither (its items are of another type), else its parent's. A DataContext binding is checked on that
        /// type and gives its property's type to the element's other bindings and its children. A binding that names
        /// its own source (ElementName, RelativeSource, Source), has no path, or a path part that is attached or indexed
        /// ("(...)", "[...]") is not checked from there on; nor are bindings written as elements.
        /// </summary>
        private static IEnumerable<string> Faults(XElement element, TypeDefinition context, List<string> checkedPaths)
        {
            var type = DesignType(element) ?? TypeOf(element, (string)element.Attribute("DataType"))
                       ?? (IsTemplateOrStyle(element) ? null : context);

            var dataContext = BindingPath((string)element.Attribute("DataContext"));
            if (element.Attribute("DataContext") != null)
            {
                var faults = type == null || dataContext == null ? new List<string>() : Check(type, dataContext, checkedPaths, out type);
                foreach (var fault in faults)
                {
                    yield return fault;
                }

                if (dataContext == null)
                {
                    type = null;
                }
            }

            if (type != null)
            {
                var paths = element.Attributes()
                    .Where(a => a.Name.LocalName != "DataContext" && a.Name.Namespace != Design)
                    .Select(a => BindingPath(a.Value))
                    .Where(p => p != null);
                foreach (var fault in paths.SelectMany(p => Check(type, p, checkedPaths, out _)))
                {
                    yield return fault;
                }
            }

            foreach (var fault in element.Elements().SelectMany(child => Faults(child, type, checkedPaths)))
            {
                yield return fault;
            }
        }

        private static bool IsTemplateOrStyle(XElement element) =>
            element.Name.LocalName.EndsWith("Template", StringComparison.Ordinal) || element.Name.LocalName == "Style";

        private static TypeDefinition DesignType(XElement element)
        {
            var designInstance = Regex.Match((string)element.Attribute(Design + "DataContext") ?? string.Empty,
                @"^\{d:DesignInstance\s+(?:Type=)?(\w+:\w+)");
            return designInstance.Success ? TypeOf(element, "{x:Type " + designInstance.Groups[1].Value + "}") : null;
        }

        private static TypeDefinition TypeOf(XElement element, string typeExtension) =>
            typeExtension == null ? null : LibraryResourcesTests.ResolveType(element, typeExtension);

        /// <summary>
        /// The path of a {Binding ...} (its first unnamed argument or its Path=), or null.
        /// </summary>
        private static string BindingPath(string value)
        {
            var binding = Regex.Match(value ?? string.Empty, @"^\{Binding(?:\s+(.*))?\}$", RegexOptions.Singleline);
            if (!binding.Success)
            {
                return null;
            }

            string path = null;
            foreach (var argument in TopLevelArguments(binding.Groups[1].Value))
            {
                var equals = argument.IndexOf('=');
                var name = equals < 0 ? null : argument.Substring(0, equals).Trim();
                if (name == "ElementName" || name == "RelativeSource" || name == "Source")
                {
                    return null;
                }

                if (name == null || name == "Path")
                {
                    path = argument.Substring(equals + 1).Trim();
                }
            }

            return path == "." || path == string.Empty ? null : path;
        }

        /// <summary>
        /// A markup extension's arguments: split at the commas that stand outside nested braces.
        /// </summary>
        private static IEnumerable<string> TopLevelArguments(string arguments)
        {
            var depth = 0;
            var start = 0;
            for (var i = 0; i < arguments.Length; i++)
            {
                depth += arguments[i] == '{' ? 1 : arguments[i] == '}' ? -1 : 0;
                if (arguments[i] == ',' && depth == 0)
                {
                    yield return arguments.Substring(start, i - start);
                    start = i + 1;
                }
            }

            yield return arguments.Substring(start);
        }

        /// <summary>
        /// Checks a path member by member; gives the type of its last property (null where it is not read here).
        /// </summary>
        private static List<string> Check(TypeDefinition type, string path, List<string> checkedPaths, out TypeDefinition last)
        {
            checkedPaths.Add(path);
            last = type;
            foreach (var part in path.Split('.'))
            {
                if (last == null || part.Contains("(") || part.Contains("["))
                {
                    last = null;
                    break;
                }

                var property = PublicProperty(last, part);
                if (property == null)
                {
                    var fault = path + ": " + last.FullName + " has no public property " + part;
                    last = null;
                    return new List<string> { fault };
                }

                last = Resolve(property.PropertyType);
            }

            return new List<string>();
        }

        /// <summary>
        /// A public property of the type, of its base types or of the interfaces it extends.
        /// </summary>
        internal static PropertyDefinition PublicProperty(TypeDefinition type, string name)
        {
            for (var t = type; t != null; t = Resolve(t.BaseType))
            {
                var property = t.Properties.FirstOrDefault(p => p.Name == name && (p.GetMethod ?? p.SetMethod).IsPublic)
                               ?? t.Interfaces.Select(i => Resolve(i.InterfaceType)).Where(i => i != null)
                                   .Select(i => PublicProperty(i, name)).FirstOrDefault(p => p != null);
                if (property != null)
                {
                    return property;
                }
            }

            return null;
        }

        /// <summary>
        /// The definition of a type (null for a generic parameter or a type whose assembly is not found here).
        /// </summary>
        internal static TypeDefinition Resolve(TypeReference type)
        {
            try
            {
                return type?.Resolve();
            }
            catch (AssemblyResolutionException)
            {
                return null;
            }
        }
    }
}
