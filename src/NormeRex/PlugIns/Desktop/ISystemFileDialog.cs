/*
 * Creates IOpenFileDialog instances through OpenFile, ready to configure and show.
 */
namespace NormeRex.PlugIns.Desktop
{
    public interface ISystemFileDialog
    {
        IOpenFileDialog OpenFile();
    }
}
