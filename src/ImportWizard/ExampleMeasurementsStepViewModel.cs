/*
 * Builds the example-measurements step. On construction it walks the layout's calibrator or
 * normalizer sample types, counts each type's sample groups and makes one row per group:
 * comma-joined names and colours for the left column, plus a parallel list of SampleInfo keys. The
 * right column starts as one "0" per row for user entry. On Next, if example measurements are
 * enabled, each entry is parsed to a double and paired by position with its SampleInfo into a
 * dictionary on the shared context; otherwise, and on Back, that value is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    ///     Represents the example measurements step
    /// </summary>
    internal class ExampleMeasurementsStepViewModel : ImportWizardStepBase
    {
        private bool _hasExampleMeasurements;
        private int _numRows;
        private string _leftColumnColors;
        private string _leftColumnData;
        private string[] _rightColumnData;
        
        /// <summary>
        /// Holds one entry per row, in the same order as the left-column names and colours;
        /// DoMoveNext relies on this order to pair each typed value with its sample.
        /// </summary>
        private readonly List<SampleInfo> _samplesInfo = new List<SampleInfo>();

        public ExampleMeasurementsStepViewModel(IDependencyContainer container)
            : base(container)
        {
            // When the container is already disposed, the constructor stops here without setting
            // the buttons, leaving NumRows at zero and RightColumnData null.
            if (IsContainerDisposed) return;

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            InitializeComputedProperties();

            // Must run after InitializeComputedProperties, because NumRows is zero until then and
            // the array would be empty.
            RightColumnData = Enumerable.Repeat("0", NumRows).ToArray();
        }

        public bool HasExampleMeasurements
        {
            get { return _hasExampleMeasurements; }
            set
            {
                if (_hasExampleMeasurements == value) return;
                _hasExampleMeasurements = value;
                RaisePropertyChanged(() => HasExampleMeasurements);
            }
        }

        public int NumRows
        {
            get { return _numRows; }
            private set
            {
                if (_numRows == value) return;
                _numRows = value;
                RaisePropertyChanged(() => NumRows);
            }
        }

        public string LeftColumnColors
        {
            get { return _leftColumnColors; }
            private set
            {
                if (_leftColumnColors == value) return;
                _leftColumnColors = value;
                RaisePropertyChanged(() => LeftColumnColors);
            }
        }

        public string LeftColumnData
        {
            get { return _leftColumnData; }
            private set
            {
                if (_leftColumnData == value) return;
                _leftColumnData = value;
                RaisePropertyChanged(() => LeftColumnData);
            }
        }

        public string[] RightColumnData
        {
            get { return _rightColumnData; }
            // A plain property: assigning a new array raises no PropertyChanged, unlike the other
            // properties here.
            set { _rightColumnData = value; }
        }

        private void InitializeComputedProperties()
        {
            // Cleared first so that repeated calls do not append a second copy of the rows.
            _samplesInfo.Clear();

            var layout = Context.Builder.Layout;

            var numRows = 0;

            var sampleColors = new List<string>();
            var sampleNames = new List<string>();

            var sampleTypes = layout
                .SampleTypes
                .Where(s => s.IsCalibratorOrNormalizer())
                .ToList(); // prevents linq obj re-evaluation

            foreach (var sampleType in sampleTypes)
            {
                var groupLayout = layout.ToLayout(-1);

                var type = sampleType;
                var addNumRows = groupLayout.GetTotalSampleGroupCount(
                    type,
                    Context.Builder.UsePlexContainers,
                    default(int?));

                numRows += addNumRows;

                var name = sampleType.Name;

                // Names are the type name plus a 1-based index, so a type named Cal with three
                // groups adds Cal1, Cal2 and Cal3.
                sampleNames.AddRange(Enumerable.Range(1, addNumRows).Select(i => string.Format("{0}{1}", name, i)));
                sampleColors.AddRange(Enumerable.Repeat(sampleType.Colour, addNumRows));

                _samplesInfo.AddRange(CreateSampleInfos(sampleType.Id, addNumRows));
            }

            NumRows = numRows;
            LeftColumnColors = string.Join(",", sampleColors);
            LeftColumnData = string.Join(",", sampleNames);
        }

        /// <summary>
        /// toRowIndex acts as a count: 3 yields keys with indices 1, 2 and 3 for the given type,
        /// which match the numbers appended to the row names.
        /// </summary>
        private IEnumerable<SampleInfo> CreateSampleInfos(int sampleTypeId, int toRowIndex)
        {
            return from i in Enumerable.Range(1, toRowIndex)
                   select new SampleInfo(sampleTypeId, i, default(int?));
        }
        
        protected override void OnMoveBack()
        {
            Context.ExampleMeasurements = null;
        }

        protected override void DoMoveNext()
        {
            // Copy over the original numbers (strings) into the dictionary
            if (HasExampleMeasurements)
            {
                var doubles = RightColumnData.Select(RowStringToDouble).ToArray();

                // Zip pairs by position and stops at the shorter sequence, so if the right column
                // holds fewer entries than there are rows, the trailing samples get no value.
                Context.ExampleMeasurements = _samplesInfo.Zip(doubles, (info, d) => new
                {
                    Info = info,
                    Value = d 
                })
                .ToDictionary(k => k.Info, v => v.Value);
            }
            else
            {
                Context.ExampleMeasurements = null;
            }

            RaiseNavigatingTo(Container.Resolve<DataReviewStep>());
        }

     
        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Float, which allows a decimal point,
        /// a sign, an exponent and surrounding whitespace but not thousands separators: "1.5" gives
        /// 1.5, while "1,5", an empty string or null all give 0.
        /// </summary>
        private double RowStringToDouble(string numStr)
        {
            double numDouble;
            return double.TryParse(numStr, NumberStyles.Float, CultureInfo.InvariantCulture, out numDouble)
                ? numDouble
                : 0;
        }
    }
}
