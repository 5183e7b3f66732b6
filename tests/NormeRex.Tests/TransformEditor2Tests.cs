namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Data.Xml.ScriptEditorConfiguration;
    using NormeRex.MatrixTransform.EditorControl;
    using NormeRex.PlugIns.Saam;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.PropertyGrid;
    using NormeRex.PlugIns.TransformDescriptionHelper;
    using Xunit;

    /// <summary>
    /// The model's XSD schemas (embedded as NormeRex.Data.XSD.*): the transform editor's data hub
    /// loads a protocol's configuration through them, and a report XML item (the analysis core's parser) is checked
    /// against them.
    /// </summary>
    public class TransformEditor2Tests
    {
        private static MatrixTransformAnalysis Protocol() => new MatrixTransformAnalysis
        {
            Raw = new[] { new RawMatrix { Id = "Raw1", Name = "Raw1", Type = RawMatrixType.Endpoint } },
            Matrices = new[] { MatrixOf("Raw1"), MatrixOf("Out") },
            Transforms = new MatrixTransformAnalysisTransforms
            {
                Transform = new[]
                {
                    new Transform
                    {
                        ClassName = ClassName.MatrixExpression,
                        Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Out" } } },
                        Settings = new TransformSettings { Item = new TransformSettingsMatrixExpression { Expression = "x * 2" } },
                    }
                }
            },
        };

        private static MatrixSettings MatrixOf(string id) => new MatrixSettings
        {
            Id = id,
            ReportContents = new MatrixReportContents { SampleTableReplicates = MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.Average },
        };

        private static TransformsDataHub Hub(List<string> errors)
        {
            var container = new DependencyContainer();
            container.RegisterInstance<ICommonSettings>(new Settings());
            container.RegisterInstance<ISaamProvider>(new Saam());
            var hub = new TransformsDataHub(container);
            hub.ApplyExternalContext(new Context());
            hub.ApplySupportedMeasurements(new SupportedMeasurements(Protocol().GetRawMatrices(), 12, 8));
            hub.ErrorOccurred += (s, e) => errors.Add(e.ErrorMessage);
            return hub;
        }

        [Fact]
        public void TheHubLoadsAProtocolsConfigurationThroughTheSchemas()
        {
            var errors = new List<string>();
            var hub = Hub(errors);

            hub.ApplyConfigXml(ModelSerializer.SerializeToString(Protocol()));

            Assert.Empty(errors);
            Assert.True(hub.IsXmlValid);
            var transform = hub.Transforms.Single();
            Assert.Equal(ClassName.MatrixExpression, transform.ClassName);
            Assert.Equal("x * 2", ((TransformSettingsMatrixExpression)transform.Settings.Item).Expression);
        }

        [Fact]
        public void AConfigurationTheSchemasRefuseIsNotLoaded()
        {
            var errors = new List<string>();
            var hub = Hub(errors);
            var xml = ModelSerializer.SerializeToString(Protocol()).Replace("ClassName=\"MatrixExpression\"", "ClassName=\"NoSuchTransform\"");

            hub.ApplyConfigXml(xml);

            Assert.False(hub.IsXmlValid);
            var error = Assert.Single(errors);
            Assert.StartsWith("Cannot verify specified configuration in accordance with xsd schema. ", error);
            Assert.Contains("NoSuchTransform", error);
            Assert.Contains("NoSuchTransform", hub.ConfigXml);
        }

        private static bool TryParseReport(string xml, out string error, out BaseReportElement[] items)
        {
            var parser = typeof(TransformsDataHub).Assembly.GetType("Charting.ReportXmlParser", true);
            var args = new object[] { xml, null, null };
            var parsed = (bool)parser.GetMethod("TryParseReport", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
            error = (string)args[1];
            items = (BaseReportElement[])args[2];
            return parsed;
        }

        [Fact]
        public void AReportXmlItemIsCheckedAgainstTheReportSchemas()
        {
            Assert.True(TryParseReport("<Text Bold=\"true\">Checked</Text><wor:PageBreak /><Text>Done</Text>", out var error, out var items));
            Assert.Null(error);
            Assert.Equal(3, items.Length);
            Assert.True(((ReportText)items[0]).Bold);
            Assert.IsType<PageBreak>(items[1]);

            // An attribute the report model has not is refused by the schema, before the item is read.
            Assert.False(TryParseReport("<Text Blinking=\"true\">Checked</Text>", out error, out items));
            Assert.Equal("The 'Blinking' attribute is not declared.", error);
            Assert.Null(items);
        }

        // The command line's protocol tweaks check the tweaked assay with NormeRex.Data's assay validator: its schema
        // check comes first.
        [Fact]
        public void AnAssayIsCheckedAgainstTheSchemasBeforeItsLayouts()
        {
            var assay = new assay { Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } }, sections = new assaySection[0] };
            assay.SetMTAConfiguration(Protocol());
            var xml = ModelSerializer.SerializeToString(assay);
            var validator = new AssayXmlValidator();

            Assert.False(validator.Validate(xml, out var error));
            Assert.Equal("The Assay has no layout information available.", error);

            Assert.False(validator.Validate(xml.Replace("<sections />", "<sections /><Bogus />"), out error));
            Assert.StartsWith("The Assay xml has some unrecognized content. ", error);
            Assert.Contains("Bogus", error);
        }

        // The transform section describes each transform in its list by DescriptionBuilder: the transform's class
        // gives the text, its settings fill it ("not specified" for the P0 and P100 they lack); a transform without
        // settings has none.
        [Fact]
        public void TheTransformSectionDescribesATransformByItsClass()
        {
            var builder = new DescriptionBuilder(null);
            var context = new DescriptionContext(new Dictionary<int, string> { { 3, "Sample" } }, new string[0]);
            var transform = new Transform { ClassName = ClassName.Percentage, Settings = new TransformSettings { Item = new TransformSettingsPercentage() } };

            Assert.Equal("Converts each value to a percentage relative to P0 = (not specified P0) and P100 = (not specified P100).", builder.GetDescription(context, transform));
            Assert.Null(builder.GetDescription(context, new Transform { ClassName = ClassName.Percentage }));
            Assert.Throws<ArgumentNullException>(() => builder.GetDescription(null, transform));
        }

        // The matrix section groups its matrices under nodes labelled with their count, kept current as matrices come and go.
        [Fact]
        public void AMatrixGroupNodeCountsItsMatrices()
        {
            var type = typeof(TransformsDataHub).Assembly.GetType("NormeRex.MatrixTransform.EditorControl.ViewModels.MatrixNodeCollectionViewModel", true);
            object Group(string name) => Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { name }, null);
            var raw = Group("Raw");
            var changed = new List<string>();
            ((INotifyPropertyChanged)raw).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var children = (IList)type.GetProperty("Children").GetValue(raw);

            Assert.Equal("Raw (0)", type.GetProperty("Name").GetValue(raw));
            children.Add(Group("Kinetic"));
            Assert.Equal("Raw (1)", type.GetProperty("DisplayName").GetValue(raw));
            Assert.Equal(new[] { "Name" }, changed);
        }

        private sealed class Context : IExternalContext
        {
            public event EventHandler<PropertyChangedEventArgs> PropertyChanged { add { } remove { } }

            public T Resolve<T>() => default(T);
        }

        private sealed class Saam : ISaamProvider
        {
            public void BindHost(ISaamHostControl saamHostControl) { }
            public void UnBindHost(ISaamHostControl saamHostControl = null) { }
            public void Display(NotificationKind kind, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions) { }
            public void Display(Guid id, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions) { }
            public void Remove(NotificationKind notificationKind) { }
            public void Remove(Guid id) { }
            public void RemoveGroup(string groupName) { }
        }

        private sealed class Settings : ICommonSettings
        {
            public string DefaultConcentrations => "1,10,100";
            public double DefaultStartConcentration => 100;
            public double DefaultFactor => 10;
            public double ImportFileSizeLimitMB => 10;
            public ScriptEditorConfiguration ScriptEditorConfiguration => null;
            public BestFitSearch BestFitSearch => null;
            public ProtocolWizardSettings ProtocolWizardSettings => null;
            public ImportConfig ImportConfig => null;
            public void Save(ProtocolWizardSettings settings, bool suppressErrors = false) { }
        }
    }
}
