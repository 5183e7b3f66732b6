namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using NormeRex.Data;
    using NormeRex.Data.MatrixTransform;
    using NormeRex.Data.Xml;
    using NormeRex.MatrixTransform.EditorControl;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.PropertyGrid;
    using NormeRex.PlugIns.Saam;
    using Xunit;
    using static AnswerFakes;

    /// <summary>
    /// The transform editor's property bindings, read from the library by the name of what is selected: a
    /// transform's by its display name, a report element's by its type's name, each bound into the protocol the
    /// editor holds. Its screens are WPF, so the configuration view models are made as their sections make them.
    /// </summary>
    public class LibraryResources2Tests
    {
        private static readonly Assembly Editor = typeof(TransformsDataHub).Assembly;

        private static MatrixTransformAnalysis Protocol() => new MatrixTransformAnalysis
        {
            Raw = new[] { new RawMatrix { Id = "Raw1", Name = "Raw1", Type = RawMatrixType.Endpoint } },
            Matrices = new[] { new MatrixSettings { Id = "Raw1" }, new MatrixSettings { Id = "Scaled" } },
            Transforms = new MatrixTransformAnalysisTransforms
            {
                Transform = new[]
                {
                    new Transform
                    {
                        ClassName = ClassName.Factor,
                        Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Scaled" } } },
                        Settings = new TransformSettings { Item = new TransformSettingsFactor { Value = "2.5" }, Units = "ng/mL" },
                    },
                }
            },
            Report = new MatrixTransformAnalysisReport
            {
                Items = new ReportItemBase[]
                {
                    new SampleTableReport { Id = "Samples", Types = "1" },
                    new TextReport { Id = "Note" },
                    new SampleTableReport { Id = "Controls", Types = "3", FilterRows = "C*" },
                }
            },
        };

        private static object ConfigurationOf(string viewModel)
        {
            // The editor's hosts start the UI dispatcher the view models report their changes on, here on the test's own thread.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Reset();
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            var container = new DependencyContainer();
            container.RegisterInstance(Fake<ICommonSettings>());
            container.RegisterInstance(Fake<ISaamProvider>());
            container.RegisterInstance(Fake<IAssayData>());
            container.RegisterFactory<NormeRex.Desktop.Security.ISecurityManagerClient>(_ => null);
            container.RegisterInstance(Fake<INotificationService>());
            container.RegisterInstance(Fake<ILocalSettingsProvider>());
            container.RegisterInstance(Fake<ILicenseFeatures>());
            var hub = new TransformsDataHub(container);
            hub.ApplyExternalContext(Fake<IExternalContext>());
            hub.ApplySupportedMeasurements(new SupportedMeasurements(Protocol().GetRawMatrices(), 12, 8));
            hub.ApplyConfigXml(ModelSerializer.SerializeToString(Protocol()));
            container.RegisterInstance(hub);

            return Activator.CreateInstance(Editor.GetType("NormeRex.MatrixTransform.EditorControl.ViewModels." + viewModel, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { container }, null);
        }

        private static void Set(object target, string property, object value) => target.GetType().GetProperty(property).SetValue(target, value);

        private static T Get<T>(object target, string property) => (T)target.GetType().GetProperty(property).GetValue(target);

        /// <summary>
        /// Each property's value in the configuration the view model edits, as the property editor reads it
        /// (PropertyMapperCore: the bindings' root and the property's path, with the bindings' namespaces).
        /// </summary>
        private static Func<string, string, string> Values(object configuration, out Bindings bindings)
        {
            var read = (Bindings)new XmlSerializer(typeof(Bindings)).Deserialize(new StringReader(Get<string>(configuration, "Bindings")));
            bindings = read;
            var config = new XmlDocument();
            config.LoadXml(Get<string>(configuration, "Config"));
            var namespaces = new XmlNamespaceManager(config.NameTable);
            foreach (var ns in read.Namespaces.Namespace)
                namespaces.AddNamespace(ns.Prefix, ns.Uri);
            return (category, name) => config.SelectSingleNode(
                read.XPathRoot + read.Categories.Single(c => c.Name == category).Property.Single(p => p.Name == name).XPath, namespaces)?.Value;
        }

        [Fact]
        public void ASelectedTransformShowsItsSettingsFromTheBindingsOfItsDisplayName()
        {
            var configuration = ConfigurationOf("TransformConfigurationViewModel");
            Assert.Empty(((Bindings)new XmlSerializer(typeof(Bindings)).Deserialize(new StringReader(Get<string>(configuration, "Bindings")))).Categories);

            // As the transform section hands on its selection: the display name TransformData.xml gives the Factor step.
            Set(configuration, "SelectedTransformDisplayName", "Factor");
            Set(configuration, "SelectedTableIndex", 0);

            var value = Values(configuration, out var bindings);
            Assert.Equal(new[] { "Factor", "Advanced" }, bindings.Categories.Select(c => c.Name));
            Assert.Equal("2.5", value("Factor", "Value"));
            Assert.Equal("ng/mL", value("Advanced", "Units"));
        }

        [Fact]
        public void AClearedMatrixSelectionShowsTheEmptyBindings()
        {
            var configuration = ConfigurationOf("MatrixConfigurationViewModel");

            // As the matrix section hands on a selection with no table: no kind and no index.
            Set(configuration, "MultiSelectionType", NormeRex.Data.Helpers.MatrixGroupType.None);
            Set(configuration, "SelectedTableIndex", -1);

            Assert.Empty(((Bindings)new XmlSerializer(typeof(Bindings)).Deserialize(new StringReader(Get<string>(configuration, "Bindings")))).Categories);
        }

        [Fact]
        public void ASelectedReportElementShowsTheSettingsOfItsPlaceAmongItsType()
        {
            var configuration = ConfigurationOf("ReportConfigurationViewModel");

            // As the report section hands on its selection: the second sample table, third element of the report.
            Set(configuration, "IsActive", true);
            Set(configuration, "SelectedIndexes", new[] { 2 });
            Set(configuration, "SelectedReportTypeName", "Sample Table");
            Set(configuration, "SelectedReportIndexOfGroup", 1);
            Set(configuration, "SelectedTableIndex", 2);

            var value = Values(configuration, out var bindings);
            Assert.Equal(new[] { "Sample Table", "Sheet" }, bindings.Categories.Select(c => c.Name));
            Assert.Equal("Controls", value("Sheet", "Id"));
            Assert.Equal("3", value("Sample Table", "Sample Types"));
            Assert.Equal("C*", value("Sample Table", "Filter Rows"));
        }

        [Fact]
        public void EachTransformAndReportElementTheEditorCanSelectHasItsBindings()
        {
            // The names the configuration view models ask for: a transform by its display name (a plex template in a
            // multiplexed container with " Multiplex"), a report element by its type's name, the report itself, nothing.
            var names = TransformsInformation.DictionaryInfo.Values.Select(t => "Transforms." + t.DisplayName)
                .Concat(typeof(MatrixTransformAnalysisReport).GetProperty("Items").GetCustomAttributes<XmlElementAttribute>()
                    .Select(e => "Reports." + ReportElementNameProvider.GetName((ReportItemBase)Activator.CreateInstance(e.Type))))
                .Concat(new[] { "Transforms.Plex Template Multiplex", "Reports.Report", "NonSelected" }).ToList();
            var load = Editor.GetType("NormeRex.MatrixTransform.EditorControl.Helpers.BindingsUpdateHelper", true).GetMethod("LoadBindingsDocument");

            Assert.Equal(55 + 22 + 3, names.Count);
            Assert.Empty(names.Where(n => load.Invoke(null, new object[] { n }) == null));
        }

        [Fact]
        public void EachStockIconAReportCanNameStandsInTheLibrary()
        {
            // Charts', slides' and tables' stock icons are read by their StockImageType's name (StockImageLoader).
            var open = typeof(NormeRex.ReportXmlConversion.XmlConverter).Assembly.GetType("ReportExport.StockImageLoader", true).GetMethod("OpenStockImage");

            foreach (StockImageType type in Enum.GetValues(typeof(StockImageType)))
            {
                using ((Stream)open.Invoke(null, new object[] { type }))
                {
                }
            }
        }
    }
}
