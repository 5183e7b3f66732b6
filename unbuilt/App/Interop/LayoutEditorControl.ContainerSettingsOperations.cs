/*
 * Provides view models for container settings. SampleTypeViewModel copies a NormeRex SampleType's
 * id, colour name and name into properties that raise change notifications, and ToSampleType
 * builds a new SampleType from the current values. ContainerAssignment is a read-only pairing of a
 * container index, a sample type view model and a ToggleState.
 */
using static NormeRex.Data.Layout.LayoutDetails;

namespace App.Interop
{
    internal class SampleTypeViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        int _id;
        string _colourName;
        string _name;

        /// <summary>
        /// Leaves Id at 0 and both strings null until they are set.
        /// </summary>
        public SampleTypeViewModel()
        {
            
        }

        public SampleTypeViewModel(NormeRex.Data.Xml.SampleType original)
        {
            _id = original.Id;
            _colourName = original.Colour;
            _name = original.Name;
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged( () => Id ); }
        }

        public string ColourName
        {
            get { return _colourName; }
            set { _colourName = value; RaisePropertyChanged( () => ColourName ); }
        }

        /// <summary>
        /// Parses the colour name on every read and returns a new brush each time, so the result is
        /// never cached. A null parse result falls back to white.
        /// </summary>
        public System.Windows.Media.SolidColorBrush Colour
        {
            get
            {
                var color = System.Windows.Media.ColorConverter.ConvertFromString( _colourName );
                if ( color == null )
                {
                    return new System.Windows.Media.SolidColorBrush( System.Windows.Media.Colors.White );
                }
                return new System.Windows.Media.SolidColorBrush( (System.Windows.Media.Color)color );
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged( () => Name ); }
        }

        /// <summary>
        /// Copies the current values, including any edits made through the setters, into a new
        /// object, so the SampleType passed to the constructor is not changed.
        /// </summary>
        public NormeRex.Data.Xml.SampleType ToSampleType()
        {
            return new NormeRex.Data.Xml.SampleType
                       {
                           Colour = ColourName,
                           Id = Id,
                           Name = Name
                       };
        }
    }

    internal class ContainerAssignment
    {
        readonly int _conteinerIndex;
        readonly SampleTypeViewModel _sampleTypeInfo;
        readonly ToggleState _layoutAnalyzer;
        public ContainerAssignment(int c,SampleTypeViewModel s,ToggleState res)
            {
                _conteinerIndex  = c;
                _sampleTypeInfo = s;
                _layoutAnalyzer = res;
            }

        /// <summary>
        /// Returns the container index passed to the constructor.
        /// </summary>
        public int Group
        {
            get { return _conteinerIndex; }
        }

        public SampleTypeViewModel SampleType
        {
            get { return _sampleTypeInfo; }
        }
        public ToggleState Mode
        {
            get { return _layoutAnalyzer; }
        }
    }

}
