/*
 * Wizard step that collects one optional example measurement for each sample group of the
 * calibrator and normalizer sample types in the layout being built. The constructor reads the
 * layout once to build the row labels, row colours and a parallel list of sample keys, then fills
 * the editable right column with one "0" per row. On Next, the entered text is parsed and paired
 * with those keys by position into the shared context, and navigation moves on to the data-entry
 * step. Back clears any stored measurements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class ExampleMeasurementsStepViewModel : ProtocolWizardStepViewModelBase
    {
        /// <summary>
        /// Kept in the same order as the labels in LeftColumnData, so entry i of RightColumnData
        /// belongs to element i of this list when the two are zipped on Next.
        /// </summary>
        private readonly List<SampleInfo> _sampleInfos = new List<SampleInfo>();
        
        private bool _hasExampleMeasurements;
        private int _numRows;
        private string _leftColumnColors;
        private string _leftColumnData;
        private string[] _rightColumnData;


        public ExampleMeasurementsStepViewModel(ProtocolWizardContext context) : base(context)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            NextCommand = new RelayCommand(NextCommandExecute);


            GetExampleMeasurementSampleGroupData();
            // Must come after the layout scan, because NumRows is only set there; each row starts
            // as "0".
            RightColumnData = Enumerable.Repeat("0", NumRows).ToArray();
        }

        public bool HasExampleMeasurements
        {
            get { return _hasExampleMeasurements; }
            set
            {
                if (_hasExampleMeasurements == value)
                {
                    return;
                }

                _hasExampleMeasurements = value;
                
                RaisePropertyChanged(() => HasExampleMeasurements);
            }
        }

        public int NumRows
        {
            get { return _numRows; }
            private set
            {
                if (_numRows == value)
                {
                    return;
                }

                _numRows = value;

                RaisePropertyChanged(() => NumRows);
            }
        }

        public string LeftColumnColors
        {
            get { return _leftColumnColors; }
            private set
            {
                if (_leftColumnColors == value)
                {
                    return;
                }

                _leftColumnColors = value;

                RaisePropertyChanged(() => LeftColumnColors);
            }
        }

        public string LeftColumnData
        {
            get { return _leftColumnData; }
            private set
            {
                if (_leftColumnData == value)
                {
                    return;
                }

                _leftColumnData = value;

                RaisePropertyChanged(() => LeftColumnData);
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter raises no change notification.
        /// </summary>
        public string[] RightColumnData
        {
            get { return _rightColumnData; }
            set { _rightColumnData = value; }
        }



        private void GetExampleMeasurementSampleGroupData()
        {
            _sampleInfos.Clear();

            var layout = _context.Builder.Layout;
            var numRows = 0;
            var labels = new List<string>();
            var colors = new List<string>();

            // Only types whose inherent type is a calibrator or normalizer get rows. For example,
            // a type named "Cal" with 3 sample groups adds the labels Cal1, Cal2 and Cal3, three
            // copies of its colour, and three keys numbered 1 to 3.
            foreach (var sampleType in layout.SampleTypes.Where(x => x.GetSampleTypeInherentTypeOrDefault().IsCalibratorOrNormalizer()).ToList())
            {
                var sampleGroupCount = layout.ToLayout().GetTotalSampleGroupCount(sampleType, _context.Builder.UsePlexContainers);

                numRows += sampleGroupCount;

                var name = sampleType.Name;

                labels.AddRange(Enumerable.Range(1, sampleGroupCount).Select(x => string.Format("{0}{1}", name, x)));
                colors.AddRange(Enumerable.Repeat(sampleType.Colour, sampleGroupCount));

                _sampleInfos.AddRange(getReplicateSampleInfos(sampleType.Id, sampleGroupCount));
            }

            NumRows = numRows;
            LeftColumnColors = string.Join(",", colors);
            LeftColumnData = string.Join(",", labels);
        }


        private IEnumerable<SampleInfo> getReplicateSampleInfos(int sampleTypeId, int sampleGroupCount)
        {
            return Enumerable.Range(1, sampleGroupCount).Select(x => new SampleInfo(sampleTypeId, x, null));
        }


        protected override void BackCommandExecute()
        {
            // Clears the measurements so that going forward again starts with none stored unless
            // Next sets them again.
            _context.ExampleMeasurements = null;

            base.BackCommandExecute();
        }


        private void NextCommandExecute()
        {
            if (HasExampleMeasurements)
            {
                // convert to doubles
                var doubles = RightColumnData.Select(x => 
                {
                    double d;
                    // Uses the invariant culture with NumberStyles.Float, so "1.5" parses as 1.5,
                    // while "1,5", an empty entry or any other unparsable text becomes 0.
                    return double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
                }).ToArray();

                // Zip stops at the shorter sequence, so keys beyond the array's length get no
                // entry; ToDictionary throws if two keys compare equal.
                _context.ExampleMeasurements = _sampleInfos
                    .Zip(doubles, (s, d) => new { Key = s, Value = d })
                    .ToDictionary(x => x.Key, x => x.Value);
            }
            else
            {
                _context.ExampleMeasurements = null;
            }

            // Called only after the context has been updated, so the data-entry step is built from
            // the new ExampleMeasurements value.
            base.RaiseNavigatingTo(new DataEntryStepViewModel(_context));
        }
    }
}
