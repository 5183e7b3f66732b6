using System.Xml.Serialization;

namespace PlugInSettings {
    // The settings of the ParallelLine plug-in, which ParallelLine.cs reads and no part declares: written with the
    // members read, the method (the fit, 4PL or 5PL, unconstrained or with A and/or D constrained by an expression)
    // and the acceptance (the percentage range the sample fits' parameters must lie in).

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    [XmlRootAttribute(Namespace="http://www.normerex/plugins", IsNullable=false)]
    public class ParallelLine {
        public ParallelLineMethod Method { get; set; }

        public ParallelLineAcceptance Acceptance { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class ParallelLineMethod {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ParallelLineMethodFit Fit { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FitSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConstraintA { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConstraintD { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public enum ParallelLineMethodFit {
        [System.Xml.Serialization.XmlEnumAttribute("4PL")]
        Item4PL,
        [System.Xml.Serialization.XmlEnumAttribute("4PLConstrainedA")]
        Item4PLConstrainedA,
        [System.Xml.Serialization.XmlEnumAttribute("4PLConstrainedD")]
        Item4PLConstrainedD,
        [System.Xml.Serialization.XmlEnumAttribute("4PLConstrainedAD")]
        Item4PLConstrainedAD,
        [System.Xml.Serialization.XmlEnumAttribute("5PL")]
        Item5PL,
        [System.Xml.Serialization.XmlEnumAttribute("5PLConstrainedA")]
        Item5PLConstrainedA,
        [System.Xml.Serialization.XmlEnumAttribute("5PLConstrainedD")]
        Item5PLConstrainedD,
        [System.Xml.Serialization.XmlEnumAttribute("5PLConstrainedAD")]
        Item5PLConstrainedAD,
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex/plugins")]
    public class ParallelLineAcceptance {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double PercentageRange { get; set; }
    }
}
