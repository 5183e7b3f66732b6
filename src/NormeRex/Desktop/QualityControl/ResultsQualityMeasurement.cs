using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Packages;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Evaluation;

namespace NormeRex.Desktop.QualityControl
{
    /// <summary>
    /// <see cref="IQualityMeasurement"/> implementation of the 'Results Package'.
    /// </summary>
    /// <remarks>An app cannot serialize quality measurement for a results package, because the
    /// AssayPackage of the results data doesn't have a source path.</remarks>
    public class ResultsQualityMeasurement : IQualityMeasurement, IEquatable<IQualityMeasurement>, IDisposable
    {
        private readonly assay assay_;
        private readonly string packageNameOrPath_;
        private readonly IAssayPackageResults packageResults_;
        private readonly IProcessorDataFactory processorDataFactory_;
        private readonly IAnalysisContextFactory analysisContextFactory_;
        private readonly string name_;
        private readonly bool isCurrent_;
        private bool isMandatory_;
        private readonly DateTime timestamp_;
        private readonly bool isExpressionSupported_;
        private readonly Lazy<string> reportXml_;
        private readonly Lazy<IAnalysisContext> analysisContext_;

        /// <summary>
        /// Constructs a <see cref="ResultsQualityMeasurement"/> instance.
        /// It sets <see cref="IsCurrent"/> to true since it's an inspect within the same session.
        /// </summary>
        public ResultsQualityMeasurement(
            IProcessorDataFactory processorDataFactory,
            IAnalysisContextFactory analysisContextFactory,
            string reportFilePath,
            string name,
            DateTime lastModifiedDate,
            assay assay)
            : this(processorDataFactory, analysisContextFactory, name, lastModifiedDate, assay)
        {
            packageNameOrPath_ = reportFilePath;
            isCurrent_ = true;
        }

        /// <summary>
        /// Constructs a <see cref="ResultsQualityMeasurement"/> instance.
        /// It sets <see cref="IsCurrent"/> to false since it's an imported results package.
        /// </summary>
        public ResultsQualityMeasurement(
            IProcessorDataFactory processorDataFactory,
            IAnalysisContextFactory analysisContextFactory,
            IAssayPackageResults results,
            string name,
            DateTime lastModifiedDate,
            assay assay)
            : this(processorDataFactory, analysisContextFactory, name, lastModifiedDate, assay)
        {
            packageResults_ = results ?? throw new ArgumentNullException(nameof(results));
        }

        private ResultsQualityMeasurement(
            IProcessorDataFactory processorDataFactory,
            IAnalysisContextFactory analysisContextFactory,
            string name,
            DateTime lastModifiedDate,
            assay assay)
        {
            processorDataFactory_ = processorDataFactory;
            analysisContextFactory_ = analysisContextFactory;
            name_ = name;
            timestamp_ = lastModifiedDate;
            assay_ = assay ?? throw new ArgumentNullException(nameof(assay));
            isExpressionSupported_ = assay.GetIsMTA();
            // Deferred so the report file is read at most once, on the first GetXml call; a read
            // failure makes Lazy cache the exception, and later calls rethrow it without trying
            // the file again.
            reportXml_ = new Lazy<string>(() => ReportXml);
            // Deferred for the same reason: deserializing the evaluation files costs time and only
            // happens when an evaluator is first requested. A failure is cached by Lazy and
            // rethrown on every later call.
            analysisContext_ = new Lazy<IAnalysisContext>(() => CreateAnalysisContext());
        }

        private IProcessorDataFactory ProcessorDataFactory => processorDataFactory_;

        private IAnalysisContextFactory AnalysisContextFactory => analysisContextFactory_;

        public string Name => name_;

        public bool IsCurrent => isCurrent_;

        public bool IsMandatory
        {
            get => isMandatory_;
            set => isMandatory_ = value;
        }

        public DateTime Timestamp => timestamp_;

        public bool IsXmlSupported => true;

        public bool IsExpressionSupported => isExpressionSupported_;

