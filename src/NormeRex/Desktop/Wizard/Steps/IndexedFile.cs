/*
 * Immutable pairing of an integer index with a file name, both fixed at construction and exposed
 * read-only.
 */
namespace NormeRex.Desktop.Wizard.Steps
{
    public class IndexedFile
    {
        private readonly int _index;
        private readonly string _fileName;
        
        public IndexedFile(int index, string fileName)
        {
            _index = index;
            _fileName = fileName;
        }

        public int Index => _index;
        public string FileName => _fileName;
    }
}
