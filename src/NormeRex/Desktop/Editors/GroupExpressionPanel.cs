using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Series;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

// ReSharper disable once CheckNamespace

namespace NormeRex.Desktop.Editors
{
    /// <summary>
    /// A contextual property panel used to edit expression values for a quantity AMA protocol (Expression by Sample Group).
    /// </summary>
    public class GroupExpressionPanel : SeriesPanelBase<IBindingSource<string>>
    {
        static GroupExpressionPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupExpressionPanel), new FrameworkPropertyMetadata(typeof(GroupExpressionPanel)));
        }

        public GroupExpressionPanel() { }

        #region Members

        private string _sampleTypes = null;
        private EBSGSerializer _serializer;

        /// <summary>
        /// The target serializer for the input data.
        /// </summary>
        private EBSGSerializer Serializer
        {
            get => _serializer;
            set => _serializer = value;
        }

        #endregion

        #region SeriesPanelBase Overrides

        public override void Initialize(string settings)
        {
            // Parse sample types from settings. One of the parameters is a comma-separated list of numbers (reference table indexes).
            _sampleTypes = GetReferenceList(settings);

            Initialize();
            UpdateEditorContextualProperties();
        }

        // NOTE: Parameter settings are an opaque string at this point. They do not yet have hard types we could reference.
        //       The sample types are internally parsed as indexes of "reference tables".
        //
        // Parameters are passed into panels via the 'settings' field, e.g. "SampleTypes=56,57,58,59".
        private string GetReferenceList(string settings)
        {
            if (settings == null) return null;
            
            var match = Regex.Match(settings, @"SampleTypes=(?<types>[\d\, ]*)");
            if (match.Success) return match.Groups["types"].Value;
        
            return null;
        }
        
        private void Initialize()
        {
            _tableEditor.SeriesDisabled = true;

            _tableEditor.LeftColumnTitle = "Sample Group";
            _tableEditor.RightColumnTitle = "Expression";
        }

        protected override void UpdateTableEditorContext() { }

        protected override void SaveBoundValues()
        {
            if (BindingSource == null) return;

            var data = GetSavedValueData();

            SetSavedValueData(data);
        }

        private string[] GetSavedValueData()
        {
            return _tableEditor.GetRightColumnData().Select(ExpressionHelper.TranslateFromCurrentToInvariant).ToArray(); // Always save in the invariant format. ("," --> ".")
        }

        protected override void LoadBoundValues()
        {
            Serializer = CreateSerializer();

            var data = DeserializeBoundData();

            _tableEditor.NumRows = data.Length;
            _tableEditor.LeftColumnType = LeftColumnType.Text;
            _tableEditor.LeftColumnColors = Serializer.SampleColors.ConvertToCsv(CsvFormatter.Trimmed);
            _tableEditor.LeftColumnData = Serializer.SampleNames.ConvertToCsv(CsvFormatter.Trimmed);
            _tableEditor.RightColumnData = data.Select(ExpressionHelper.TranslateFromInvariantToCurrent).ToArray();
        }

        private EBSGSerializer CreateSerializer()
        {
            var measurements = Context.Measurements.UsePlexContainers ? 1 : Context.Containers.NumContainers;
            return new EBSGSerializer(Context.Layout, measurements, _sampleTypes);
        }

        private void SetSavedValueData(string[] data)
        {
            var dataValue = SerializeBoundItems(data);
            BindingSource.Value = dataValue;
        }

        private string SerializeBoundItems(string[] data)
        {
            return MtaSerializer.SerializeItems(Serializer.Serialize(data).ToArray(), "Expression");
        }

        protected override void SetSummary()
        {
            SetSavedValueSummary(GetSavedValueData());
        }

        private void SetSavedValueSummary(string[] data)
        {
            if (Context.Layout == null) return;

            // Zip the key:value type data together (sample type first, then expression) instead of just the expressions.
            // Summary editors show just 1 column so the sample type has to go somewhere.
            var dataWithTypes = Serializer.SampleNames.Zip(data, (type, expr) => $"{type}:{expr}");

            _container.Summary = ExpressionHelper.TranslateInvariantListToCurrentCultureSummary(dataWithTypes);
        }

        private string[] DeserializeBoundData()
        {
            return Serializer.Deserialize(GetBoundItems());
        }

        private TransformSettingsExpressionBySampleGroupExpression[] GetBoundItems()
        {
            var value = GetBoundValue();
            return string.IsNullOrEmpty(value) ? Array.Empty<TransformSettingsExpressionBySampleGroupExpression>() : ParseBoundValue(value);
        }

        private TransformSettingsExpressionBySampleGroupExpression[] ParseBoundValue(string value)
        {
            return MtaSerializer.DeserializeItems<TransformSettingsExpressionBySampleGroupExpression>(value);
        }

        private string GetBoundValue()
        {
            return BindingSource?.Value;
        }

        #endregion
    }
}
