/*
 * Builds a quality-control Report from QC settings. For each observation it evaluates every
 * results file listed in the settings and, when created with the four-argument constructor, the
 * current MAA report as well. It then orders those evaluations by file last-write time and appends
 * the report elements generated from them. The report is returned through BuildReport(out) or
 * written as UTF-8 XML by BuildXmlReport. Both call the private BuildReport, so each call rebuilds
 * the report and file list from the settings.
 */
using App.ChartReports;
using NormeRex.Common;
using NormeRex.Data.Xml;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using System.Linq;
using NormeRex.Desktop.Shared;
using System.IO;

namespace NormeRex.Desktop.QualityControl.Model
{
    public class QualityControlAnalysis
    {
        /// <summary>
        /// Set only by the four-argument constructor. When true, the current results file is
        /// evaluated from the MAA report instead of from the file list, and it is removed from that
        /// list so it is not counted twice.
        /// </summary>
        private readonly bool _isCreateCurrentVersion;
        private readonly NormeRex.Data.Xml.QualityControl _invariantQCSettings;
        private Report _report;
        private readonly string _maaReportPath;
        private readonly string _resultsFilepath;
        private string _outputFilePath;
        /// <summary>
        /// Defaults to true, so the single-argument constructor treats results as MTA.
        /// </summary>
        private readonly bool _isPluginMTA = true;

        private List<string> _resultsFilepaths = new List<string>();

        public QualityControlAnalysis(NormeRex.Data.Xml.QualityControl settings)
        {
            // Stored as given. A null value here makes BuildReport return false, whereas the other
            // constructor dereferences its settings immediately.
            _invariantQCSettings = settings;
        }

        public QualityControlAnalysis(NormeRex.Data.Xml.QualityControl invariantSettings, string maaReportPath, string resultsFilePath, bool isPluginMTA)
        {
            _invariantQCSettings = invariantSettings.FromInvariantToCurrent();
            _maaReportPath = maaReportPath;
            _resultsFilepath = resultsFilePath;
            _isPluginMTA = isPluginMTA;
            _isCreateCurrentVersion = true;
        }

        /// <summary>
        /// Builds the XML report for QC
        /// </summary>
        /// <param name="outputFilePath">Output file path</param>
        /// <returns>True if build successful else false</returns>
        public bool BuildXmlReport(string outputFilePath)
        {
            _outputFilePath = outputFilePath;
            // When building fails, no output file is created.
            if (!BuildReport())
            {
                return false;
            }

            // Exceptions while writing or serializing are not caught here, unlike those raised
            // while building.
            using (var fileStream = new XmlTextWriter(_outputFilePath, System.Text.Encoding.UTF8))
            {
                var serializer = new XmlSerializer(typeof (Report));

                serializer.Serialize(fileStream, _report);
            }

            return true;
        }

        /// <summary>
        /// Build the QC report
        /// </summary>
        /// <param name="report">Qc report</param>
        /// <returns>True if report build is successful else false</returns>
        public bool BuildReport(out Report report)
        {
            report = null;
            if (BuildReport())
            {
                report = _report;
                return true;
            }

            return false;
        }

        private bool BuildReport()
        {
            try
            {
                if (_invariantQCSettings == null) return false;
                _resultsFilepaths = _invariantQCSettings.GetResultsFileList();
                // Removes every entry that matches the current results path, ignoring case.
                if (_isCreateCurrentVersion) _resultsFilepaths.RemoveAll(x => x.Equals(_resultsFilepath, System.StringComparison.CurrentCultureIgnoreCase));
                _report = CreateReport();
            }
            catch (System.Exception ex)
            {
                Logger.Write.Error("QC analysis failed.", ex);
                return false;
            }

            return true;
        }

        private Report CreateReport()
        {
            var reportElements = new List<BaseReportElement>();
            var observationItems = _invariantQCSettings.Observations;
            for (int index = 0; index < observationItems.Count(); index++)
            {
                var observationItem = observationItems[index];
                var files = new List<EvaluationResult>();
                if (_isCreateCurrentVersion)
                {
                    // The current file's evaluation comes from the MAA report, labelled with the
                    // results file name without its extension.
                    files.Add(QualityControlEvaluator.EvaluateQualityControlReport(_maaReportPath, observationItem, Path.GetFileNameWithoutExtension(_resultsFilepath), _isPluginMTA));
                }
                _resultsFilepaths.ForEach(rf => files.Add(QualityControlEvaluator.EvaluateQualityControlFile(rf, observationItem)));

                // List.Sort is not stable, so evaluations with equal write times may change their
                // relative order.
                files.Sort((x, y) => x.FileLastWriteTime.CompareTo(y.FileLastWriteTime));

                // Elements from each observation are appended in settings order, so the final
                // Items array groups elements by observation.
                reportElements.AddRange(QualityControlReport.GenerateReport(observationItem, files, !_isPluginMTA));
            }

            return new Report { Items = reportElements.ToArray() };
        }
    }
}
