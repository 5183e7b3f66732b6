/*
 * Pairs a source path with its raw data text, both set once through the constructor.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.Models
{
    public class LayoutRawData
    {
        public LayoutRawData(string sourcePath, string data)
        {
            SourcePath = sourcePath;
            Data = data;
        }

        public string SourcePath { get; private set; }
        public string Data { get; private set; }
    }
}
