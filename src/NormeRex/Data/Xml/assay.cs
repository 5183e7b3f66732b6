namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class assay : object, System.ComponentModel.INotifyPropertyChanged {
        
        private ResourceReferencesReference[] resourceReferencesField;
        
        private assaySection[] sectionsField;
        
        private assayReport reportField;
        
        private Matrix[] measurementsField;
        
        private assayLayouts layoutsField;
        
        private assayHeuristic[] heuristicsField;
        
        private assayPlugIn plugInField;
        
        private string nameField;
        
        private string displayNameField;
        
        private string versionField;
        
        private bool requiresProField;

        private bool requiresProFieldSpecified;

        private string tagsField;
        
        private string inheritFromField;
        
        private long enhancedVersionField;

        private bool enhancedVersionFieldSpecified;

        private string manufacturersIdField;
        
        private assayManufacturerName manufacturerNameField;

        private bool manufacturerNameFieldSpecified;

        private string aprfileField;
        
        private string relatedField;
        
        private string logoField;
        
        private string logoLinkField;

        private string reportContentsResourceField;

        private string productPageExternalField;

        private string productPagesExternalField;

        private string pdfExternalField;

        private bool forumField;

        private bool forumFieldSpecified;

        private bool sampleIDsField;

        private bool sampleIDsFieldSpecified;

        private string sampleIdTypesField;

        private assayContainerSampleHandling containerSampleHandlingField;

        private bool containerSampleHandlingFieldSpecified;

        private bool runNotesField;

        private bool runNotesFieldSpecified;

        private bool excelExportField;

        private bool excelExportFieldSpecified;

        private assayPdfReportingEngine pdfReportingEngineField;

        private bool pdfReportingEngineFieldSpecified;

        private bool freeLayoutEditorField;

        private bool freeLayoutEditorFieldSpecified;

        private bool freeAnalysisField;

        private bool freeAnalysisFieldSpecified;

        private bool includeInSearchField;

        private bool includeInSearchFieldSpecified;

        private string restrictedAccessListField;

        private assayVisibility visibilityField;

        private bool visibilityFieldSpecified;

        private string referralsField;
        
        private string creatorIDField;
        
        private string macro1Field;
        
        private string macro2Field;
        
        private string macro3Field;
        
        private string macro4Field;

        private bool copyrightPermissionField;

        private bool copyrightPermissionFieldSpecified;

        private assayPdfPathTemplate pdfPathTemplateField;

        private bool pdfPathTemplateFieldSpecified;

        private assayAnalysisType analysisTypeField;

        private bool analysisTypeFieldSpecified;

        private bool analysisChartControlField;

        private bool analysisChartControlFieldSpecified;

        private bool multipleContainerField;

        private bool multipleContainerFieldSpecified;

        private long equivalentPlate384Field;

        private bool equivalentPlate384FieldSpecified;

        private long equivalentPlate96Field;

        private bool equivalentPlate96FieldSpecified;

        private bool noLayoutField;

        private bool noLayoutFieldSpecified;

        private string pluginAssemblyField;
        
        private string pluginClassField;

        private assayPluginImport pluginImportField;

        private bool pluginImportFieldSpecified;

        private string videoDesktopField;
        
        private bool autoPrintField;

        private bool autoPrintFieldSpecified;

        public assay() {
            this.sampleIdTypesField = "5";
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Reference", IsNullable=false)]
        public ResourceReferencesReference[] ResourceReferences {
            get {
                return this.resourceReferencesField;
            }
            set {
                this.resourceReferencesField = value;
                this.RaisePropertyChanged("ResourceReferences");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("section", IsNullable=false)]
        public assaySection[] sections {
            get {
                return this.sectionsField;
            }
            set {
                this.sectionsField = value;
                this.RaisePropertyChanged("sections");
            }
        }
        
        public assayReport report {
            get {
                return this.reportField;
            }
            set {
                this.reportField = value;
                this.RaisePropertyChanged("report");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Matrix[] Measurements {
            get {
                return this.measurementsField;
            }
            set {
                this.measurementsField = value;
                this.RaisePropertyChanged("Measurements");
            }
        }
        
        public assayLayouts Layouts {
            get {
                return this.layoutsField;
            }
            set {
                this.layoutsField = value;
                this.RaisePropertyChanged("Layouts");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Heuristic", IsNullable=false)]
        public assayHeuristic[] Heuristics {
            get {
                return this.heuristicsField;
            }
            set {
                this.heuristicsField = value;
                this.RaisePropertyChanged("Heuristics");
            }
        }
        
        public assayPlugIn PlugIn {
            get {
                return this.plugInField;
            }
            set {
                this.plugInField = value;
                this.RaisePropertyChanged("PlugIn");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
                this.RaisePropertyChanged("displayName");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.RaisePropertyChanged("version");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool requiresPro {
            get {
                return this.requiresProField;
            }
            set {
                this.requiresProField = value;
                this.RaisePropertyChanged("requiresPro");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool requiresProSpecified {
            get {
                return this.requiresProFieldSpecified;
            }
            set {
                this.requiresProFieldSpecified = value;
                this.RaisePropertyChanged("requiresProSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string tags {
            get {
                return this.tagsField;
            }
            set {
                this.tagsField = value;
                this.RaisePropertyChanged("tags");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string inheritFrom {
            get {
                return this.inheritFromField;
            }
            set {
                this.inheritFromField = value;
                this.RaisePropertyChanged("inheritFrom");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long enhancedVersion {
            get {
                return this.enhancedVersionField;
            }
            set {
                this.enhancedVersionField = value;
                this.RaisePropertyChanged("enhancedVersion");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enhancedVersionSpecified {
            get {
                return this.enhancedVersionFieldSpecified;
            }
            set {
                this.enhancedVersionFieldSpecified = value;
                this.RaisePropertyChanged("enhancedVersionSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string manufacturersId {
            get {
                return this.manufacturersIdField;
            }
            set {
                this.manufacturersIdField = value;
                this.RaisePropertyChanged("manufacturersId");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public assayManufacturerName manufacturerName {
            get {
                return this.manufacturerNameField;
            }
            set {
                this.manufacturerNameField = value;
                this.RaisePropertyChanged("manufacturerName");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool manufacturerNameSpecified {
            get {
                return this.manufacturerNameFieldSpecified;
            }
            set {
                this.manufacturerNameFieldSpecified = value;
                this.RaisePropertyChanged("manufacturerNameSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aprfile {
            get {
                return this.aprfileField;
            }
            set {
                this.aprfileField = value;
                this.RaisePropertyChanged("aprfile");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string related {
            get {
                return this.relatedField;
            }
            set {
                this.relatedField = value;
                this.RaisePropertyChanged("related");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string logo {
            get {
                return this.logoField;
            }
            set {
                this.logoField = value;
                this.RaisePropertyChanged("logo");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string logoLink {
            get {
                return this.logoLinkField;
            }
            set {
                this.logoLinkField = value;
                this.RaisePropertyChanged("logoLink");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string reportContentsResource {
            get {
                return this.reportContentsResourceField;
            }
            set {
                this.reportContentsResourceField = value;
                this.RaisePropertyChanged("reportContentsResource");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productPageExternal {
            get {
                return this.productPageExternalField;
            }
            set {
                this.productPageExternalField = value;
                this.RaisePropertyChanged("productPageExternal");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productPagesExternal {
            get {
                return this.productPagesExternalField;
            }
            set {
                this.productPagesExternalField = value;
                this.RaisePropertyChanged("productPagesExternal");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string pdfExternal {
            get {
                return this.pdfExternalField;
            }
            set {
                this.pdfExternalField = value;
                this.RaisePropertyChanged("pdfExternal");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool forum {
            get {
                return this.forumField;
            }
            set {
                this.forumField = value;
                this.RaisePropertyChanged("forum");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool forumSpecified {
            get {
                return this.forumFieldSpecified;
            }
            set {
                this.forumFieldSpecified = value;
                this.RaisePropertyChanged("forumSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool sampleIDs {
            get {
                return this.sampleIDsField;
            }
            set {
                this.sampleIDsField = value;
                this.RaisePropertyChanged("sampleIDs");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sampleIDsSpecified {
            get {
                return this.sampleIDsFieldSpecified;
            }
            set {
                this.sampleIDsFieldSpecified = value;
                this.RaisePropertyChanged("sampleIDsSpecified");
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("5")]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sampleIdTypes {
            get {
                return this.sampleIdTypesField;
            }
            set {
                this.sampleIdTypesField = value;
                this.RaisePropertyChanged("sampleIdTypes");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public assayContainerSampleHandling containerSampleHandling {
            get {
                return this.containerSampleHandlingField;
            }
            set {
                this.containerSampleHandlingField = value;
                this.RaisePropertyChanged("containerSampleHandling");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool containerSampleHandlingSpecified {
            get {
                return this.containerSampleHandlingFieldSpecified;
            }
            set {
                this.containerSampleHandlingFieldSpecified = value;
                this.RaisePropertyChanged("containerSampleHandlingSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool runNotes {
            get {
                return this.runNotesField;
            }
            set {
                this.runNotesField = value;
                this.RaisePropertyChanged("runNotes");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool runNotesSpecified {
            get {
                return this.runNotesFieldSpecified;
            }
            set {
                this.runNotesFieldSpecified = value;
                this.RaisePropertyChanged("runNotesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool excelExport {
            get {
                return this.excelExportField;
            }
            set {
                this.excelExportField = value;
                this.RaisePropertyChanged("excelExport");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool excelExportSpecified {
            get {
                return this.excelExportFieldSpecified;
            }
            set {
                this.excelExportFieldSpecified = value;
                this.RaisePropertyChanged("excelExportSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public assayPdfReportingEngine pdfReportingEngine {
            get {
                return this.pdfReportingEngineField;
            }
            set {
                this.pdfReportingEngineField = value;
                this.RaisePropertyChanged("pdfReportingEngine");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pdfReportingEngineSpecified {
            get {
                return this.pdfReportingEngineFieldSpecified;
            }
            set {
                this.pdfReportingEngineFieldSpecified = value;
                this.RaisePropertyChanged("pdfReportingEngineSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool freeLayoutEditor {
            get {
                return this.freeLayoutEditorField;
            }
            set {
                this.freeLayoutEditorField = value;
                this.RaisePropertyChanged("freeLayoutEditor");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool freeLayoutEditorSpecified {
            get {
                return this.freeLayoutEditorFieldSpecified;
            }
            set {
                this.freeLayoutEditorFieldSpecified = value;
                this.RaisePropertyChanged("freeLayoutEditorSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool freeAnalysis {
            get {
                return this.freeAnalysisField;
            }
            set {
                this.freeAnalysisField = value;
                this.RaisePropertyChanged("freeAnalysis");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool freeAnalysisSpecified {
            get {
                return this.freeAnalysisFieldSpecified;
            }
            set {
                this.freeAnalysisFieldSpecified = value;
                this.RaisePropertyChanged("freeAnalysisSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool includeInSearch {
            get {
                return this.includeInSearchField;
            }
            set {
                this.includeInSearchField = value;
                this.RaisePropertyChanged("includeInSearch");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool includeInSearchSpecified {
            get {
                return this.includeInSearchFieldSpecified;
            }
            set {
                this.includeInSearchFieldSpecified = value;
                this.RaisePropertyChanged("includeInSearchSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string restrictedAccessList {
            get {
                return this.restrictedAccessListField;
            }
            set {
                this.restrictedAccessListField = value;
                this.RaisePropertyChanged("restrictedAccessList");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public assayVisibility visibility {
            get {
                return this.visibilityField;
            }
            set {
                this.visibilityField = value;
                this.RaisePropertyChanged("visibility");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool visibilitySpecified {
            get {
                return this.visibilityFieldSpecified;
            }
            set {
                this.visibilityFieldSpecified = value;
                this.RaisePropertyChanged("visibilitySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string referrals {
            get {
                return this.referralsField;
            }
            set {
                this.referralsField = value;
                this.RaisePropertyChanged("referrals");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string creatorID {
            get {
                return this.creatorIDField;
            }
            set {
                this.creatorIDField = value;
                this.RaisePropertyChanged("creatorID");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string macro1 {
            get {
                return this.macro1Field;
            }
            set {
                this.macro1Field = value;
                this.RaisePropertyChanged("macro1");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string macro2 {
            get {
                return this.macro2Field;
            }
            set {
                this.macro2Field = value;
                this.RaisePropertyChanged("macro2");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string macro3 {
            get {
                return this.macro3Field;
            }
            set {
                this.macro3Field = value;
                this.RaisePropertyChanged("macro3");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string macro4 {
            get {
                return this.macro4Field;
            }
            set {
                this.macro4Field = value;
                this.RaisePropertyChanged("macro4");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool copyrightPermission {
            get {
                return this.copyrightPermissionField;
            }
            set {
                this.copyrightPermissionField = value;
                this.RaisePropertyChanged("copyrightPermission");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool copyrightPermissionSpecified {
            get {
                return this.copyrightPermissionFieldSpecified;
            }
            set {
                this.copyrightPermissionFieldSpecified = value;
                this.RaisePropertyChanged("copyrightPermissionSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public assayPdfPathTemplate pdfPathTemplate {
            get {
                return this.pdfPathTemplateField;
            }
            set {
                this.pdfPathTemplateField = value;
                this.RaisePropertyChanged("pdfPathTemplate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pdfPathTemplateSpecified {
            get {
                return this.pdfPathTemplateFieldSpecified;
            }
            set {
                this.pdfPathTemplateFieldSpecified = value;
                this.RaisePropertyChanged("pdfPathTemplateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public assayAnalysisType analysisType {
            get {
                return this.analysisTypeField;
            }
            set {
                this.analysisTypeField = value;
                this.RaisePropertyChanged("analysisType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool analysisTypeSpecified {
            get {
                return this.analysisTypeFieldSpecified;
            }
            set {
                this.analysisTypeFieldSpecified = value;
                this.RaisePropertyChanged("analysisTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool analysisChartControl {
            get {
                return this.analysisChartControlField;
            }
            set {
                this.analysisChartControlField = value;
                this.RaisePropertyChanged("analysisChartControl");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool analysisChartControlSpecified {
            get {
                return this.analysisChartControlFieldSpecified;
            }
            set {
                this.analysisChartControlFieldSpecified = value;
                this.RaisePropertyChanged("analysisChartControlSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool multipleContainer {
            get {
                return this.multipleContainerField;
            }
            set {
                this.multipleContainerField = value;
                this.RaisePropertyChanged("multipleContainer");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool multipleContainerSpecified {
            get {
                return this.multipleContainerFieldSpecified;
            }
            set {
                this.multipleContainerFieldSpecified = value;
                this.RaisePropertyChanged("multipleContainerSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long equivalentPlate384 {
            get {
                return this.equivalentPlate384Field;
            }
            set {
                this.equivalentPlate384Field = value;
                this.RaisePropertyChanged("equivalentPlate384");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool equivalentPlate384Specified {
            get {
                return this.equivalentPlate384FieldSpecified;
            }
            set {
                this.equivalentPlate384FieldSpecified = value;
                this.RaisePropertyChanged("equivalentPlate384Specified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long equivalentPlate96 {
            get {
                return this.equivalentPlate96Field;
            }
            set {
                this.equivalentPlate96Field = value;
                this.RaisePropertyChanged("equivalentPlate96");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool equivalentPlate96Specified {
            get {
                return this.equivalentPlate96FieldSpecified;
            }
            set {
                this.equivalentPlate96FieldSpecified = value;
                this.RaisePropertyChanged("equivalentPlate96Specified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool noLayout {
            get {
                return this.noLayoutField;
            }
            set {
                this.noLayoutField = value;
                this.RaisePropertyChanged("noLayout");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool noLayoutSpecified {
            get {
                return this.noLayoutFieldSpecified;
            }
            set {
                this.noLayoutFieldSpecified = value;
                this.RaisePropertyChanged("noLayoutSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string pluginAssembly {
            get {
                return this.pluginAssemblyField;
            }
            set {
                this.pluginAssemblyField = value;
                this.RaisePropertyChanged("pluginAssembly");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string pluginClass {
            get {
                return this.pluginClassField;
            }
            set {
                this.pluginClassField = value;
                this.RaisePropertyChanged("pluginClass");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public assayPluginImport pluginImport {
            get {
                return this.pluginImportField;
            }
            set {
                this.pluginImportField = value;
                this.RaisePropertyChanged("pluginImport");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pluginImportSpecified {
            get {
                return this.pluginImportFieldSpecified;
            }
            set {
                this.pluginImportFieldSpecified = value;
                this.RaisePropertyChanged("pluginImportSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string videoDesktop {
            get {
                return this.videoDesktopField;
            }
            set {
                this.videoDesktopField = value;
                this.RaisePropertyChanged("videoDesktop");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool autoPrint {
            get {
                return this.autoPrintField;
            }
            set {
                this.autoPrintField = value;
                this.RaisePropertyChanged("autoPrint");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool autoPrintSpecified {
            get {
                return this.autoPrintFieldSpecified;
            }
            set {
                this.autoPrintFieldSpecified = value;
                this.RaisePropertyChanged("autoPrintSpecified");
            }
        }
        
        /// <summary>
        /// The protocol's description, a line an item (the Analysis program's overview edits it).
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("line", IsNullable=false)]
        public string[] description { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
