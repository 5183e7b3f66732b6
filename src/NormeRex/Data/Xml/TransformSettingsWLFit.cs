namespace NormeRex.Data.Xml {
    
    
    /// <remarks>The settings of a wavelength fit: a general curve fit's (the transform editor's hub completes its best fit search as it does a general curve fit's).</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformSettingsWLFit : GeneralCurveFitSettings {
    }
    
    /// <remarks>The settings of a plex template step, which has none of its own.</remarks>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformSettingsPromeganPlexTemplate {
    }
}
