using System.Xml.Serialization;
using NormeRex.Security.Data.Models;

namespace XmlAuthenticationLibrary;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class Users {
    private UsersUser[] userField;
    private bool passwordEncryptedField;
    private string encryptionKeyField;
    private string windowsGroupField;
    private bool windowsGroupLocalField;
    private bool windowsGroupLocalFieldSpecified;
    private string defaultAuthorisationGroupField;
    private string windowsGroupSysAdminField;
    private string windowsGroupUserDomainField;
    private bool windowsGroupUserManagementLocalField;
    private bool windowsGroupUserManagementLocalFieldSpecified;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("User")]
    public UsersUser[] User {
        get {
            return this.userField;
        }
        set {
            this.userField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool PasswordEncrypted {
        get {
            return this.passwordEncryptedField;
        }
        set {
            this.passwordEncryptedField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string EncryptionKey {
        get {
            return this.encryptionKeyField;
        }
        set {
            this.encryptionKeyField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string WindowsGroup {
        get {
            return this.windowsGroupField;
        }
        set {
            this.windowsGroupField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool WindowsGroupLocal {
        get {
            return this.windowsGroupLocalField;
        }
        set {
            this.windowsGroupLocalField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool WindowsGroupLocalSpecified {
        get {
            return this.windowsGroupLocalFieldSpecified;
        }
        set {
            this.windowsGroupLocalFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string DefaultAuthorisationGroup {
        get {
            return this.defaultAuthorisationGroupField;
        }
        set {
            this.defaultAuthorisationGroupField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string WindowsGroupSysAdmin {
        get {
            return this.windowsGroupSysAdminField;
        }
        set {
            this.windowsGroupSysAdminField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string WindowsGroupUserDomain {
        get {
            return this.windowsGroupUserDomainField;
        }
        set {
            this.windowsGroupUserDomainField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool WindowsGroupUserManagementLocal {
        get {
            return this.windowsGroupUserManagementLocalField;
        }
        set {
            this.windowsGroupUserManagementLocalField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool WindowsGroupUserManagementLocalSpecified {
        get {
            return this.windowsGroupUserManagementLocalFieldSpecified;
        }
        set {
            this.windowsGroupUserManagementLocalFieldSpecified = value;
        }
    }
}
