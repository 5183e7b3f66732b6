/*
 * Plug-in contract that exports a source string to an output file path, returning a bool.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface IExportPlugIn
    {
        bool Export(string source, string filePathOutput);
    }
}
