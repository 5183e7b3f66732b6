/*
 * Pairs raw layout data with the path it came from; the constructor sets both, and neither changes
 * afterwards.
 */
namespace NormeRex.Data
{
    public class LayoutRawData
    {
        public LayoutRawData(string sourcePath, string data)
        {
            SourcePath = sourcePath;
            Data = data;
        }

        public string SourcePath
        {
            get;
            private set;
        }

        public string Data
        {
            get;
            private set;
        }
    }
}
