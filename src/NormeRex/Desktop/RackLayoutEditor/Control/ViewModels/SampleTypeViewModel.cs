/*
 * Wraps one SampleType record read from XML, copying its id, name and colour name into notifying
 * properties. The inherent type falls back to Sample when the record leaves it unspecified, and it
 * decides the type-specific settings: QCNegControl moves to group 6, and QCBlankControl sets
 * AddDynamic. Colour turns the stored colour name into a brush, using white when the name cannot
 * be parsed.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;
using SampleType = NormeRex.Data.Xml.SampleType;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    class SampleTypeViewModel : ViewModelBase
    {
        int _id;
        string _colourName;
        string _name;
        readonly InherentType _inherentType;
        bool _addDynamic;
        /// <summary>
        /// Every type stays in group 1 unless it is QCNegControl.
        /// </summary>
        int group = 1;

        public SampleTypeViewModel(SampleType sampleType)
        {
            Id = sampleType.Id;
            Name = sampleType.Name;
            ColourName = sampleType.Colour;
            _inherentType = sampleType.InherentTypeSpecified ? sampleType.InherentType : InherentType.Sample;
            // Runs only after _inherentType is assigned, because the switch reads it.
            ConfigureTypeSpecificProperties();
        }

        void ConfigureTypeSpecificProperties()
        {
            switch (_inherentType)
            {
                case InherentType.QCNegControl:
                    Group = 6;
                    break;
                case InherentType.QCBlankControl:
                    AddDynamic = true;
                    break;
            }
        }


        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        public string ColourName
        {
            get => _colourName;
            set
            {
                _colourName = value;
                RaisePropertyChanged(() => ColourName);
            }
        }

        public SolidColorBrush Colour
        {
            get
            {
                try
                {
                    // ConvertFromString accepts names such as "Red" or hex forms such as
                    // "#FF0000". An unparsable name throws FormatException, which is swallowed so
                    // that the white fallback below is used, and a new brush is built on each
                    // read.
                    if (ColorConverter.ConvertFromString(_colourName) is System.Windows.Media.Color foo)
                        return new SolidColorBrush(foo);
                }
                catch (System.FormatException)
                {
                }
                return new SolidColorBrush() {Color = Colors.White};
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Unlike Id, Name and ColourName, this raises no PropertyChanged.
        /// </summary>
        public int Group
        {
            get => group;
            set => group = value;
        }

        public bool AddDynamic
        {
            get => _addDynamic;
            private set => _addDynamic = value;
        }
    }
}
