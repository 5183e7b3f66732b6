/*
 * Keeps three things in step: the selected matrix, its serialized Config text and a bindings XML
 * for a property editor. Selecting a Matrix serializes it into Config. About 500 ms later,
 * Bindings is rebuilt from an embedded resource, with the Precision minimum set by the formatting
 * type. Editing Config deserializes the text and applies it only when its Id matches the current
 * matrix. A change of detection technology resets the numerical formatting and units. Bindings
 * starts as the unmodified resource text, loaded in the constructor.
 */
using BuildMetadata;
using GalaSoft.MvvmLight;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.PropertyGrid;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MatrixDetailsEditorViewModel : ObservableObject
    {
        /// <summary>
        /// Resource names are matched with EndsWith, so any prefix before this name is accepted.
        /// </summary>
        private const string BindingsResourceName = "Matrix.bindings.xml";

        /// <summary>
        /// Every rebuild starts from this untouched text, so Min edits from earlier rebuilds never
        /// accumulate.
        /// </summary>
        private readonly string originalBindingsXml;
        private string config;
        private string bindings = "";
        private MatrixDetailsViewModel matrix;

        private readonly SelectableTechnologyContext context;

        /// <summary>
        /// Assigned before a reset rebuild, so listeners see an empty bindings document before the
        /// rebuilt one.
        /// </summary>
        private readonly string blankBindingsXml = "<Bindings/>";

        public MatrixDetailsEditorViewModel(IDependencyContainer container)
        {
            context = container.Resolve<SelectableTechnologyContext>();

            Bindings = originalBindingsXml = LoadOriginalBindingsXml();
        }

        private string OriginalBindingsXml
        {
            get { return originalBindingsXml; }
        }

        private string BlankBindingsXml
        {
            get { return blankBindingsXml; }
        }

        public string Config
        {
            get { return config; }
            // ParseConfig reads Matrix.Matrix.Id, so a matrix must be selected before Config is
            // assigned.
            set
            {
                SetConfig(value);
                ParseConfig();
            }
        }

        public string Bindings
        {
            get { return bindings; }
            private set
            {
                bindings = value;
                RaisePropertyChanged("Bindings");
            }
        }

        public MatrixDetailsViewModel Matrix
        {
            get { return matrix; }
            // A newly selected matrix always counts as a type change, so bindings pass through the
            // blank document before being rebuilt.
            set
            {
                Set(ref matrix, value);
                MatrixChanged(matrixTypeChanged: true);
            }
        }

        private MatrixDetails Model
        {
            get { return Matrix?.Matrix; }
        }

        private SelectableTechnologyContext MatrixDetailsContext
        {
            get { return context; }
        }

        private ProtocolWizardSettingsTechnology[] Technologies
        {
            get { return MatrixDetailsContext.Technologies; }
        }

        public IExternalContext Context
        {
            get { return MatrixDetailsContext; }
        }

        private string LoadOriginalBindingsXml()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resources = assembly.GetManifestResourceNames();
            var bindingsResourceName = resources.FirstOrDefault(c => c.EndsWith(BindingsResourceName));
            using (var resourceStream = assembly.GetManifestResourceStream(bindingsResourceName))
            {
                if (resourceStream == null) throw new InvalidOperationException("Failed to load matrix bindings for property editor control.");
                using (var reader = new StreamReader(resourceStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// async void: Config is updated at once, and bindings are rebuilt after a 500 ms delay
        /// without the caller waiting. Overlapping calls each rebuild in turn.
        /// </summary>
        private async void MatrixChanged(bool matrixTypeChanged)
        {
            SetConfig(ToConfigString(Model));
            await Task.Delay(500);
            UpdateBindings(matrixTypeChanged);
        }

        /// <summary>
        /// Sets the field and raises the Config notification without parsing, so serializing the
        /// model back into Config does not loop into ParseConfig.
        /// </summary>
        private void SetConfig(string value)
        {
            Set(ref config, value, "Config");
        }

        /// <summary>
        /// TechnologyChanged must run before Matrix.Matrix is replaced, because it compares against
        /// the current Model. The replacement then re-serializes the parsed object into Config.
        /// </summary>
        private void ParseConfig()
        {
            var config = ModelSerializer.DeserializeString<MatrixDetails>(Config);
            if (!config.Id.Equals(Matrix.Matrix.Id)) return;

            var technologyChanged = TechnologyChanged(config);
            Matrix.Matrix = config;
            MatrixChanged(technologyChanged);
        }

        /// <summary>
        /// Mutates the parsed matrix. When the technology name differs and a known technology
        /// matches it, formatting type and precision come from that technology and units are
        /// cleared. A name with no matching technology leaves the matrix as parsed and returns
        /// false.
        /// </summary>
        private bool TechnologyChanged(MatrixDetails matrix)
        {
            if (matrix.DetectionTechnologyName.Equals(Model.DetectionTechnologyName)) return false;
            var technology = Technologies.FirstOrDefault(t => t.Name.Equals(matrix.DetectionTechnologyName));
            if (technology == null) return false;
            matrix.NumericalFormatting = new MatrixNumericalFormatting
            {
                Type = technology.Formatting.ToAssayType(),
                Precision = technology.Precision,
            };
            matrix.Units = string.Empty;
            return true;
        }

        /// <summary>
        /// Checks Model but serializes the argument; MatrixChanged passes Model, so no selection
        /// gives empty text.
        /// </summary>
        private string ToConfigString(MatrixDetails matrix)
        {
            return Model == null ? "" : ModelSerializer.SerializeToString(matrix);
        }

        private void UpdateBindings(bool resetBindings)
        {
            // With no matrix selected, Bindings keeps its last value.
            if (Model == null) return;

            if (resetBindings)
            {
                Bindings = BlankBindingsXml;
            }

            Bindings = BuildBindings();
        }

        private string BuildBindings()
        {
            // Assay formatting needs a Precision of at least 1 and other types allow 0; for
            // example, type Assay writes Min="1" into the bindings.
            var min = Model.NumericalFormatting.Type == MatrixNumericalFormattingType.Assay ? 1 : 0;
            return BuildBindings(min);
        }

        /// <summary>
        /// Reparses the original resource on every call and looks for the Precision property under
        /// the first child of Categories. If that property isn't found, the XML comes back
        /// unchanged.
        /// </summary>
        private string BuildBindings(int precisionLimit)
        {
            var bindings = new XmlDocument();
            bindings.LoadXml(OriginalBindingsXml);

            var categories = bindings.DocumentElement?["Categories"];
            var precisionProperty = categories?.FirstChild.SelectSingleNode("Property[@Name='Precision']");
            if (precisionProperty?.Attributes != null)
                precisionProperty.Attributes["Min"].Value = precisionLimit.ToString();

            return bindings.InnerXml;
        }
    }
}
