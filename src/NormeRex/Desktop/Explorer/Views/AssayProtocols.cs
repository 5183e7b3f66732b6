/*
 * Maps an XML document of assays onto objects for XmlSerializer. The root element carries a
 * DataRoot attribute and repeated Assay child elements, and each child is read into an
 * AssayProtocolsAssay. In that class, XML attributes become string or short properties, and the
 * element's text becomes Value. Both classes only hold data, in plain backing fields, with no
 * checks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable][XmlType(AnonymousType = true)]
[XmlRoot(Namespace = "", IsNullable = false)]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[DebuggerStepThrough()]
[DesignerCategory("code")]
public class AssayProtocols {

    private AssayProtocolsAssay[] assayField;

    private string dataRootField;

    /// <summary>
    /// The named XmlElement makes each Assay element a direct child of the root, with no wrapping
    /// element around the array.
    /// </summary>
    [XmlElement("Assay")]
    public AssayProtocolsAssay[] Assay {
        get {
            return this.assayField;
        }
        set {
            this.assayField = value;
        }
    }

    /// <summary>
    /// The anyURI data type marks the attribute as an XML Schema URI while the property stays a
    /// plain string.
    /// </summary>
    [XmlAttribute(DataType="anyURI")]
    public string DataRoot {
        get {
            return this.dataRootField;
        }
        set {
            this.dataRootField = value;
        }
    }
}

[Serializable()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[XmlType(AnonymousType = true)]
[DebuggerStepThrough()]
[DesignerCategory("code")]
public class AssayProtocolsAssay {

    private string shortNameField;

    private short idField;

    private bool idFieldSpecified;

    private string displayNameField;

    private string linkNameField;

    private string overviewField;

    private string searchableField;

    private string logoField;

    private string pdfField;

    private string valueField;

    [XmlAttribute()]
    public string ShortName {
        get {
            return this.shortNameField;
        }
        set {
            this.shortNameField = value;
        }
    }

    /// <summary>
    /// Id is a short, so an attribute value outside -32768 to 32767 fails to deserialize.
    /// </summary>
    [XmlAttribute()]
    public short Id {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }

    /// <summary>
    /// XmlSerializer pairs this with Id by name. When false, Id is left out on write. On read, it
    /// is set when the attribute is present. Without it, a missing Id and an Id of 0 look the same.
    /// </summary>
    [XmlIgnore()]
    public bool IdSpecified {
        get {
            return this.idFieldSpecified;
        }
        set {
            this.idFieldSpecified = value;
        }
    }

    [XmlAttribute()]
    public string DisplayName {
        get {
            return this.displayNameField;
        }
        set {
            this.displayNameField = value;
        }
    }

    [XmlAttribute()]
    public string LinkName {
        get {
            return this.linkNameField;
        }
        set {
            this.linkNameField = value;
        }
    }

    [XmlAttribute()]
    public string Overview {
        get {
            return this.overviewField;
        }
        set {
            this.overviewField = value;
        }
    }

    /// <summary>
    /// Searchable is a string rather than a bool, so its text is taken as written.
    /// </summary>
    [XmlAttribute()]
    public string Searchable {
        get {
            return this.searchableField;
        }
        set {
            this.searchableField = value;
        }
    }

    [XmlAttribute()]
    public string Logo {
        get {
            return this.logoField;
        }
        set {
            this.logoField = value;
        }
    }

    [XmlAttribute(DataType="anyURI")]
    public string Pdf {
        get {
            return this.pdfField;
        }
        set {
            this.pdfField = value;
        }
    }

    /// <summary>
    /// XmlText maps the element's inner text to Value, while every other property comes from an
    /// attribute.
    /// </summary>
    [XmlText()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}
