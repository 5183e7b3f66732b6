namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    public partial class LayoutEditorPopulationRule : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sbyte typeIdField;
        
        private bool typeIdFieldSpecified;
        
        private byte numGroupsField;
        
        private bool numGroupsFieldSpecified;
        
        private string descriptionField;
        
        private byte numReplicatesField;
        
        private bool numReplicatesFieldSpecified;
        
        private byte minNumReplicatesField;
        
        private bool minNumReplicatesFieldSpecified;
        
        private byte maxNumReplicatesField;
        
        private bool maxNumReplicatesFieldSpecified;
        
        private bool allGroupsSameReplicatesField;
        
        private bool allGroupsSameReplicatesFieldSpecified;
        
        private byte matchGroupsInTypeIdField;
        
        private bool matchGroupsInTypeIdFieldSpecified;
        
        private byte mergeGroupsWithTypeField;
        
        private bool mergeGroupsWithTypeFieldSpecified;
        
        private sbyte minNumGroupsField;
        
        private bool minNumGroupsFieldSpecified;
        
        private sbyte maxNumGroupsField;
        
        private bool maxNumGroupsFieldSpecified;
        
        private LayoutEditorPopulationRuleMultiLayoutApplication multiLayoutApplicationField;
        
        private bool multiLayoutApplicationFieldSpecified;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte TypeId {
            get {
                return this.typeIdField;
            }
            set {
                this.typeIdField = value;
                this.RaisePropertyChanged("TypeId");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeIdSpecified {
            get {
                return this.typeIdFieldSpecified;
            }
            set {
                this.typeIdFieldSpecified = value;
                this.RaisePropertyChanged("TypeIdSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte NumGroups {
            get {
                return this.numGroupsField;
            }
            set {
                this.numGroupsField = value;
                this.RaisePropertyChanged("NumGroups");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumGroupsSpecified {
            get {
                return this.numGroupsFieldSpecified;
            }
            set {
                this.numGroupsFieldSpecified = value;
                this.RaisePropertyChanged("NumGroupsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte NumReplicates {
            get {
                return this.numReplicatesField;
            }
            set {
                this.numReplicatesField = value;
                this.RaisePropertyChanged("NumReplicates");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumReplicatesSpecified {
            get {
                return this.numReplicatesFieldSpecified;
            }
            set {
                this.numReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("NumReplicatesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MinNumReplicates {
            get {
                return this.minNumReplicatesField;
            }
            set {
                this.minNumReplicatesField = value;
                this.RaisePropertyChanged("MinNumReplicates");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinNumReplicatesSpecified {
            get {
                return this.minNumReplicatesFieldSpecified;
            }
            set {
                this.minNumReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("MinNumReplicatesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MaxNumReplicates {
            get {
                return this.maxNumReplicatesField;
            }
            set {
                this.maxNumReplicatesField = value;
                this.RaisePropertyChanged("MaxNumReplicates");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxNumReplicatesSpecified {
            get {
                return this.maxNumReplicatesFieldSpecified;
            }
            set {
                this.maxNumReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("MaxNumReplicatesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllGroupsSameReplicates {
            get {
                return this.allGroupsSameReplicatesField;
            }
            set {
                this.allGroupsSameReplicatesField = value;
                this.RaisePropertyChanged("AllGroupsSameReplicates");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllGroupsSameReplicatesSpecified {
            get {
                return this.allGroupsSameReplicatesFieldSpecified;
            }
            set {
                this.allGroupsSameReplicatesFieldSpecified = value;
                this.RaisePropertyChanged("AllGroupsSameReplicatesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MatchGroupsInTypeId {
            get {
                return this.matchGroupsInTypeIdField;
            }
            set {
                this.matchGroupsInTypeIdField = value;
                this.RaisePropertyChanged("MatchGroupsInTypeId");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MatchGroupsInTypeIdSpecified {
            get {
                return this.matchGroupsInTypeIdFieldSpecified;
            }
            set {
                this.matchGroupsInTypeIdFieldSpecified = value;
                this.RaisePropertyChanged("MatchGroupsInTypeIdSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MergeGroupsWithType {
            get {
                return this.mergeGroupsWithTypeField;
            }
            set {
                this.mergeGroupsWithTypeField = value;
                this.RaisePropertyChanged("MergeGroupsWithType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MergeGroupsWithTypeSpecified {
            get {
                return this.mergeGroupsWithTypeFieldSpecified;
            }
            set {
                this.mergeGroupsWithTypeFieldSpecified = value;
                this.RaisePropertyChanged("MergeGroupsWithTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte MinNumGroups {
            get {
                return this.minNumGroupsField;
            }
            set {
                this.minNumGroupsField = value;
                this.RaisePropertyChanged("MinNumGroups");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinNumGroupsSpecified {
            get {
                return this.minNumGroupsFieldSpecified;
            }
            set {
                this.minNumGroupsFieldSpecified = value;
                this.RaisePropertyChanged("MinNumGroupsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte MaxNumGroups {
            get {
                return this.maxNumGroupsField;
            }
            set {
                this.maxNumGroupsField = value;
                this.RaisePropertyChanged("MaxNumGroups");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxNumGroupsSpecified {
            get {
                return this.maxNumGroupsFieldSpecified;
            }
            set {
                this.maxNumGroupsFieldSpecified = value;
                this.RaisePropertyChanged("MaxNumGroupsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LayoutEditorPopulationRuleMultiLayoutApplication MultiLayoutApplication {
            get {
                return this.multiLayoutApplicationField;
            }
            set {
                this.multiLayoutApplicationField = value;
                this.RaisePropertyChanged("MultiLayoutApplication");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultiLayoutApplicationSpecified {
            get {
                return this.multiLayoutApplicationFieldSpecified;
            }
            set {
                this.multiLayoutApplicationFieldSpecified = value;
                this.RaisePropertyChanged("MultiLayoutApplicationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
