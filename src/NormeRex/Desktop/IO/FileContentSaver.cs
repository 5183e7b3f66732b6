/*
 * Writes models as XML through ModelSerializer, writes plain text through a StreamWriter, or opens
 * a raw file stream, all at paths the caller supplies. The XML saves and OpenWriteStream create
 * missing parent folders first; the text save does not.
 */
using System;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;

namespace NormeRex.Desktop.IO
{
    [Serializable]
    public class FileContentSaver : IContentSaver
    {
        public FileContentSaver()
        {
        }
        
        /// <inheritdoc />
        public void Save(EvaluationResults evaluationResults, string path)
        {
            SaveXmlModelToFile(evaluationResults, path);
        }

        /// <inheritdoc />
        public void Save(AnalysisControl analysisChart, string path)
        {
            SaveXmlModelToFile(analysisChart, path);
        }

        /// <inheritdoc />
        public void Save(Report report, string path)
        {
            SaveXmlModelToFile(report, path);
        }

        /// <inheritdoc />
        public void Save(string content, string path)
        {
            using (var streamWriter = File.CreateText(path))
            {
                streamWriter.Write(content);
                streamWriter.Flush();
            }
        }

        /// <inheritdoc />
        public Stream OpenWriteStream(string path)
        {
            CreateParentDirectories(path);
            // FileMode.Create replaces any existing content, and the caller owns and must dispose
            // the returned stream.
            return new FileStream(path, FileMode.Create);
        }

        private void SaveXmlModelToFile<T>(T evaluationResults, string path)
        {
            CreateParentDirectories(path);
            // The serializer's return value is discarded.
            _ = ModelSerializer.SerializeToFile(evaluationResults, path);
        }

        private void CreateParentDirectories(string path)
        {
            var directoryName = Path.GetDirectoryName(path);
            // A bare file name such as report.xml yields an empty directory name, so nothing is
            // created.
            if (string.IsNullOrEmpty(directoryName)) return;
            if (!Directory.Exists(directoryName)) _ = Directory.CreateDirectory(directoryName);
        }
    }
}