        /// <summary>
        /// Creates an instance of <see cref="IQualityMeasurement"/> that corresponds
        /// to the analysis report that is currently loaded in this session.
        /// </summary>
        /// <remarks>appPlugInManager cannot be used within QC PluginHost because of MEF.</remarks>
        public static ResultsQualityMeasurement CreateCurrent(
            IProcessorDataFactory processorDataFactory,
            IAnalysisContextFactory analysisContextFactory,
            string reportFilePath, 
            string resultsPackageNameOrPath, 
            assay assay)
        {
            // By setting isCurrent to true:
            // 1. The Report.xml will be analyzed seperately rather than from .snpkg because
            // the .snpkg is not available for Alerts/Warnings drill down (i.e. Direct Analysis with 10 trial).
            // 2. The tip text in the Quality Measurement table will display "Current" for <c>resultsPackageNameOrPath</c>
            string name = Path.GetFileNameWithoutExtension(resultsPackageNameOrPath);
            return new ResultsQualityMeasurement(
                processorDataFactory,
                analysisContextFactory,
                reportFilePath,
                name, 
                DateTime.Now, 
                assay);
        }

        private string ReportXml
        {
            get
            {
                // An imported package takes precedence over the path given to the current-session
                // constructor. If Latest is null, this falls back to packageNameOrPath_, which is
                // null for imported packages, so the read fails and is reported as a missing
                // report.
                var reportXmlPath = packageResults_?.Latest?.ReportFilePath ?? packageNameOrPath_;
                try
                {
                    // The default namespace is removed so that consumers can query element names
                    // without a namespace prefix.
                    return XmlMigrator.RemoveReportDefaultNamespace(File.ReadAllText(reportXmlPath));
                }
                catch (Exception e)
                {
                    Common.Logger.Error("Failed to read the report.xml file located at `" + reportXmlPath + "`.", e);
                    // Every read failure, including access or encoding errors, is presented to
                    // callers as a missing report; the original exception is only logged.
                    throw new QualityMeasurementEvaluationException("Report.xml file was not found.");
                }
            }
        }

        private IAnalysisContext CreateAnalysisContext()
        {
            // Expression support comes from assay.GetIsMTA() at construction time, so this check
            // does not depend on the package contents.
            if (!IsExpressionSupported)
                throw new InvalidOperationException("This results package does not support expressions.");

            try
            {
                return GetResultsAnalysisContext();
            }
            catch (QualityMeasurementEvaluationException)
            {
                // Evaluation exceptions already carry a message meant for users, so they pass
                // through unchanged rather than being wrapped a second time.
                throw;
            }
            catch (Exception e)
            {
                var message = "Failed to create evaluator for " + Name + ".";
                Common.Logger.Error(message, e);
                throw new QualityMeasurementEvaluationException(message, e);
            }
        }

        private IAnalysisContext GetResultsAnalysisContext()
        {
            // packageResults_ is null only for instances built with a report file path, which are
            // current-session inspections.
            if (packageResults_ == null)
                return CreateAnalysisContextForCurrentInspection();
            else 
                return CreateAnalysisContextForPackageResults();
        }

        #region Serialization
        /// <summary>
        /// Gets the <see cref="IQualityMeasurement"/> as an xml string.
        /// </summary>
        /// <returns>Returns an xml string.</returns>
        public string GetXml()
        {
            return reportXml_.Value;
        }

        #endregion

        #region Sorting and Equality
        /// <returns>true if <see cref="IQualityMeasurement"/> is excatly ths same and
        /// <see cref="IQualityMeasurement.Name"/> matches.
        /// </returns>
        public bool Equals(IQualityMeasurement other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two measurements are equal only if they share a name and their matrix lists line up;
            // because GetHashCode uses Name alone, equal instances always produce the same hash.
            if (Name == other.Name) return IsCompatibleWith(other);
            return false;
        }

        /// <returns>true if <see cref="IQualityMeasurement.IsCompatibleWith"/> returns true
        /// && <see cref="IQualityMeasurement.Name"/> matches.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type check is used here, while Equals(IQualityMeasurement) accepts any
            // implementation and then fails in IsCompatibleWith unless the other is a
            // ResultsQualityMeasurement.
            if (obj.GetType() != GetType()) return false;
            return Equals((IQualityMeasurement)obj);
        }

        public override int GetHashCode()
        {
            // Only Name contributes to the hash, since matrix compatibility cannot be captured
            // cheaply in a hash value.
            return Name != null ? Name.GetHashCode() : 0;
        }
        #endregion

        public bool IsCompatibleWith(IQualityMeasurement other)
        {
            if (ReferenceEquals(this, other)) return true;
            // Matrices are compared only with other results measurements; any other implementation
            // counts as incompatible.
            if (!(other is ResultsQualityMeasurement otherAsuper)) return false;
            var matricesA = GetAvailableMatrices();
            var matricesB = otherAsuper.GetAvailableMatrices();
            return AreMatricesEqual(matricesA, matricesB);
        }

        public List<Matrix> GetAvailableMatrices()
        {
            return assay_.GetAllMatrices();
        }

