namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.labsuite.example/matrixtransformanalysis")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SampleTableReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SampleTableCustomColumnsReport))]
    public abstract class SampleTableBase : ThumbPlotItemBase, IRowManagementOptions {

        private bool orderField;

        private bool orderFieldSpecified;

        private int orderByColumnField;

        private bool orderByColumnFieldSpecified;

        private TableOrderBy orderBySequenceField;

        private bool limitField;

        private bool limitFieldSpecified;

        private int limitRowsField;

        private bool limitRowsFieldSpecified;

        private bool filterField;

        private bool filterFieldSpecified;

        private int filterRowsByColumnField;

        private bool filterRowsByColumnFieldSpecified;

        private string filterRowsField;

        private string filterRowsRegularExpressionField;

        private string filterRowsNumericExpressionField;

        private bool filterNegateField;

        private bool filterColumnHideField;

        private string typesField;

        private bool includeHeaderField;

        private SampleTableRepOrientation repOrientationField;

        public SampleTableBase() {
            this.orderBySequenceField = TableOrderBy.Ascending;
            this.filterNegateField = false;
            this.filterColumnHideField = false;
            this.includeHeaderField = true;
            this.repOrientationField = SampleTableRepOrientation.Vertical;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Order {
            get {
                return this.orderField;
            }
            set {
                this.orderField = value;
                this.RaisePropertyChanged("Order");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrderSpecified {
            get {
                return this.orderFieldSpecified;
            }
            set {
                this.orderFieldSpecified = value;
                this.RaisePropertyChanged("OrderSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OrderByColumn {
            get {
                return this.orderByColumnField;
            }
            set {
                this.orderByColumnField = value;
                this.RaisePropertyChanged("OrderByColumn");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrderByColumnSpecified {
            get {
                return this.orderByColumnFieldSpecified;
            }
            set {
                this.orderByColumnFieldSpecified = value;
                this.RaisePropertyChanged("OrderByColumnSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(TableOrderBy.Ascending)]
        public TableOrderBy OrderBySequence {
            get {
                return this.orderBySequenceField;
            }
            set {
                this.orderBySequenceField = value;
                this.RaisePropertyChanged("OrderBySequence");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Limit {
            get {
                return this.limitField;
            }
            set {
                this.limitField = value;
                this.RaisePropertyChanged("Limit");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LimitSpecified {
            get {
                return this.limitFieldSpecified;
            }
            set {
                this.limitFieldSpecified = value;
                this.RaisePropertyChanged("LimitSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LimitRows {
            get {
                return this.limitRowsField;
            }
            set {
                this.limitRowsField = value;
                this.RaisePropertyChanged("LimitRows");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LimitRowsSpecified {
            get {
                return this.limitRowsFieldSpecified;
            }
            set {
                this.limitRowsFieldSpecified = value;
                this.RaisePropertyChanged("LimitRowsSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Filter {
            get {
                return this.filterField;
            }
            set {
                this.filterField = value;
                this.RaisePropertyChanged("Filter");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FilterSpecified {
            get {
                return this.filterFieldSpecified;
            }
            set {
                this.filterFieldSpecified = value;
                this.RaisePropertyChanged("FilterSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int FilterRowsByColumn {
            get {
                return this.filterRowsByColumnField;
            }
            set {
                this.filterRowsByColumnField = value;
                this.RaisePropertyChanged("FilterRowsByColumn");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FilterRowsByColumnSpecified {
            get {
                return this.filterRowsByColumnFieldSpecified;
            }
            set {
                this.filterRowsByColumnFieldSpecified = value;
                this.RaisePropertyChanged("FilterRowsByColumnSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilterRows {
            get {
                return this.filterRowsField;
            }
            set {
                this.filterRowsField = value;
                this.RaisePropertyChanged("FilterRows");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilterRowsRegularExpression {
            get {
                return this.filterRowsRegularExpressionField;
            }
            set {
                this.filterRowsRegularExpressionField = value;
                this.RaisePropertyChanged("FilterRowsRegularExpression");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilterRowsNumericExpression {
            get {
                return this.filterRowsNumericExpressionField;
            }
            set {
                this.filterRowsNumericExpressionField = value;
                this.RaisePropertyChanged("FilterRowsNumericExpression");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool FilterNegate {
            get {
                return this.filterNegateField;
            }
            set {
                this.filterNegateField = value;
                this.RaisePropertyChanged("FilterNegate");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool FilterColumnHide {
            get {
                return this.filterColumnHideField;
            }
            set {
                this.filterColumnHideField = value;
                this.RaisePropertyChanged("FilterColumnHide");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Types {
            get {
                return this.typesField;
            }
            set {
                this.typesField = value;
                this.RaisePropertyChanged("Types");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IncludeHeader {
            get {
                return this.includeHeaderField;
            }
            set {
                this.includeHeaderField = value;
                this.RaisePropertyChanged("IncludeHeader");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(SampleTableRepOrientation.Vertical)]
        public SampleTableRepOrientation RepOrientation {
            get {
                return this.repOrientationField;
            }
            set {
                this.repOrientationField = value;
                this.RaisePropertyChanged("RepOrientation");
            }
        }

        public bool IsOrderEnabled {
            get {
                if (OrderByColumnSpecified) {
                    return (OrderSpecified ? Order : true);
                }
                else {
                    return false;
                }
            }
        }

        public bool IsLimitEnabled {
            get {
                if (LimitRowsSpecified && LimitRows > 0) {
                    return (LimitSpecified ? Limit : true);
                }
                else {
                    return false;
                }
            }
        }

        public bool IsFilterEnabled {
            get {
                if (FilterRowsByColumnSpecified && HasFilterSpecified) {
                    return (FilterSpecified ? Filter : true);
                }
                else {
                    return false;
                }
            }
        }

        public bool HasFilterSpecified {
            get {
                return IsFilterRowsSpecified || IsFilterRowsRegularExpressionSpecified || IsFilterRowsNumericExpressionSpecified;
            }
        }

        public bool IsFilterRowsSpecified {
            get {
                return !string.IsNullOrEmpty(FilterRows);
            }
        }

        public bool IsFilterRowsRegularExpressionSpecified {
            get {
                return !string.IsNullOrEmpty(FilterRowsRegularExpression);
            }
        }

        public bool IsFilterRowsNumericExpressionSpecified {
            get {
                return !string.IsNullOrEmpty(FilterRowsNumericExpression);
            }
        }
    }
}
