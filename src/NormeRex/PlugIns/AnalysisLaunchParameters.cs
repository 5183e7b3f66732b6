/*
 * Holds the settings for one analysis launch as plain get/set properties, with no checks on any
 * value. The string paths and flags are stored exactly as assigned. A set of read-only Is...Set
 * properties turns the import paths into yes/no answers, so callers can tell which imports were
 * asked for. Because the class derives from MarshalByRefObject, an instance passed across an
 * application domain boundary is reached through a proxy, so callers on both sides work on the
 * same object.
 */
using System;
using NormeRex.PlugIns.Exceptions;
using NormeRex.PlugIns.Reporting;

namespace NormeRex.PlugIns
{
    public class AnalysisLaunchParameters : MarshalByRefObject
    {
        #region private Member Variables

        private string _assayPackageFilePath;
        private string _rawDataFilePath;
        private string _fieldDataFilePath;
        private string _fieldDataIndex;
        private string _sampleIDsFilePath;
        private string _containerIDsFilePath;
        private Reporting.ReportFormat _reportFormat;

        private string _xsltOutputExtension;
        private string _xsltFilePath;
        private bool _reportNoLaunch;
        /// <summary>
        /// Nullable, so null means no tab was given, which is not the same as tab 0.
        /// </summary>
        private int? _initialTab;

        private bool _noAppWin;
        private bool _calculate;
        private bool _print;
        private bool _exit;

        private string _tweaksFilePath;
        private bool _tweaksSaveProtocol;

        private bool _autoLogin;

        private string _calculationLogFilePath;
        private string _errorLogFilePath;

        private bool _ignoreMruUpdates;
        private bool _noSaveProtocolOnCalc;
        private bool _noTopmost;
        private bool _performAllExistingExports;
        private string _performanceReportFilePath;

        #endregion

        /// <summary>
        /// Leaves every string null, every bool false, InitialTab null and ReportFormat at its
        /// enum's zero value, so a new instance asks for nothing until properties are set.
        /// </summary>
        public AnalysisLaunchParameters()
        {
        }

        #region Public Properties

        public string AssayPackageFilePath {
            get => _assayPackageFilePath;
            set => _assayPackageFilePath = value;
        }

        public string RawDataFilePath
        {
            get => _rawDataFilePath;
            set => _rawDataFilePath = value;
        }

        /// <summary>
        /// Null and "" both count as not set, but a whitespace-only path such as " " counts as set
        /// because IsNullOrEmpty does not trim. IsSampleIDsImportSet, IsContainerIDsImportSet and
        /// IsTweaksImportSet use the same test.
        /// </summary>
        public bool IsRawDataImportSet => !string.IsNullOrEmpty(RawDataFilePath);

        public string FieldDataFilePath
        {
            get => _fieldDataFilePath;
            set => _fieldDataFilePath = value;
        }

        public string FieldDataIndex
        {
            get => _fieldDataIndex;
            set => _fieldDataIndex = value;
        }

        /// <summary>
        /// Both parts are needed: a file path with an empty index, or an index with no path, gives
        /// false.
        /// </summary>
        public bool IsFieldDataImportSet => !string.IsNullOrEmpty(FieldDataIndex) && !string.IsNullOrEmpty(FieldDataFilePath);

        public string SampleIDsFilePath
        {
            get => _sampleIDsFilePath;
            set => _sampleIDsFilePath = value;
        }

        public bool IsSampleIDsImportSet => !string.IsNullOrEmpty(SampleIDsFilePath);

        public string ContainerIDsFilePath
        {
            get => _containerIDsFilePath;
            set => _containerIDsFilePath = value;
        }

        public bool IsContainerIDsImportSet => !string.IsNullOrEmpty(ContainerIDsFilePath);

        /// <summary>
        /// Nothing here ties ReportFormat to XsltFilePath or XsltOutputExtension, so any mix of
        /// these can be stored.
        /// </summary>
        public Reporting.ReportFormat ReportFormat
        {
            get => _reportFormat;
            set => _reportFormat = value;
        }

        public string XsltOutputExtension
        {
            get => _xsltOutputExtension;
            set => _xsltOutputExtension = value;
        }

        public string XsltFilePath
        {
            get => _xsltFilePath;
            set => _xsltFilePath = value;
        }

        public bool ReportNoLaunch
        {
            get => _reportNoLaunch;
            set => _reportNoLaunch = value;
        }

        public int? InitialTab
        {
            get => _initialTab;
            set => _initialTab = value;
        }

        public bool NoAppWin
        {
            get => _noAppWin;
            set => _noAppWin = value;
        }

        public bool Calculate
        {
            get => _calculate;
            set => _calculate = value;
        }

        public bool Print
        {
            get => _print;
            set => _print = value;
        }

        public bool Exit
        {
            get => _exit;
            set => _exit = value;
        }

        public string TweaksFilePath
        {
            get => _tweaksFilePath;
            set => _tweaksFilePath = value;
        }

        public bool TweaksSaveProtocol
        {
            get => _tweaksSaveProtocol;
            set => _tweaksSaveProtocol = value;
        }

        /// <summary>
        /// Depends only on the path and is independent of TweaksSaveProtocol, which can be true
        /// even when no tweaks file is set.
        /// </summary>
        public bool IsTweaksImportSet => !string.IsNullOrEmpty(TweaksFilePath);

        public bool AutoLogin
        {
            get => _autoLogin;
            set => _autoLogin = value;
        }

        public string CalculationLogFilePath
        {
            get => _calculationLogFilePath;
            set => _calculationLogFilePath = value;
        }

        public string ErrorLogFilePath
        {
            get => _errorLogFilePath;
            set => _errorLogFilePath = value;
        }

        public bool IgnoreMruUpdates
        {
            get => _ignoreMruUpdates;
            set => _ignoreMruUpdates = value;
        }

        public bool NoSaveProtocolOnCalc
        {
            get => _noSaveProtocolOnCalc;
            set => _noSaveProtocolOnCalc = value;
        }

        public bool NoTopmost
        {
            get => _noTopmost;
            set => _noTopmost = value;
        }

        public bool PerformAllExistingExports
        {
            get => _performAllExistingExports;
            set => _performAllExistingExports = value;
        }

        public string PerformanceReportFilePath
        {
            get => _performanceReportFilePath;
            set => _performanceReportFilePath = value;
        }

        #endregion
    }
}
