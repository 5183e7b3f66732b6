using System;

namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// Features.
    /// </summary>
    [Flags]
    public enum Features
    {
        /// <summary>
        /// No features.
        /// </summary>
        None = 0,
        /// <summary>
        /// Program Limited Access
        /// </summary>
        PLA = 1,
        /// <summary>
        /// Pro
        /// </summary>
        Pro = 2,

        /// <summary>
        /// Multiplex
        /// </summary>
        Multiplex = 4,

        /// <summary>
        /// QC
        /// </summary>
        QC = 8,

        /// <summary>
        /// Folder Polling
        /// </summary>
        FolderPoll = 16,

        /// <summary>
        /// Enterprise
        /// </summary>
        Enterprise = 32,

        /// <summary>
        /// Rack layouts
        /// </summary>
        RackLayouts = 64,
        
        /// <summary>
        /// Enhanced security, passwords.
        /// </summary>
        EnhancedSecurity = 128,
        /// <summary>
        /// Security injection.
        /// </summary>
        SecurityInjection = 256,

        /// <summary>
        /// Nivo Control. A hidden feature.
        /// </summary>
        NivoControl = 512,

        /// <summary>
        /// Nivo GxP. A restriction feature.
        /// </summary>
        NivoGxP = 1024,

        /// <summary>
        /// Enhanced security, passwords training.
        /// </summary>
        EnhancedSecurityTraining = 2048,

        /// <summary>
        /// Data certification as a program of its own.
        /// </summary>
        DataCertStandalone = 4096,

        /// <summary>
        /// Compliance with SILIA: data certification by the NIVO certificate only.
        /// </summary>
        ComplianceWithSILIA = 8192,

        /// <summary>
        /// Applications with a theme of their own (a protocol's logo).
        /// </summary>
        ThemeableApplications = 16384,

        /// <summary>
        /// Data certification by the desktop's RSA certificate (the Certificate Validator).
        /// </summary>
        DesktopRsa = 32768,

        /// <summary>
        /// Research (classification) training.
        /// </summary>
        Research = 65536,

        /// <summary>
        /// The Explorer application.
        /// </summary>
        MEVAApp = 131072,

        /// <summary>
        /// Data certification with its method fixed (the Setup Wizard's ImportFolderStep).
        /// </summary>
        DataCertification = 262144,

        /// <summary>
        /// Advanced analysis (the Analysis program's matrix transform analyses beyond the basic ones).
        /// </summary>
        AdvancedAnalysis = 524288,

        /// <summary>
        /// Custom (plug-in and XSLT) report exports.
        /// </summary>
        CustomExport = 1048576,

        /// <summary>
        /// The basic matrix transform analysis.
        /// </summary>
        MatrixTransformAnalysisBasic = 2097152,

        CanExportTransforms = 4194304
    }
}
