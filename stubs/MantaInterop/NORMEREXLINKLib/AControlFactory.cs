// Stand-in for the COM class AControlFactory of the legacy instrument software's type library NORMEREXLINKLib (no COM here):
// the analysis controls (charts, tables) are drawn by the legacy software, which is not here, so Generate makes none.
namespace NORMEREXLINKLib
{
    public class AControlFactory
    {
        public void Generate(object pTransform, object pAnalysisControlManager, object pAssayResultVersion)
        {
        }
    }
}
