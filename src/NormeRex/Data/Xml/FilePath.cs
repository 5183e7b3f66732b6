namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Where a file goes: a folder and a file name, either of which may hold macros that are
    /// resolved when the path is made (a ".filepath.xml" file, e.g. the results naming).
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("FilePath")]
    public partial class FilePath {
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Folder { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string FileName { get; set; }
    }
}
