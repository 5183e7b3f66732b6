/*
 * Pairs a sample type with a plate number to make one selectable curve entry, with plate number 0
 * standing for the average across plates. It supplies a display brush and a label for the entry.
 * It also supplies the matching test that PlateViewModel uses to find the entry for a container's
 * stored curve type and curve container.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls.LayoutEditor.ViewModels
{
    public class CurveViewModel : ViewModelBase
    {
        private readonly SampleType _sampleType;
        private readonly bool _isAverage;
        private readonly int _plateNumber;

        public CurveViewModel(SampleType sampleType, int plateNumber = 0)
        {
            _plateNumber = plateNumber;
            _sampleType = sampleType;
            _isAverage = _plateNumber == 0;
        }

        public int GetPlateNumber => _plateNumber;
        public bool GetIsAverage => _isAverage;
        public int GetSampleTypeId => _sampleType.Id;

        public SolidColorBrush Colour
        {
            get
            {
                // Falls back to a white brush when the conversion does not yield a Color.
                if (ColorConverter.ConvertFromString(_sampleType.Colour) is not System.Windows.Media.Color color)
                {
                    return new SolidColorBrush(Colors.White);
                }

                return new SolidColorBrush(color);
            }
        }

        public string Text
        {
            get
            {
                var name = _sampleType.Name;
                var start = " (";
                // For example, type "Std" on plate 2 gives "Std (Plate 2)", and on plate 0 gives
                // "Std (Average Across Plates)".
                var middle = !_isAverage ? "Plate " + _plateNumber : "Average Across Plates";
                var end = ")";
                return name + start + middle + end;
            }
        }

        /// <summary>
        /// If both arguments are null, every curve matches. If both are set, both must equal this
        /// curve's type id and plate number. If only one is set, only that one is compared, so (5,
        /// null) matches any curve of type 5 on any plate.
        /// </summary>
        public bool Comparision(int? sampleTypeId, int? curveContainer)
        {
            if (sampleTypeId == null && curveContainer == null) return true;

            var sampleType = sampleTypeId != null && curveContainer != null;
            if (sampleType) return sampleTypeId == _sampleType.Id && curveContainer == _plateNumber;

            var type = sampleTypeId != null; 
            var container = curveContainer != null;
            return (type && sampleTypeId == _sampleType.Id) || (container && curveContainer == _plateNumber);
        }
    }
}