        private bool AreMatricesEqual(List<Matrix> matricesA, List<Matrix> matricesB)
        {
            if (matricesA == null || matricesB == null || matricesA.Count != matricesB.Count)
                return false;

            // Order matters: the lists [A, B] and [B, A] are not equal even though they contain
            // the same matrices.
            for (int k = 0; k < matricesA.Count; k++)
            {
                var a = matricesA[k];
                var b = matricesB[k];
                // Names are compared without case under the current culture, so "Plasma" and
                // "PLASMA" count as the same matrix.
                if (!string.Equals(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase))
                    return false;
            }

            return true;
        }

        #region Expression
        /// <summary>
        /// The incoming indices are 1-based and the evaluator uses 0-based ones, so container 1 and
        /// matrix 1 select index 0 in each.
        /// </summary>
        public IContextualEvaluator GetEvaluator(int uContainerIndex, int uMatrixIndex)
        {
            // The first call builds the analysis context and can throw
            // QualityMeasurementEvaluationException, or InvalidOperationException when expressions
            // are not supported.
            return analysisContext_.Value.GetEvaluator()
                .ForContainer(uContainerIndex - 1)
                .ForMatrix(uMatrixIndex - 1);
        }

        private IAnalysisContext CreateAnalysisContextForPackageResults()
        {
            // A package without a latest version cannot provide evaluation files.
            var packageVersion = packageResults_.Latest ?? throw new InvalidOperationException("Invalid package.");
            return CreateAnalysisContextFromEvaluatedData(packageVersion.EvaluationResultFilePath, packageVersion.AssayRunDetailsFilePath);
        }

        private IAnalysisContext CreateAnalysisContextForCurrentInspection()
        {
            // Note: person who opened this PC's current inspection should be aware of 
            // the fact the .analysisoutputs file should exist beside the report file they opened.
            // Validation at this stage might be redundant, but lets do it for safety.
            var reportFileDirectoryPath = Path.GetDirectoryName(packageNameOrPath_);
            if(!Directory.Exists(reportFileDirectoryPath))
                throw new InvalidOperationException("Invalid report file path.");
            // If several files match, the first one returned by enumeration is used, and that
            // order is not guaranteed. If none match, the result is null, which File.Exists treats
            // as missing.
            var evaluationResultFilePath = GetFirstFileInDirectory(".evaluationresult.xml", reportFileDirectoryPath);
            var assayRunDetailsFilePath = GetFirstFileInDirectory(".assayRunDetails.xml", reportFileDirectoryPath);
            return CreateAnalysisContextFromEvaluatedData(evaluationResultFilePath, assayRunDetailsFilePath);
        }

        private IAnalysisContext CreateAnalysisContextFromEvaluatedData(string evaluationResultFilePath, string assayRunDetailsFilePath)
        {
            // When the evaluation result is missing, the file has not been recalculated, so the
            // user gets guidance instead of a generic error.
            if (!File.Exists(evaluationResultFilePath))
                throw new QualityMeasurementEvaluationException("QC is not available for this file. Please open file and recalculate to enable QC.");
            if (!File.Exists(assayRunDetailsFilePath))
                throw new InvalidOperationException("Invalid package.");
            var evaluationResult = ModelSerializer.DeserializeFile<EvaluationResults>(evaluationResultFilePath);
            var assayRunDetails = ModelSerializer.DeserializeFile<AssayRunDetails>(assayRunDetailsFilePath);
            // No plate-level vector properties are supplied, so the context only reflects results
            // that were already evaluated.
            var processorData = ProcessorDataFactory .Create(evaluationResult, assayRunDetails);
            var analysisOutputs = AnalysisOutputs.LoadFromEvaluationResults(evaluationResult);
            return AnalysisContextFactory.Build(processorData, analysisOutputs);
        }

        private string GetFirstFileInDirectory(string fileExtension, string directoryPath)
        {
            try
            {
                return Directory.EnumerateFiles(directoryPath, "*" + fileExtension).FirstOrDefault();
            }
            catch (Exception e)
            {
                Common.Logger.Error("Failed to find a *" + fileExtension + " file in " + directoryPath + ".", e);
                // An enumeration failure gives an empty path; File.Exists returns false for it, so
                // the caller reports the file as unavailable.
                return "";
            }
        }
        #endregion

        public void Dispose()
        {
            // Only imported package results are owned and disposed here; the factories and the
            // assay are left untouched.
            packageResults_?.Dispose();
        }
    }
}
