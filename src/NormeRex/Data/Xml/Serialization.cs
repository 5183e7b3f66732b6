#pragma warning disable 1591

namespace NormeRex.Data.Xml {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class assaySectionLayoutEditorPopulationSampleType : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Holds an attribute value in the range 0–255. If the Id text in a document is not a byte
        /// in that range (for example "300" or "-1"), deserialization fails; the value is not
        /// clamped.
        /// </summary>
        private byte idField;
        
        /// <summary>
        /// Pairs with Id. XmlSerializer writes the Id attribute only while this flag is true, and
        /// sets the flag to true when it reads an Id. An object built in code therefore omits Id
        /// even after Id is assigned, until IdSpecified is also set.
        /// </summary>
        private bool idFieldSpecified;
        
        /// <summary>
        /// Needs no Specified flag because a null string is not written as an attribute. An empty
        /// string is still written, as an empty attribute.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// Kept as raw attribute text; nothing in this class checks or parses its format.
        /// </summary>
        private string colourField;
        
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the new value equals
        /// the old one, so listeners can get repeated notifications for the same value.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("Id");
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML; only XmlSerializer's Specified-member
        /// convention and calling code read it. Setting it raises its own "IdSpecified"
        /// notification, separate from the one for "Id".
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IdSpecified {
            get {
                return this.idFieldSpecified;
            }
            set {
                this.idFieldSpecified = value;
                this.RaisePropertyChanged("IdSpecified");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Colour {
            get {
                return this.colourField;
            }
            set {
                this.colourField = value;
                this.RaisePropertyChanged("Colour");
            }
        }
        
        /// <summary>
        /// Stays null until a handler subscribes; RaisePropertyChanged checks for that before
        /// invoking it.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Every setter in this class reports through this method. It is protected, so another part
        /// of this partial class or a subclass can raise notifications too. The name passed must
        /// match the property's name string (the Id setter passes "Id") or bindings will not
        /// refresh.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot make the invocation hit null.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                // Handlers run synchronously on the setter's thread, in subscription order. An
                // exception from one handler escapes through the property setter, after the field
                // has already been assigned, and the remaining handlers do not run.
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LayoutRules : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// TypeId has no Specified partner, so it is always written, as "0" when never set.
        /// </summary>
        private byte typeIdField;
        
        /// <summary>
        /// NumGroups, MinNumGroups and MaxNumGroups are independent bytes. Nothing here enforces
        /// Min ≤ NumGroups ≤ Max, so a document with MinNumGroups="5" and MaxNumGroups="2" reads
        /// and writes back unchanged.
        /// </summary>
        private byte numGroupsField;
        
        /// <summary>
        /// Every "…FieldSpecified" field in this class follows the same rule: it starts false, so
        /// that optional attribute is left out on write until its flag is set. Reading sets the
        /// flag only for attributes actually present in the document.
        /// </summary>
        private bool numGroupsFieldSpecified;
        
        private byte minNumGroupsField;
        
        private bool minNumGroupsFieldSpecified;
        
        private byte maxNumGroupsField;
        
        private bool maxNumGroupsFieldSpecified;
        
        /// <summary>
        /// Uses null for absence instead of a flag. XmlSerializer escapes characters such as &amp;
        /// and &lt; when writing this text as an attribute.
        /// </summary>
        private string descriptionField;
        
        /// <summary>
        /// Replicate counts work like the group counts: three separate bytes with their own flags
        /// and no cross-check between minimum, maximum and exact value.
        /// </summary>
        private byte numReplicatesField;
        
        private bool numReplicatesFieldSpecified;
        
        private byte minNumReplicatesField;
        
        private bool minNumReplicatesFieldSpecified;
        
        private byte maxNumReplicatesField;
        
        private bool maxNumReplicatesFieldSpecified;
        
        /// <summary>
        /// When both this field and its flag are false, the attribute is absent, which is different
        /// from a stored false. Readers should test AllGroupsSameReplicatesSpecified to tell the
        /// two apart.
        /// </summary>
        private bool allGroupsSameReplicatesField;
        
        private bool allGroupsSameReplicatesFieldSpecified;
        
        /// <summary>
        /// Stored as a plain byte attribute; this class does not relate it to TypeId or to any
        /// other member.
        /// </summary>
        private byte matchGroupsInTypeIdField;
        
        private bool matchGroupsInTypeIdFieldSpecified;
        
        /// <summary>
        /// Also a plain byte with its own flag. The 0 it holds by default is not written unless
        /// mergeGroupsWithTypeFieldSpecified is true.
        /// </summary>
        private byte mergeGroupsWithTypeField;
        
        private bool mergeGroupsWithTypeFieldSpecified;
        
        /// <summary>
        /// Written only while multiLayoutApplicationFieldSpecified is true. With the flag false,
        /// the property still returns its type's default value in memory, but nothing appears in
        /// the XML.
        /// </summary>
        private LayoutRulesMultiLayoutApplication multiLayoutApplicationField;
        
        private bool multiLayoutApplicationFieldSpecified;
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte TypeId {
            get {
                return this.typeIdField;
            }
            set {
                this.typeIdField = value;
                this.RaisePropertyChanged("TypeId");
            }
        }
        
        /// <summary>
        /// Assigning NumGroups alone does not get it written; NumGroupsSpecified must also be set
        /// to true. Doing both raises two PropertyChanged events, one per property.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte NumGroups {
            get {
                return this.numGroupsField;
            }
            set {
                this.numGroupsField = value;
                this.RaisePropertyChanged("NumGroups");
            }
        }
        
        /// <summary>
        /// Traced: setting NumGroups = 4 and NumGroupsSpecified = true writes NumGroups="4".
        /// Leaving the flag false writes no attribute, and reading that output back gives NumGroups
        /// 0 with the flag false.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumGroupsSpecified {
            get {
                return this.numGroupsFieldSpecified;
            }
            set {
                this.numGroupsFieldSpecified = value;
                this.RaisePropertyChanged("NumGroupsSpecified");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MinNumGroups {
            get {
                return this.minNumGroupsField;
            }
            set {
                this.minNumGroupsField = value;
                this.RaisePropertyChanged("MinNumGroups");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinNumGroupsSpecified {
            get {
                return this.minNumGroupsFieldSpecified;
            }
            set {
                this.minNumGroupsFieldSpecified = value;
                this.RaisePropertyChanged("MinNumGroupsSpecified");
            }
        }
        
        /// <summary>
        /// MaxNumGroups is not compared with MinNumGroups or NumGroups when it is set.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MaxNumGroups {
            get {
                return this.maxNumGroupsField;
            }
            set {
                this.maxNumGroupsField = value;
                this.RaisePropertyChanged("MaxNumGroups");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxNumGroupsSpecified {
            get {
                return this.maxNumGroupsFieldSpecified;
            }
            set {
                this.maxNumGroupsFieldSpecified = value;
                this.RaisePropertyChanged("MaxNumGroupsSpecified");
            }
        }
        
        /// <summary>
        /// Plain string attribute. Null omits it; any other value, including "", is written.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte NumReplicates {
            get {
                return this.numReplicatesField;
            }
            set {
                this.numReplicatesField = value;
                this.RaisePropertyChanged("NumReplicates");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumReplicatesSpecified {
            get {
                return this.numReplicatesFieldSpecified;
            }
            set {
                this.numReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("NumReplicatesSpecified");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MinNumReplicates {
            get {
                return this.minNumReplicatesField;
            }
            set {
                this.minNumReplicatesField = value;
                this.RaisePropertyChanged("MinNumReplicates");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinNumReplicatesSpecified {
            get {
                return this.minNumReplicatesFieldSpecified;
            }
            set {
                this.minNumReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("MinNumReplicatesSpecified");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MaxNumReplicates {
            get {
                return this.maxNumReplicatesField;
            }
            set {
                this.maxNumReplicatesField = value;
                this.RaisePropertyChanged("MaxNumReplicates");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxNumReplicatesSpecified {
            get {
                return this.maxNumReplicatesFieldSpecified;
            }
            set {
                this.maxNumReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("MaxNumReplicatesSpecified");
            }
        }
        
        /// <summary>
        /// Even when set to true, this is not written unless AllGroupsSameReplicatesSpecified is
        /// also true.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllGroupsSameReplicates {
            get {
                return this.allGroupsSameReplicatesField;
            }
            set {
                this.allGroupsSameReplicatesField = value;
                this.RaisePropertyChanged("AllGroupsSameReplicates");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllGroupsSameReplicatesSpecified {
            get {
                return this.allGroupsSameReplicatesFieldSpecified;
            }
            set {
                this.allGroupsSameReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("AllGroupsSameReplicatesSpecified");
            }
        }
        
        /// <summary>
        /// The setter only stores and notifies; it checks nothing against other members.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MatchGroupsInTypeId {
            get {
                return this.matchGroupsInTypeIdField;
            }
            set {
                this.matchGroupsInTypeIdField = value;
                this.RaisePropertyChanged("MatchGroupsInTypeId");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MatchGroupsInTypeIdSpecified {
            get {
                return this.matchGroupsInTypeIdFieldSpecified;
            }
            set {
                this.matchGroupsInTypeIdFieldSpecified = value;
                this.RaisePropertyChanged("MatchGroupsInTypeIdSpecified");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MergeGroupsWithType {
            get {
                return this.mergeGroupsWithTypeField;
            }
            set {
                this.mergeGroupsWithTypeField = value;
                this.RaisePropertyChanged("MergeGroupsWithType");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MergeGroupsWithTypeSpecified {
            get {
                return this.mergeGroupsWithTypeFieldSpecified;
            }
            set {
                this.mergeGroupsWithTypeFieldSpecified = value;
                this.RaisePropertyChanged("MergeGroupsWithTypeSpecified");
            }
        }
        
        /// <summary>
        /// The attribute text for this member comes from the XML names defined on its type, not
        /// from anything in this class.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public LayoutRulesMultiLayoutApplication MultiLayoutApplication {
            get {
                return this.multiLayoutApplicationField;
            }
            set {
                this.multiLayoutApplicationField = value;
                this.RaisePropertyChanged("MultiLayoutApplication");
            }
        }
        
        /// <summary>
        /// Reading a document that has the MultiLayoutApplication attribute sets this to true. Code
        /// that changes MultiLayoutApplication later does not touch the flag.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultiLayoutApplicationSpecified {
            get {
                return this.multiLayoutApplicationFieldSpecified;
            }
            set {
                this.multiLayoutApplicationFieldSpecified = value;
                this.RaisePropertyChanged("MultiLayoutApplicationSpecified");
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Each class here has its own copy of this helper and its own event. Subscribing to one
        /// LayoutRules instance reports changes to that object only, not to any nested or sibling
        /// objects.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class assaySectionRawDataEditBox : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Held as text rather than a number, so whatever unit or format the XML carries is kept
        /// exactly as written; nothing here parses it.
        /// </summary>
        private string heightField;
        
        /// <summary>
        /// Stored as an uncompiled pattern string and never compiled or validated here. A malformed
        /// pattern shows up only where other code builds a Regex from it.
        /// </summary>
        private string regExpField;
        
        /// <summary>
        /// Stored as a separate attribute; this class does not tie it to RegExp or check that one
        /// exists when the other does.
        /// </summary>
        private string errorMessageField;

        /// <summary>
        /// Kept as a single attribute string, exactly as read.
        /// </summary>
        private string exampleRawDataField;
        
        /// <summary>
        /// Optional through regExpTemplateFieldSpecified. RegExp and RegExpTemplate are stored side
        /// by side, and nothing in this class chooses between them.
        /// </summary>
        private assaySectionRawDataEditBoxRegExpTemplate regExpTemplateField;
        
        private bool regExpTemplateFieldSpecified;
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
                this.RaisePropertyChanged("Height");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string RegExp {
            get {
                return this.regExpField;
            }
            set {
                this.regExpField = value;
                this.RaisePropertyChanged("RegExp");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string ErrorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
                this.RaisePropertyChanged("ErrorMessage");
            }
        }

        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExampleRawData {
            get {
                return this.exampleRawDataField;
            }
            set {
                this.exampleRawDataField = value;
                this.RaisePropertyChanged("ExampleRawData");
            }
        }
        
        /// <summary>
        /// Setting a value here leaves RegExpTemplateSpecified unchanged; both must be set for the
        /// attribute to be written.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public assaySectionRawDataEditBoxRegExpTemplate RegExpTemplate {
            get {
                return this.regExpTemplateField;
            }
            set {
                this.regExpTemplateField = value;
                this.RaisePropertyChanged("RegExpTemplate");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RegExpTemplateSpecified {
            get {
                return this.regExpTemplateFieldSpecified;
            }
            set {
                this.regExpTemplateFieldSpecified = value;
                this.RaisePropertyChanged("RegExpTemplateSpecified");
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class assaySectionRawDataFileUpload : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Starts null, so callers should check before iterating. XmlElement on an array makes each
        /// entry a sibling &lt;examplerawdatafile&gt; element directly inside this element, with no
        /// wrapping list element.
        /// </summary>
        private assaySectionRawDataFileUploadExamplerawdatafile[] examplerawdatafileField;
        
        /// <summary>
        /// Kept as the given attribute text; this class does not interpret it.
        /// </summary>
        private string specifiedMISField;
        
        /// <summary>
        /// Stored verbatim; nothing here adds or strips a leading dot or changes case.
        /// </summary>
        private string fileExtensionField;
        
        private string fileDescriptionField;
        
        /// <summary>
        /// Optional through previewModeFieldSpecified; until that flag is set, the in-memory
        /// default is never written.
        /// </summary>
        private assaySectionRawDataFileUploadPreviewMode previewModeField;
        
        private bool previewModeFieldSpecified;
        
        /// <summary>
        /// A bool with its own Specified flag, so absent, false and true are three distinct states
        /// after reading.
        /// </summary>
        private bool multiFileClientImportField;
        
        private bool multiFileClientImportFieldSpecified;
        
        /// <summary>
        /// The assembly and class names are plain strings; this class never loads or resolves them.
        /// </summary>
        private string multiFileClientAssemblyField;
        
        private string multiFileClientClassField;
        
        /// <summary>
        /// Changing an item inside the array in place raises nothing; only assigning a whole new
        /// array goes through this setter and notifies.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("examplerawdatafile")]
        public assaySectionRawDataFileUploadExamplerawdatafile[] examplerawdatafile {
            get {
                return this.examplerawdatafileField;
            }
            set {
                this.examplerawdatafileField = value;
                this.RaisePropertyChanged("examplerawdatafile");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string SpecifiedMIS {
            get {
                return this.specifiedMISField;
            }
            set {
                this.specifiedMISField = value;
                this.RaisePropertyChanged("SpecifiedMIS");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileExtension {
            get {
                return this.fileExtensionField;
            }
            set {
                this.fileExtensionField = value;
                this.RaisePropertyChanged("FileExtension");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileDescription {
            get {
                return this.fileDescriptionField;
            }
            set {
                this.fileDescriptionField = value;
                this.RaisePropertyChanged("FileDescription");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public assaySectionRawDataFileUploadPreviewMode PreviewMode {
            get {
                return this.previewModeField;
            }
            set {
                this.previewModeField = value;
                this.RaisePropertyChanged("PreviewMode");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PreviewModeSpecified {
            get {
                return this.previewModeFieldSpecified;
            }
            set {
                this.previewModeFieldSpecified = value;
                this.RaisePropertyChanged("PreviewModeSpecified");
            }
        }
        
        /// <summary>
        /// XmlAttribute without an explicit name takes the property name, so this attribute is
        /// literally "multiFileClientImport". Renaming the property would change the XML name and
        /// stop existing documents from matching.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public bool multiFileClientImport {
            get {
                return this.multiFileClientImportField;
            }
            set {
                this.multiFileClientImportField = value;
                this.RaisePropertyChanged("multiFileClientImport");
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool multiFileClientImportSpecified {
            get {
                return this.multiFileClientImportFieldSpecified;
            }
            set {
                this.multiFileClientImportFieldSpecified = value;
                this.RaisePropertyChanged("multiFileClientImportSpecified");
            }
        }
        
        /// <summary>
        /// Null omits the attribute. An empty string is written and read back as an empty name.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string multiFileClientAssembly {
            get {
                return this.multiFileClientAssemblyField;
            }
            set {
                this.multiFileClientAssemblyField = value;
                this.RaisePropertyChanged("multiFileClientAssembly");
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string multiFileClientClass {
            get {
                return this.multiFileClientClassField;
            }
            set {
                this.multiFileClientClassField = value;
                this.RaisePropertyChanged("multiFileClientClass");
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class assaySectionRawDataFileUploadExamplerawdatafile : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Each instance is one &lt;examplerawdatafile&gt; element carrying a single name
        /// attribute.
        /// </summary>
        private string nameField;

        /// <summary>
        /// The lowercase property name is the attribute name, because no explicit name is given.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class assaySectionP : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Each string[] in this class collects the text content of every child element with one
        /// name, in document order for that name. For example, two &lt;i&gt; children give an i
        /// array of length 2.
        /// </summary>
        private string[] iField;
        
        private string[] bField;
        
        private string[] subField;
        
        private string[] codeField;
        
        /// <summary>
        /// Each entry is one &lt;url&gt; child, read into an assaySectionPUrl with its own address
        /// and text.
        /// </summary>
        private assaySectionPUrl[] urlField;
        
        /// <summary>
        /// This has no Xml attribute, so it maps to a single child element named
        /// refAssayUploadedBy. As a single reference rather than an array, it holds one such child,
        /// and null writes nothing.
        /// </summary>
        private assaySectionPRefAssayUploadedBy refAssayUploadedByField;
        
        private string[] assaynameField;
        
        private string[] macro1Field;
        
        private string[] macro2Field;
        
        private string[] macro3Field;
        
        private string[] macro4Field;
        
        /// <summary>
        /// Collects the loose text runs that sit between the child elements.
        /// </summary>
        private string[] textField;
        
        /// <summary>
        /// The XML name "i" is given explicitly, so renaming this property would not change the
        /// element name.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("i")]
        public string[] i {
            get {
                return this.iField;
            }
            set {
                this.iField = value;
                this.RaisePropertyChanged("i");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("b")]
        public string[] b {
            get {
                return this.bField;
            }
            set {
                this.bField = value;
                this.RaisePropertyChanged("b");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("sub")]
        public string[] sub {
            get {
                return this.subField;
            }
            set {
                this.subField = value;
                this.RaisePropertyChanged("sub");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("code")]
        public string[] code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
                this.RaisePropertyChanged("code");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("url")]
        public assaySectionPUrl[] url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
                this.RaisePropertyChanged("url");
            }
        }
        
        public assaySectionPRefAssayUploadedBy refAssayUploadedBy {
            get {
                return this.refAssayUploadedByField;
            }
            set {
                this.refAssayUploadedByField = value;
                this.RaisePropertyChanged("refAssayUploadedBy");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("assayname")]
        public string[] assayname {
            get {
                return this.assaynameField;
            }
            set {
                this.assaynameField = value;
                this.RaisePropertyChanged("assayname");
            }
        }
        
        /// <summary>
        /// macro1 to macro4 are four separate lists. A child with any other name matches no member
        /// and is skipped by XmlSerializer, which raises its UnknownElement event instead.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("macro1")]
        public string[] macro1 {
            get {
                return this.macro1Field;
            }
            set {
                this.macro1Field = value;
                this.RaisePropertyChanged("macro1");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("macro2")]
        public string[] macro2 {
            get {
                return this.macro2Field;
            }
            set {
                this.macro2Field = value;
                this.RaisePropertyChanged("macro2");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("macro3")]
        public string[] macro3 {
            get {
                return this.macro3Field;
            }
            set {
                this.macro3Field = value;
                this.RaisePropertyChanged("macro3");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("macro4")]
        public string[] macro4 {
            get {
                return this.macro4Field;
            }
            set {
                this.macro4Field = value;
                this.RaisePropertyChanged("macro4");
            }
        }
        
        /// <summary>
        /// XmlSerializer writes members in declaration order, so the interleaving of text and tags
        /// is not kept. Reading "Use &lt;b&gt;bold&lt;/b&gt; here" gives b = ["bold"] and Text =
        /// ["Use ", " here"]; writing that back produces "&lt;b&gt;bold&lt;/b&gt;Use  here".
        /// </summary>
        [global::System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
                this.RaisePropertyChanged("Text");
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The same notification helper as the other classes. Here it fires only when a whole array
        /// or refAssayUploadedBy is replaced, not when items inside them change.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class assaySectionPUrl : object, global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Stored verbatim; nothing here checks that it is a well-formed URI.
        /// </summary>
        private string addressField;
        
        private string textField;
        
        /// <summary>
        /// With no Xml attribute, address and text are written as child elements &lt;address&gt;
        /// and &lt;text&gt;, in that order, not as attributes.
        /// </summary>
        public string address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
                this.RaisePropertyChanged("address");
            }
        }
        
        /// <summary>
        /// This lowercase member is an element named "text". It is unrelated to the Text member of
        /// assaySectionP, which collects loose text nodes.
        /// </summary>
        public string text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
                this.RaisePropertyChanged("text");
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Notifies only about this object's two strings; a paragraph holding it in its url array
        /// hears nothing when they change.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

#pragma warning restore 1591
