namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// What the layout editor is populated with: the plate size, the sample types, the default
    /// layout and the rules the user's layout must keep.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("LayoutEditorPopulation")]
    public partial class LayoutEditorPopulation {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte Width { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte Height { get; set; }
        
        /// <summary>
        /// The default layout as comma separated type id and group pairs.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Default { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool EraseOnly { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool RackMode { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsMultiple { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ContainerName { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MultipleLayout { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GroupCalibratorTypes { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SelectCalibratorsPerContainer { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GroupNumbering { get; set; }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("SampleType", IsNullable=false)]
        public SampleType[] SampleTypes { get; set; }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
        public LayoutEditorPopulationRule[] Rules { get; set; }
    }
}
