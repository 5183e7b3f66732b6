using System.Xml.Serialization;

namespace PlugInSettings {
    // The settings of the Multiplex plug-in, which Plugins/Multiplex/BlockArrayLayout.cs reads and no part declares:
    // written with the members read, the block layout and array layout (a grid of comma separated names, its width
    // and height) and the proteins (each analyte's top standard concentration), as the Quantitative settings hold theirs.

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    [XmlRootAttribute(Namespace="http://www.normerex/plugins", IsNullable=false)]
    public class Multiplex {
        public MultiplexArrayLayout BlockLayout { get; set; }

        public MultiplexArrayLayout ArrayLayout { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("Protein", IsNullable=false)]
        public MultiplexProtein[] Proteins { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class MultiplexArrayLayout {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Width { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Height { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class MultiplexProtein {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Conc { get; set; }
    }
}
