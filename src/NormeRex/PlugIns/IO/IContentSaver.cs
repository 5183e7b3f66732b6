/*
 * Saves evaluation results, analysis charts, reports or raw strings to a path, and opens a
 * writable stream for custom output.
 */
using System.IO;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.IO
{
    public interface IContentSaver
    {
        void Save(EvaluationResults evaluationResults, string path);
        void Save(NormeRex.Data.Xml.AnalysisControl analysisChart, string path);
        void Save(Report report, string path);
        void Save(string content, string path);
        Stream OpenWriteStream(string path);
    }
}
