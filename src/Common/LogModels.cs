using System;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "")]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
public class LogMaster : object, System.ComponentModel.INotifyPropertyChanged
{

    private LogMasterLog[] logField;

    private string extensionField;

    private string masterChecksumField;

    private System.DateTime newestLogFileCreatedField;

    [System.Xml.Serialization.XmlElementAttribute("Log")]
    public LogMasterLog[] Log
    {
        get
        {
            return this.logField;
        }
        set
        {
            this.logField = value;
            this.RaisePropertyChanged("Log");
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Extension
    {
        get
        {
            return this.extensionField;
        }
        set
        {
            this.extensionField = value;
            this.RaisePropertyChanged("Extension");
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string MasterChecksum
    {
        get
        {
            return this.masterChecksumField;
        }
        set
        {
            this.masterChecksumField = value;
            this.RaisePropertyChanged("MasterChecksum");
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime NewestLogFileCreated
    {
        get
        {
            return this.newestLogFileCreatedField;
        }
        set
        {
            this.newestLogFileCreatedField = value;
            this.RaisePropertyChanged("NewestLogFileCreated");
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if ((propertyChanged != null))
        {
            propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/LogMasterFile.xsd")]
public class LogMasterLog : object, System.ComponentModel.INotifyPropertyChanged
{

    private string nameField;

    private string checksumField;

    private string valueField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name
    {
        get
        {
            return this.nameField;
        }
        set
        {
            this.nameField = value;
            this.RaisePropertyChanged("Name");
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Checksum
    {
        get
        {
            return this.checksumField;
        }
        set
        {
            this.checksumField = value;
            this.RaisePropertyChanged("Checksum");
        }
    }

    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value
    {
        get
        {
            return this.valueField;
        }
        set
        {
            this.valueField = value;
            this.RaisePropertyChanged("Value");
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if ((propertyChanged != null))
        {
            propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
