/*
 * Lists ten assay data folder kinds, from Protocols to Scripts.
 */
namespace NormeRex.PlugIns.Configuration
{
    public enum AssayDataFolderName
    {
        Protocols,
        Measurements,
        Results,
        Layouts,
        Reports,
        Xslt,
        Tweaks,
        QualityControl,
        Curves,
        Scripts
    }
}
