/*
 * Read-only record of a log file's name, path and record count, set once in the constructor and
 * only read afterwards.
 */
namespace App.Archiving
{
    internal class LogFileInfo
    {
        private readonly string _name;
        private readonly string _path;
        private readonly int _recordCount;

        public LogFileInfo(string name, string path, int recordCount)
        {
            _name = name;
            _path = path;
            _recordCount = recordCount;
        }

        public string Name => _name;

        public string Path => _path;

        public int RecordCount => _recordCount;
    }
}
