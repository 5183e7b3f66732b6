/*
 * Describes one saved results version: its number, whether it exists, its folder and file paths,
 * and loaders for run details, evaluation results and calculation logs.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Packages
{
    public interface IAssayPackageResultsVersion: 
        IEquatable<IAssayPackageResultsVersion>
    {
        int Version { get; }

        bool Exists { get; }

        string Path { get; }

        string AssayProtocolFilePath { get; }

        string AssayRunDetailsFilePath { get; }

        string ReportFilePath { get; }

        string EvaluationResultFilePath { get; }

        IEnumerable<string> AnalysisControlFilePaths { get; }

        IEnumerable<string> ReportSideFilePaths { get; }

        AssayRunDetails GetRunDetails();

        EvaluationResults GetEvaluationResults();

        /// <summary>
        /// Returns the ICalculationLogs abstraction, which PlainTextLogs and XmlLogs implement as
        /// plain text or XML.
        /// </summary>
        ICalculationLogs GetCalculationLogs();
    }
}
