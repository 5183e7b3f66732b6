// Stand-in for Syncfusion's TabControlExt (Syncfusion.Tools.Wpf, not served): its Dispose, which MeasurementsEditor calls
// when it is unloaded. The stand-in holds nothing to release.
namespace Syncfusion.Windows.Tools.Controls
{
    public partial class TabControlExt : System.IDisposable
    {
        public void Dispose()
        {
        }
    }
}
