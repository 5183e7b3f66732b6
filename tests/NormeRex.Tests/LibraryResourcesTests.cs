namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using Mono.Cecil;
    using Mono.Cecil.Cil;
    using NormeRex.Assets;
    using Xunit;

    /// <summary>
    /// The resources the library's code loads: the images, icons and pages it names by pack URI, found in the built
    /// library as WPF's Application.GetResourceStream finds them (the part of the URI after ";component/", lower-cased,
    /// in the assembly's "&lt;name&gt;.g" resources, a page's ".xaml" read as its ".baml"), the images it reads from its
    /// manifest, and the default styles of the generic dictionary with the template parts their controls look up.
    /// WPF itself does not run here, so the URIs are those the code builds (ResourceLoader) or writes, read the
    /// way WPF reads them; the "pack" scheme is registered by WPF's PackUriHelper.
    /// </summary>
    public class LibraryResourcesTests
    {
        private static readonly Assembly Library = typeof(ResourceLoader).Assembly;

        static LibraryResourcesTests()
        {
            // The scheme is registered by WPF's PackUriHelper itself (its class constructor, as WPF and the OpenXml
            // packages first use it), so that it stands once, with PackUriHelper's own parser, for every test after.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(Type.GetType("System.IO.Packaging.PackUriHelper, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true).TypeHandle);
        }

        [Fact]
        public void EachImageAndIconTheAssetClassesLoadStandsInTheLibrary()
        {
            // The loader the asset classes share (ResourceHost) and the names their getters hand it.
            var host = Library.GetType("NormeRex.Support.ResourceHost", true);
            var loader = (ResourceLoader)host.GetProperty("Resources", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            var imageFolder = (string)typeof(ResourceLoader).GetProperty("ImageFolder", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader);

            var loads = LoaderCallsOfAssetClasses().ToList();

            Assert.Contains(loads, l => l.Name == "edit" && l.Ext == ".png");
            Assert.Contains(loads, l => l.Name == "lock256" && l.Ext == ".ico");
            var missing = loads.Where(l => OpenLibraryPart(LoaderUri(loader, imageFolder, l.Name, l.Ext)) == null)
                .Select(l => l.Name + l.Ext).ToList();
            Assert.Empty(missing);
        }

        [Theory]
        [InlineData("Assets")] // the Explorer's start (its App.xaml.cs)
        [InlineData("Assets/Images")] // the Analysis program's start (its app.xaml.cs)
        public void TheSplashImageTheProgramsLoadStandsInTheLibraryAsAPicture(string folder)
        {
            var loader = new ResourceLoader(Library, folder, "Fonts", "Cursors");

            using (var stream = OpenLibraryPart(LoaderUri(loader, folder, "SplashScreen", ".png")))
            {
                Assert.NotNull(stream);
                var header = new byte[4];
                stream.Read(header, 0, 4);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, header);
            }
        }

        [Theory]
        [InlineData("/NormeRex;component/Resources/loading.gif")] // ReportViewControl.xaml
        [InlineData("pack://application:,,,/NormeRex;component/Assets/Images/Tick16.png")] // SymbolModel, QualificationRuleModel
        [InlineData("pack://application:,,,/NormeRex;component/Assets/Images/Cross16.png")]
        [InlineData("pack://application:,,,/NormeRex;component/Assets/Images/Question16.png")]
        [InlineData("/NormeRex;component/Assets/Images/Copy16.png")] // SpreadSheetGearHelper
        [InlineData("/NormeRex;component/Assets/Icons/placeholder.png")] // AssayPreviewViewModelBase
        [InlineData("pack://application:,,,/NormeRex;component/Assets/Images/check16.png")] // ImpersonationConfigurationViewModel
        [InlineData("pack://application:,,,/NormeRex;component/Assets/Images/CancelIcon.png")]
        public void AnImageTheViewsNameByPackUriStandsInTheLibrary(string uri)
        {
            using (var stream = OpenLibraryPart(new Uri(uri, UriKind.RelativeOrAbsolute)))
            {
                Assert.NotNull(stream);
            }
        }

        [Theory]
        [InlineData("NormeRex.Desktop.ExcelChartEditor.Assets.Help16.png")] // ChartHelpProvider
        [InlineData("NormeRex.Desktop.Licensing.UI.Assets.Copy.png")] // ImageBinder
        [InlineData("NormeRex.Desktop.Licensing.UI.Assets.Warning.png")]
        [InlineData("NormeRex.Desktop.Licensing.UI.Assets.save.png")]
        [InlineData("NormeRex.Desktop.Licensing.UI.Assets.Info.png")]
        [InlineData("NormeRex.Desktop.Licensing.UI.Assets.Paste.png")]
        [InlineData("NormeRex.Assets.normerex.png")] // ProtocolWizardStep (the package logo)
        public void AnImageTheCodeReadsFromTheLibrarysManifestStandsThere(string name)
        {
            using (var stream = Library.GetManifestResourceStream(name))
            {
                Assert.NotNull(stream);
            }
        }

        [Theory]
        [InlineData("NormeRex.Desktop.AnalysisControls.AnalysisControl")]
        [InlineData("NormeRex.Desktop.Controls.Overview")]
        [InlineData("NormeRex.Scripting.Ui.AssembliesTabControl")]
        [InlineData("NormeRex.Scripting.Ui.RecentAssembliesControl")]
        [InlineData("NormeRex.Scripting.Ui.DialogBase")]
        public void AViewWithAHandWrittenConnectorLoadsAPageOfTheLibrary(string typeName)
        {
            var initialize = LibraryModule.Value.GetType(typeName).Methods.Single(m => m.Name == "InitializeComponent");
            var uri = initialize.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldstr).Select(i => (string)i.Operand)
                .Single(s => s.Contains(";component/"));

            using (var stream = OpenLibraryPart(new Uri(uri, UriKind.Relative)))
            {
                Assert.NotNull(stream);
            }
        }

        [Fact]
        public void EachPageOfTheLibraryIsStoredUnderTheNameItsInitializeComponentAsksFor()
        {
            // The pages compiled from copies (the csproj's XamlCopy, pages whose file name another built page has).
            var copies = new[]
            {
                "app/mainwindow", "importwizard/mainwindow", "importwizard/wizardmainwindow", "normerex/desktop/analysis/app",
                "normerex/desktop/datacertification/validator/app", "normerex/desktop/datacertification/validator/mainwindow",
                "normerex/desktop/excelcharteditor/mainwindow", "normerex/desktop/explorer/app",
                "normerex/desktop/explorer/views/mainwindow", "normerex/desktop/explorer/views/splashscreen",
                "normerex/desktop/layouteditor/client/app", "normerex/desktop/protocolwizard/views/finishstepcontrol",
                "normerex/desktop/protocolwizard/views/resultsnamingwindow", "normerex/desktop/security/configurationsummary/app",
                "normerex/desktop/security/setupwizard/app", "normerex/security/usermanagement/editgroupwindow",
                "usermanagementlibrary/changepasswordwindow", "usermanagementlibrary/groupmanagementwindow",
                "usermanagementlibrary/securityoptionswindow", "usermanagementlibrary/userdetailswindow",
                "usermanagementlibrary/usermanagementwindow", "usermanagementlibrary/waitingwindow",
            }.Select(page => "/NormeRex;component/xaml/" + page + ".xaml");
            var asked = LibraryModule.Value.Types.SelectMany(t => t.Methods).Where(m => m.Name == "InitializeComponent" && m.HasBody)
                .SelectMany(m => m.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldstr).Select(i => (string)i.Operand))
                .Where(s => s.Contains(";component/")).ToList();
            var stored = new List<string>();
            using (var reader = new ResourceReader(Library.GetManifestResourceStream(Library.GetName().Name + ".g.resources")))
            {
                var entry = reader.GetEnumerator();
                while (entry.MoveNext())
                {
                    stored.Add((string)entry.Key);
                }
            }

            Assert.Subset(new HashSet<string>(asked), new HashSet<string>(copies));
            Assert.Empty(stored.Where(name => name.StartsWith("obj/")));
            Assert.Empty(asked.Where(uri => OpenLibraryPart(new Uri(uri, UriKind.Relative)) == null));
        }

        [Fact]
        public void EachStyleOfTheGenericDictionaryTargetsABuiltControlWithThePartsItLooksUp()
        {
            var dictionary = XDocument.Load(Path.Combine(RepositoryRoot(), "src", "NormeRex", "Desktop", "MeasurementsEditor", "Themes", "Generic.xaml"));
            var styles = dictionary.Root.Elements().Where(e => e.Name.LocalName == "Style").ToList();
            var faults = new List<string>();

            foreach (var style in styles)
            {
                var type = ResolveType(style, style.Attribute("TargetType")?.Value);
                if (type == null)
                {
                    faults.Add("no control for " + style.Attribute("TargetType")?.Value);
                    continue;
                }

                var names = TemplateNames(dictionary, styles, style);
                faults.AddRange(PartsLookedUp(type).Where(part => !names.Contains(part)).Select(part => type.Name + " lacks " + part));
            }

            Assert.True(styles.Count > 20);
            Assert.Empty(faults);
        }

        internal static readonly Lazy<ModuleDefinition> LibraryModule = new Lazy<ModuleDefinition>(() => ModuleDefinition.ReadModule(Library.Location));

        /// <summary>
        /// The name and extension each getter of the asset classes (ImageResources.cs) hands to the loader's
        /// LoadImage or LoadIcon: the first and the last string the getter loads (a default extension is written in
        /// by the compiler).
        /// </summary>
        private static IEnumerable<(string Name, string Ext)> LoaderCallsOfAssetClasses()
        {
            var assetClasses = LibraryModule.Value.Types.Where(t => t.Namespace == "NormeRex.Assets" && t.IsAbstract && t.IsSealed);
            foreach (var getter in assetClasses.SelectMany(t => t.Methods).Where(m => m.HasBody))
            {
                var calls = getter.Body.Instructions.OfType<Instruction>()
                    .Any(i => i.Operand is MethodReference m && m.DeclaringType.Name == "ResourceLoader" && (m.Name == "LoadImage" || m.Name == "LoadIcon"));
                if (!calls)
                {
                    continue;
                }

                var strings = getter.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldstr).Select(i => (string)i.Operand).ToList();
                yield return (strings.First(), strings.Last());
            }
        }

        private static Uri LoaderUri(ResourceLoader loader, string folder, string name, string ext)
        {
            var getUri = typeof(ResourceLoader).GetMethod("GetUri", BindingFlags.Instance | BindingFlags.NonPublic);
            return (Uri)getUri.Invoke(loader, new object[] { folder, name, ext });
        }

        /// <summary>
        /// The stream of a "/Assembly;component/part" URI (absolute pack URI or relative to the application's) in the
        /// library's .g resources, or null; a URI that names another assembly finds nothing here.
        /// </summary>
        private static Stream OpenLibraryPart(Uri uri)
        {
            var path = Uri.UnescapeDataString(uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString);
            var match = Regex.Match(path, @"^/([^;/]+)(;[^;/]*)*;component/(.+)$");
            if (!match.Success || match.Groups[1].Value != Library.GetName().Name)
            {
                return null;
            }

            var part = match.Groups[3].Value.ToLowerInvariant();
            if (part.EndsWith(".xaml"))
            {
                part = Path.ChangeExtension(part, ".baml");
            }

            // Read as WPF's ResourceManager reads the "<name>.g" resources (its constructor needs the WPF assemblies).
            using (var reader = new ResourceReader(Library.GetManifestResourceStream(Library.GetName().Name + ".g.resources")))
            {
                var entry = reader.GetEnumerator();
                while (entry.MoveNext())
                {
                    if ((string)entry.Key == part && entry.Value is Stream stream)
                    {
                        var copy = new MemoryStream();
                        stream.CopyTo(copy);
                        copy.Position = 0;
                        return copy;
                    }
                }
            }

            return null;
        }

        internal static string RepositoryRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (folder != null && !File.Exists(Path.Combine(folder.FullName, "lib", "NormeRex.csproj")))
            {
                folder = folder.Parent;
            }

            Assert.NotNull(folder);
            return folder.FullName;
        }

        /// <summary>
        /// The library's control an {x:Type p:Name} names (read from the built library: WPF's types do not load here).
        /// </summary>
        internal static TypeDefinition ResolveType(XElement context, string typeExtension)
        {
            var match = Regex.Match(typeExtension ?? string.Empty, @"^\{x:Type\s+(\w+):(\w+)\}$");
            if (!match.Success)
            {
                return null;
            }

            var clr = context.GetNamespaceOfPrefix(match.Groups[1].Value)?.NamespaceName ?? string.Empty;
            var clrMatch = Regex.Match(clr, @"^clr-namespace:([^;]+)$");
            return clrMatch.Success ? LibraryModule.Value.GetType(clrMatch.Groups[1].Value + "." + match.Groups[2].Value) : null;
        }

        /// <summary>
        /// The x:Name values of the style's template (set in the style, or the keyed template it names), or of the
        /// style it is based on.
        /// </summary>
        private static HashSet<string> TemplateNames(XDocument dictionary, List<XElement> styles, XElement style)
        {
            var x = XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml");
            var templateSetter = style.Elements().FirstOrDefault(e => e.Name.LocalName == "Setter" && (string)e.Attribute("Property") == "Template");
            IEnumerable<XElement> template = null;
            if (templateSetter != null)
            {
                var key = Regex.Match((string)templateSetter.Attribute("Value") ?? string.Empty, @"^\{StaticResource\s+(\w+)\}$");
                template = key.Success
                    ? dictionary.Root.Elements().Where(e => (string)e.Attribute(x + "Key") == key.Groups[1].Value)
                    : templateSetter.Elements();
            }
            else
            {
                var basedOn = Regex.Match((string)style.Attribute("BasedOn") ?? string.Empty, @"^\{StaticResource\s+(\{x:Type\s+\w+:\w+\})\}$");
                var baseStyle = basedOn.Success
                    ? styles.FirstOrDefault(s => ResolveType(s, (string)s.Attribute("TargetType"))?.FullName == ResolveType(style, basedOn.Groups[1].Value)?.FullName)
                    : null;
                return baseStyle == null ? new HashSet<string>() : TemplateNames(dictionary, styles, baseStyle);
            }

            return new HashSet<string>(template.DescendantsAndSelf().Select(e => (string)e.Attribute(x + "Name")).Where(n => n != null));
        }

        /// <summary>
        /// The part names the control and its library base types look up: the string handed to GetTemplateChild, or
        /// to the template's FindName.
        /// </summary>
        private static IEnumerable<string> PartsLookedUp(TypeDefinition control)
        {
            var parts = new HashSet<string>();
            for (var definition = control; definition != null; definition = definition.BaseType?.Scope == LibraryModule.Value ? definition.BaseType.Resolve() : null)
            {
                foreach (var method in definition.Methods.Where(m => m.HasBody))
                {
                    foreach (var call in method.Body.Instructions.Where(i => i.Operand is MethodReference m
                                 && (m.Name == "GetTemplateChild" || (m.Name == "FindName" && m.DeclaringType.Name == "FrameworkTemplate"))))
                    {
                        var name = call.Previous;
                        for (var back = 0; back < 3 && name != null && name.OpCode != OpCodes.Ldstr; back++)
                        {
                            name = name.Previous;
                        }

                        if (name?.OpCode == OpCodes.Ldstr)
                        {
                            parts.Add((string)name.Operand);
                        }
                    }
                }
            }

            return parts;
        }
    }
}
