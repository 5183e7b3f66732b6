/*
 * Holds settings for launching an analysis: input file paths, an XSLT output, tweaks, sample and
 * container id files, and flags for what to do after loading.
 */
namespace NormeRex.Data.Roslyn {
    public interface IAnalysisLaunchParameters {
        string AssayPackageFilePath { get; set; }
        string RawDataFilePath { get; set; }

        string FieldDataFilePath { get; set; }
        string FieldDataIndex { get; set; }
        string XsltOutputExtension { get; set; }
        string XsltFilePath { get; set; }
        /// <summary>
        /// Every member has a setter, so the whole set can be filled in or changed after creation.
        /// </summary>
        bool ReportNoLaunch { get; set; }
        bool NoAppWin { get; set; }
        bool Calculate { get; set; }
        bool Print { get; set; }
        bool Exit { get; set; }
        string TweaksFilePath { get; set; }
        bool TweaksSaveProtocol { get; set; }
        string SampleIDsFilePath { get; set; }
        string ContainerIDsFilePath { get; set; }
        bool AutoLogin { get; set; }
    }
}
