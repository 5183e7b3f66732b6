using NormeRex.Desktop.PlateControl.PlateControlData;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;

namespace MiraVia
{
    /// <summary>
    /// Class SampleType is the class 
    /// containing the details of a sample type
    /// Manages data used in Checm8 Jobs, so needs to be serialisable (XML is used).
    /// </summary>
    public class SampleType : INotifyPropertyChanged
    {
        public SampleType()
        {
            // Defaults go through the setters, so every property raises PropertyChanged even here.
            this.Clear();
        }

        //PropertyChanged event to support binding where this object is the dataSource
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(info), "PropertyString is empty");
            // During construction nothing has subscribed yet, so Clear's setters reach this check
            // with no handlers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Properties

        /// <summary>Gets or sets the identifier.
        /// 
        /// The identifier is an index in a collection, that shouldn't be bound to a UI
        /// to prevent problems with with the collection
        /// 
        /// </summary>
        /// <value>The identifier.</value>
        [XmlAttribute("Id")] //should be element, but that results in errors during deserialisation
        public int Id 
        { 
            get{ return _id; }
            set { _id = value; NotifyPropertyChanged("Id"); }
        }
        private int _id;

        /// <summary>Gets or sets the identifier which is globally unique and is m_id_glo in the underlying
        /// sqlite database.
        /// </summary>
        /// <value>The identifier global.</value>
        [XmlAttribute("IdGlobal")]
        public string IdGlobal // guaranteed unique identifier
        {
            get { return _idGlobal; }
            set { _idGlobal = value;NotifyPropertyChanged("IdGlobal"); }
        }
        private String _idGlobal; // guaranteed unique identifier

        /// <summary>Gets or sets the name.
        ///  
        /// </summary>
        /// <value>The name.</value>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged("Name"); }
        }
        private String _name;

        /// <summary>Gets or sets the colour.
        /// 
        /// should set to Transparent if unused
        /// 
        /// </summary>
        /// <value>The color.</value>
        [XmlIgnore]
        public Color Colour
        {
            get { return _color; }
            set { _color = value; NotifyPropertyChanged("Colour"); }
        }
        private Color _color;

        /// <summary>
        /// The serializer skips writing this attribute when the name equals "Transparent". When the
        /// attribute is absent on load, Colour keeps the value set by Clear.
        /// </summary>
        [System.ComponentModel.DefaultValue("Transparent")]
        [XmlAttribute("Colour")]
        public string ColourStr // required by the serializer; not to be used
        {
            // Colour.ToString() gives the #AARRGGBB form, for example "#FFFFFFFF" for White, which
            // is mapped back to a name for the file.
            get { return ColourTransformer.GetColorNameFromHex(this.Colour.ToString()); }
            set 
            {
                // An unparseable name aborts deserialisation. The serializer wraps this exception
                // in its own InvalidOperationException.
                if (!ColourTransformer.CanParse(value)) 
                    throw new System.InvalidOperationException();
                this.Colour = ColourTransformer.GetColorFromName(value); 
            }

        }

        /// <summary>Gets or sets the type of the inherent.
        /// 
        /// <remarks>Types are described in the enumeration</remarks>
        /// </summary>
        /// <value>The type of the inherent.</value>
        [XmlIgnore]
        public InherentType InherentType
        {
            get { return _inherentType; }
            set { _inherentType = value;NotifyPropertyChanged("InherentType"); }
        }
        private InherentType _inherentType = InherentType.Unused;

        /// Used by serialiser only
        /// <include file="CheMDocHeaders.xml" path="CheM-D/SampleType/InherentType/*"/>
        [XmlAttribute("InherentType")]
        public string InherentTypeStr
        {
            get { return InherentType.ToString(); }
            // Parsing ignores case. A null value or an unknown name throws, which stops
            // deserialisation.
            set { InherentType = (InherentType)System.Enum.Parse(typeof(InherentType), value, true); }
        }

        // Head Office as repository of 100 standard tubes only
        [XmlAttribute("PopulationNum")]
        public int PopulationNum
        {
            get { return _populationNum; }
            set { _populationNum = value; NotifyPropertyChanged("PopulationNum"); }
        }
        private int _populationNum;
        #endregion
        #region Methods
        /// <summary>
        /// Clears this instance back to default values.
        /// </summary>
        public void Clear()
        {
            // Each assignment raises its own PropertyChanged, so bound screens refresh field by
            // field.
            Id = 0;
            IdGlobal = "";
            Name = "";
            Colour = System.Windows.Media.Colors.Transparent;
            InherentType = InherentType.Unused;

            PopulationNum = 0;
        }
        #endregion
    }
}
