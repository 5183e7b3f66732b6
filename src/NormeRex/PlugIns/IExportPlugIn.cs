/*
 * Contract for exporters that take a source string and output file path, returning a bool.
 */
namespace NormeRex.PlugIns
{
    public interface IExportPlugIn
    {
        bool Export(string source, string filePathOutput);
    }
}
