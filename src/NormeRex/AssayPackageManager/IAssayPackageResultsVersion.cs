/*
 * Declares one results version: a folder that can be checked for existence, in which protocol,
 * run-details, report, evaluation and analysis-control files are located by path, and which
 * compares as an equatable value.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.AssayPackageManager
{
    public interface IAssayPackageResultsVersion : IEquatable<IAssayPackageResultsVersion>
    {
        bool Exists { get; }
        string Path { get; }
        string AssayProtocolFilePath { get; }
        string AssayRunDetailsFilePath { get; }
        string ReportFilePath { get; }
        string EvaluationResultFilePath { get; }
        IEnumerable<string> AnalysisControlFilePaths { get; }
        IEnumerable<string> ReportSideFilePaths { get; }
    }
}
