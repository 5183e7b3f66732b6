namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using NormeRex.Data.Xml;
    using NormeRex.Data.Xml.ScriptEditorConfiguration;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.PropertyGrid;
    using Xunit;

    /// <summary>
    /// The resources the Analysis program's jobs load: the New Protocol Wizard's data type
    /// configuration step edits each matrix in a property editor whose bindings are the wizard steps' embedded
    /// Matrix.bindings.xml.
    /// </summary>
    public class WizardResourcesTests
    {
        [Fact]
        public void DataTypeConfigurationOffersTheMatrixBindingsOnTheAddedMatrix()
        {
            var technologies = new[]
            {
                new ProtocolWizardSettingsTechnology { Name = "Absorbance (OD)", Formatting = ProtocolWizardSettingsTechnologyFormatting.DecimalPlaces, Precision = 3 },
                new ProtocolWizardSettingsTechnology { Name = "Luminescence", Formatting = ProtocolWizardSettingsTechnologyFormatting.SignificantFigures, Precision = 4 },
            };
            var container = new DependencyContainer();
            container.RegisterInstance<ICommonSettings>(new Settings(new ProtocolWizardSettings { DetectionTechnologies = technologies }));

            // As DataTypeConfigurationStep makes it, on the first measurements' technology.
            var configuration = new DataTypeConfigurationViewModel(container, technologies[0]);
            var editor = configuration.MatrixDetailsEditor;

            // The property editor reads the bindings as the model's Bindings (PropertyEditorSourceBinder).
            var bindings = (Bindings)new XmlSerializer(typeof(Bindings)).Deserialize(new StringReader(editor.Bindings));
            var properties = bindings.Categories[0].Property;
            Assert.Equal(new[] { "Name", "Detection Technology", "Units", "Formatting", "Precision" }, properties.Select(p => p.Name));

            configuration.SelectedMatrixType = configuration.MatrixTypes.First(t => t.Type == MatrixType.Numeric);
            configuration.AddMeasurementsCommand.Execute(null);

            // Each bound path finds its value in the added matrix's config (Units, not set yet, is written by the editor).
            var config = new XmlDocument();
            config.LoadXml(editor.Config);
            string Value(string name) => config.SelectSingleNode(bindings.XPathRoot + properties.Single(p => p.Name == name).XPath)?.Value;
            Assert.Equal("Numeric 1", Value("Name"));
            Assert.Equal("Absorbance (OD)", Value("Detection Technology"));
            Assert.Null(Value("Units"));
            Assert.Equal("DecimalPlaces", Value("Formatting"));
            Assert.Equal("3", Value("Precision"));

            // The technology choices come from the editor's context; the formatting choices are the model's types.
            var itemsSource = properties[1].CustomControlSettings.Substring("ItemsSource=".Length);
            var choices = (IEnumerable<ISelectableValue>)editor.Context.GetType().GetProperty(itemsSource).GetValue(editor.Context);
            Assert.Equal(technologies.Select(t => t.Name), choices.Select(c => c.Value));
            var formattings = bindings.Selections.Single(s => s.Id == properties[3].SelectionId).Choice.Select(c => c.Value);
            Assert.All(formattings, f => Enum.Parse(typeof(MatrixNumericalFormattingType), f));
        }

        private sealed class Settings : ICommonSettings
        {
            public Settings(ProtocolWizardSettings settings) => ProtocolWizardSettings = settings;
            public string DefaultConcentrations => "1,10,100";
            public double DefaultStartConcentration => 100;
            public double DefaultFactor => 10;
            public double ImportFileSizeLimitMB => 10;
            public ScriptEditorConfiguration ScriptEditorConfiguration => null;
            public BestFitSearch BestFitSearch => null;
            public ProtocolWizardSettings ProtocolWizardSettings { get; }
            public ImportConfig ImportConfig => null;
            public void Save(ProtocolWizardSettings settings, bool suppressErrors = false) { }
        }
    }
}
